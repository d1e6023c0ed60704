/*
 * Runs a player's rocket from spawn to detonation. Spawn turns a SimInput into a rocket: it finds
 * the firing avatar, converts tile positions to global coordinates, instantiates the prefab, aims
 * it at the target and registers it as a projectile. Each Process call moves the rocket, bends its
 * heading slightly downward, frees it once it leaves the simulation bounds, leaves a grey gas
 * trail and scans a small circular mask of cells for solid or static material. A hit on terrain or
 * on a non-owner Actor frees the rocket, and only the local host turns the hit into an Explode sim
 * input at the current tick.
 */
using System;
using Godot;

namespace Atomcraft;

public partial class Rocket : Projectile
{
    public static readonly float DEFAULT_SPEED = 1200f;
    /// <summary>
    /// Added to the position as a fixed offset per second, not as an acceleration; Process uses it
    /// to bend the heading.
    /// </summary>
    static readonly Vector2 GRAVITY = new(0f, 9.8f);

    public int PlayerId { get; private set; }
    Sprite2D Sprite2D;
    /// <summary>
    /// Position after the previous Process call, used to derive the heading from the actual
    /// movement.
    /// </summary>
    Vector2 GlobalPositionLastFrame;
    const int EXPLOSION_RADIUS = 16;

    public static void Spawn(SimInput simInput)
    {
        // If the avatar is missing, this logs and spawns nothing.
        if (Avatars.GetAvatar(simInput.PlayerID) is not Entity owner)
        {
            GD.PrintErr($"World->SpawnRocket: player avatar with ID {simInput.PlayerID} not found!");
            return;
        }

        Vector2I position = new(simInput.X, simInput.Y);
        Vector2I target = new(simInput.Target_X, simInput.Target_Y);
        Vector2 position_vec = Utils.TileposToGlobal(position);
        Vector2 target_vec = Utils.TileposToGlobal(target);

        var rocket = Prefabs.Rocket.Instantiate<Rocket>().Init(position_vec, target_vec - position_vec, Rocket.DEFAULT_SPEED, simInput.PlayerID, owner);
        // Rotation is set here from the raw offset to the target; Process later replaces it from
        // the movement.
        rocket.Rotation = Mathf.Atan2(target_vec.Y - position_vec.Y, target_vec.X - position_vec.X);
        Game.World.Entities.AddProjectile(rocket);

        Audio.Play(AudioCueTypes.TAKEOFF);
    }

    public Rocket Init(Vector2 position, Vector2 direction, float speed, int playerId, Entity owner)
    {
        Name = "Rocket";
        GlobalPosition = position;
        // Starts equal to the spawn position, so the first Process measures movement from the
        // spawn point.
        GlobalPositionLastFrame = position;
        Direction = direction.Normalized();
        Speed = speed;
        PlayerId = playerId;
        Owner = owner;
        Sprite2D = GetNode<Sprite2D>("Sprite2D");
        Sprite2D.FlipV = this.Direction.X < 0; // If the bullet is facing left, flip it vertically
        Size = new System.Drawing.SizeF(Sprite2D.Texture.GetWidth(), Sprite2D.Texture.GetHeight());

        return this;
    }

    /// <summary>
    /// Equal red, green and blue give a light grey between 0.75 and 1.0 at half alpha, drawn from
    /// Godot's global random generator rather than the RNG tables.
    /// </summary>
    static Color GetRandomParticleColor()
    {
        float armorMin = 0.75f;
        float armorMax = 1.0f;
        float armor = (float)GD.RandRange(armorMin, armorMax);
        float alpha = 0.5f;
        return new Color(armor, armor, armor, alpha);
    }

    public override void OnCollideWithEntity(Entity other)
    {
        // The firing avatar and non-Actor entities pass through with no effect.
        if (other == Owner) return;
        if (other is not Actor) return;

        Actor actor = other as Actor;
        // Only the host queues the explosion, at the actor's tile and the current tick; damage and
        // freeing happen on every peer that processes the collision.
        if (Game.IsLocalHost)
        {
            Simulation.ReceiveSimInput(new SimInput
            {
                Command = SimCommand.Explode,
                X = actor.TilePos.X,
                Y = actor.TilePos.Y,
                BulkSize = EXPLOSION_RADIUS,
                PlayerID = PlayerId,
                Tick = Simulation.CurrentState.Tick
            });
        }

        // Damage the enemy 
        DamageEvent damageEvent = new DamageEvent(CauseOfHealthChange.Heat, 1000, null, -1);
        actor.OnDamaged(damageEvent);
        QueueFree();
    }

    public override void Process(float elapsed)
    {
        // move forward around straight path
        GlobalPosition += Direction * Speed * elapsed;
        GlobalPosition += GRAVITY * elapsed;


        // align bullet to the normalized direction of its movement
        Vector2 normalizedVelocity = GlobalPosition - GlobalPositionLastFrame;
        float theta = Mathf.Atan2(normalizedVelocity.Y, normalizedVelocity.X);
        this.Rotation = theta;


        this.Direction = new Vector2(Mathf.Cos(theta), Mathf.Sin(theta));
        Visible = true;
        GlobalPositionLastFrame = GlobalPosition;

        // check if the bullet has collided with anything
        const int MASK_RADIUS = 2;
        var rowSpans = CircularMasks.GetMask(MASK_RADIUS);
        Vector2I globalPositionI = Utils.GlobalToTileposI(GlobalPosition);
        // Leaving the simulation bounds frees the rocket before any particles are made or cells
        // read.
        if (Simulation.OutOfBounds(globalPositionI))
        {
            QueueFree();
            return;
        }

        // Make noise as the trail billows out
        Audio.Play(AudioCueTypes.GAS_ESCAPE, true);

        //Try to leave a gas trail
        const int NUM_PARTICLES = 8;
        for (int i = 0; i < NUM_PARTICLES; i++)
        {
            const float MIN_SPEED = 0f;
            const float MAX_SPEED = 20f;

            //Random direction vector
            Vector2 randomVec = new Vector2((float)GD.RandRange(-1, 1), (float)GD.RandRange(-1, 1)).Normalized();
            float particleSpeed = (float)GD.RandRange(MIN_SPEED, MAX_SPEED);

            randomVec *= particleSpeed;

            const float DECAY = 1.5f;

            Color color = GetRandomParticleColor();

            GridFX.AddParticle(globalPositionI, randomVec, -GridFX.GRAVITY, color, DECAY);
        }

        // check each line of the mask for a collision
        for (int diff = 0; diff < rowSpans.Length; diff++)
        {
            // Row diff covers y offsets -2..2 around the rocket's tile, and each row's
            // StartX..EndX range is inclusive.
            var y = diff - MASK_RADIUS;
            var rowSpan = rowSpans[diff];
            for (int x = rowSpan.StartX; x <= rowSpan.EndX; x++)
            {
                var cellPos = globalPositionI + new Vector2I(x, y);
                var materialID = Simulation.CurrentState.Field.Get(cellPos);
                // IDs -1 and -2 and unknown materials are skipped; only Solid or Static material
                // stops the rocket.
                if (materialID == -1 || materialID == -2) continue;
                var material = Utils.ToMaterial(materialID);
                if (material == null) continue;
                if (material.State == MaterialState.Solid || material.State == MaterialState.Static)
                {
                    // create an explosion where the bullet collided 
                    if (Game.IsLocalHost)
                    {
                        Simulation.ReceiveSimInput(new SimInput
                        {
                            Command = SimCommand.Explode,
                            X = globalPositionI.X,
                            Y = globalPositionI.Y,
                            BulkSize = EXPLOSION_RADIUS,
                            PlayerID = PlayerId,
                            Tick = Simulation.CurrentState.Tick
                        });
                    }
                    // Freed on every peer; the explosion itself comes only from the host's sim
                    // input.
                    QueueFree();
                    return;
                }
            }
        }
    }
}
