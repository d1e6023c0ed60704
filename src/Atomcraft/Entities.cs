/*
 * Owns every artifact, actor and projectile in the world: each is kept in one flat list and
 * parented under a matching child node, while a quadtree over the whole world is rebuilt from that
 * list for spatial lookups. Init must run before any Add call, and OnSessionStart must run before
 * GetActorAt or quadtree collisions work. Each frame Process drops freed entities, updates the
 * rest, rebuilds the quadtree and notifies both members of every overlapping pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Godot;

namespace Atomcraft;

public partial class Entities : Node2D
{
    private Node2D Artifacts;
    private Node2D Actors;
    private Node2D Projectiles;

    /// <summary>
    /// Stays null until Init or the first Add call creates it, which is why most readers return an
    /// empty result on null.
    /// </summary>
    private List<IEntity> EntityList = null;

    private const float ACTOR_HOVER_DISTANCE = 40.0f;


    /// <summary>
    /// Static, so ids are unique across all instances; nothing here ever removes an id from the
    /// set.
    /// </summary>
    private static HashSet<int> usedIds = new HashSet<int>();
    private static int nextActorId = 1;

    /// <summary>
    /// Only frees nodes and empties the list; the quadtree and the used id set keep their contents.
    /// </summary>
    public void ClearAllEntities()
    {
        if (EntityList != null)
        {
            foreach (IEntity entity in EntityList)
            {
                if (GodotObject.IsInstanceValid(entity as Node))
                {
                    (entity as Node).QueueFree();
                }
            }
            EntityList.Clear();
        }
    }

    /// <summary>
    /// Null until OnSessionStart builds it.
    /// </summary>
    public QuadTree<IEntity> EntityQuadTree { get; private set; }


    public void AddArtifact(Artifact artifact)
    {
        if (artifact == null)
        {
            GD.PrintErr("Entities->AddArtifact: artifact is null");
            return;
        }

        if (EntityList == null)
        {
            EntityList = [];
        }

        EntityList.Add(artifact);
        Artifacts.AddChild(artifact);
    }

    /// <summary>
    /// Returns the first match in insertion order, or null when none match.
    /// </summary>
    public Artifact GetArtifact(int artifactTypeId)
    {
        if (EntityList == null)
        {
            return null;
        }

        foreach (IEntity entity in EntityList)
        {
            if (entity is Artifact artifact && artifact.Type.ArtifactTypeId == artifactTypeId)
            {
                return artifact;
            }
        }
        return null;
    }

    /// <summary>
    /// Compares squared distances to skip square roots; on a tie the earlier artifact in the list
    /// wins.
    /// </summary>
    public Artifact GetNearestArtifact(Vector2 globalPosition)
    {
        Artifact nearestArtifact = null;
        float nearestDistanceSquared = float.MaxValue;

        if (EntityList == null)
        {
            return null;
        }

        foreach (IEntity entity in EntityList)
        {
            if (entity is Artifact artifact)
            {
                float distanceSquared = artifact.GlobalPosition.DistanceSquaredTo(globalPosition);
                if (distanceSquared < nearestDistanceSquared)
                {
                    nearestDistanceSquared = distanceSquared;
                    nearestArtifact = artifact;
                }
            }
        }

        return nearestArtifact;
    }

    public void AddProjectile(Projectile projectile)
    {
        if (projectile == null)
        {
            GD.PrintErr("Entities->AddProjectile: projectile is null");
            return;
        }

        if (EntityList == null)
        {
            EntityList = [];
        }

        EntityList.Add(projectile);
        Projectiles.AddChild(projectile);
    }

    /// <summary>
    /// Walks up from nextActorId past taken ids, then records the result. Example: with 1 and 2
    /// taken and nextActorId 1, it returns 3; the next call finds 3 taken and moves on to 4.
    /// </summary>
    public static int GenerateActorId()
    {
        while (usedIds.Contains(nextActorId))
        {
            nextActorId++;
        }
        usedIds.Add(nextActorId);
        return nextActorId;
    }

    public void AddActor(Actor actor)
    {
        if (actor == null)
        {
            GD.PrintErr("Entities->AddActor: actor is null");
            return;
        }

        if (EntityList == null)
        {
            EntityList = [];
        }

        actor.Id = GenerateActorId();

        EntityList.Add(actor);
        Actors.AddChild(actor);

        // Move actor just below local avatar to make sure it's rendered first
        Avatar localAvatar = Avatars.LocalAvatar;
        if (GodotObject.IsInstanceValid(localAvatar))
        {
            int localAvatarIndex = localAvatar.GetIndex();
            if (localAvatarIndex >= 0)
            {
                Actors.MoveChild(actor, localAvatarIndex);
            }
        }
    }

    /// <summary>
    /// Matches the type name exactly, so the comparison is case-sensitive.
    /// </summary>
    public int GetActorCountOfType(string actorTypeName)
    {
        if (EntityList == null)
        {
            return 0;
        }

        int count = 0;

        foreach (IEntity entity in EntityList)
        {
            if (entity is Actor actor && actor.Type.Name == actorTypeName)
            {
                count++;
            }
        }

        return count;
    }

    public List<Actor> GetActorsOfType(string actorTypeName)
    {
        List<Actor> actors = [];

        if (EntityList == null)
        {
            return actors;
        }

        foreach (IEntity entity in EntityList)
        {
            if (entity is Actor actor && actor.Type.Name == actorTypeName)
            {
                actors.Add(actor);
            }
        }

        return actors;
    }

    public List<Actor> GetSaveableActors()
    {
        List<Actor> actors = [];

        if (EntityList == null)
        {
            return actors;
        }

        foreach (IEntity entity in EntityList)
        {
            if (entity is Actor actor && actor.PreserveExistence)
            {
                actors.Add(actor);
            }
        }

        return actors;
    }

    /// <summary>
    /// Prunes freed entities and rebuilds the quadtree before querying, so positions are current;
    /// throws if OnSessionStart has not yet created the quadtree.
    /// </summary>
    public Actor GetActorAt(int tilePosX, int tilePosY)
    {
        if (EntityList == null)
        {
            return null;
        }


        // remove invalid entities
        EntityList.RemoveAll(entity => !GodotObject.IsInstanceValid(entity as Entity));


        // update quadtree
        EntityQuadTree.Update(EntityList);



        Vector2 entityPosition = Utils.TileposToGlobal(tilePosX, tilePosY);

        // loop through nearby entities
        foreach (IEntity possibleEntity in Game.World.Entities.EntityQuadTree.QueryPointHits(entityPosition, ACTOR_HOVER_DISTANCE))
        {
            if (possibleEntity is Actor)
            {
                Actor actor = possibleEntity as Actor;
                if (GodotObject.IsInstanceValid(actor))
                {
                    return actor;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// A linear scan that returns the first actor in list order within the hover radius, not the
    /// closest; it relies on EntityList already existing.
    /// </summary>
    public Actor GetHoveredActor()
    {
        Vector2 mouse = GetGlobalMousePosition();
        foreach (IEntity entity in EntityList)
        {
            if (entity is Actor actor)
            {
                if (GodotObject.IsInstanceValid(actor))
                {
                    if (mouse.DistanceTo(actor.GlobalPosition) < ACTOR_HOVER_DISTANCE)
                    {
                        return actor;
                    }
                }
            }
        }

        return null;
    }
    public void Init()
    {
        Artifacts = GetNode<Node2D>("Artifacts");
        Actors = GetNode<Node2D>("Actors");
        Projectiles = GetNode<Node2D>("Projectiles");

        EntityList = [];
    }

    /// <summary>
    /// Square world size in global units; the quadtree starts at depth 0 over this rectangle.
    /// </summary>
    public void OnSessionStart()
    {
        // Init quadtree to world size
        GD.Print("Entities->OnSessionStart: initializing entity quadtree");

        float worldWidth = 49152.0f;
        float worldHeight = 49152.0f;

        EntityQuadTree = new QuadTree<IEntity>(0, new System.Drawing.RectangleF(0, 0, worldWidth, worldHeight));
    }

    /// <summary>
    /// Forwards the pause only to live actors; artifacts and projectiles are not notified.
    /// </summary>
    public void OnPaused()
    {
        foreach (IEntity entity in EntityList)
        {
            if (entity is Actor actor)
            {
                if (GodotObject.IsInstanceValid(actor))
                {
                    actor.OnPaused();
                }
            }
        }
    }

    public void OnUnpaused()
    {
        foreach (IEntity entity in EntityList)
        {
            if (entity is Actor actor)
            {
                if (GodotObject.IsInstanceValid(actor))
                {
                    actor.OnUnpaused();
                }
            }
        }
    }

    /// <summary>
    /// Pruning first also drops any item that is not an Entity, since the cast yields null, which
    /// keeps the typed foreach below from failing its cast.
    /// </summary>
    public void Process(float delta)
    {
        // remove invalid entities
        EntityList.RemoveAll(entity => !GodotObject.IsInstanceValid(entity as Entity));


        // update entities
        foreach (Entity entity in EntityList)
        {
            if (GodotObject.IsInstanceValid(entity))
            {
                // In the editor only avatars advance, so every other entity stays frozen.
                if (Game.IsInEditor)
                {
                    // only process avatars in editor
                    if (entity is Avatar avatar)
                    {
                        avatar.Process(delta);
                    }
                }
                else
                {
                    entity.Process(delta);
                }
            }
        }


         // Before a session starts there is no quadtree, so collision handling is skipped.
         if (EntityQuadTree == null)
         {
             return;
         }

         // update quadtree
         EntityQuadTree.Update(EntityList);

         // Quadtree pairs are only candidates; the Bounds check confirms real overlap, and each
         // side is told about the other.
         foreach ((IEntity entity1, IEntity entity2) in EntityQuadTree.GetCollisionPairs(EntityList))
         {
             if (entity1 is Entity entity && entity2 is Entity entity2Obj)
             {
                 if (entity.Bounds.IntersectsWith(entity2Obj.Bounds))
                 {
                     entity.OnCollideWithEntity(entity2Obj);
                     entity2Obj.OnCollideWithEntity(entity);
                 }
             }
         }
    }
}
