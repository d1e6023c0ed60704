/*
 * Drives ambient and requested actor spawning from shared static state. Each Process tick counts
 * down any surge, then walks the ambient rules. A rule's timer advances only when the rule suits
 * the enemy setting and time of day, some avatar lies in its vertical band, and its actor count is
 * under quota or a surge is on. Once the timer reaches the rule's interval, the timer resets and
 * the rule tries a spawn. Queued requests are then spawned and cleared. Spawn builds an actor from
 * its type's prefab, and DirectSpawnNPC wraps Spawn for NPCs.
 */
using System.Collections.Generic;
using Godot;

namespace Atomcraft;

public static class SpawnManager
{
    /// <summary>
    /// Rules persist across ticks and carry their own SpawnTimer, so progress toward the next spawn
    /// is kept per rule.
    /// </summary>
    static List<AmbientSpawnRule> AmbientSpawnRules = new();
    /// <summary>
    /// Requests wait here until the next Process call that finds world save data.
    /// </summary>
    static List<SpawnRequest> SpawnRequests = new();
    /// <summary>
    /// Seconds left in the current surge. Zero or below means no surge.
    /// </summary>
    static float SurgeDurationRemaining = 0;

    public static void ClearAmbientSpawnRules()
    {
        AmbientSpawnRules.Clear();
    }
    public static void AddAmbientSpawnRule(AmbientSpawnRule spawnRule)
    {
        AmbientSpawnRules.Add(spawnRule);
    }
    public static void AddAmbientSpawnRules(List<AmbientSpawnRule> spawnRules)
    {
        AmbientSpawnRules.AddRange(spawnRules);
    }
    public static void AddSpawnRequest(SpawnRequest spawnRequest)
    {
        SpawnRequests.Add(spawnRequest);
    }
    // We define valid ambient spawn locations as near avatars but out of view, on
    // tiles that are also passable and where nobody has ever explored.
    // In practice this means spawning just outside the left or right edge of each
    // avatar's scanner window, at window's center tile Y, and at window's center +-50 tiles.
    public static List<Vector2I> GetValidSpawnPositions()
    {
        // Each avatar gives six candidates. For example, a window with min (100, 40) and max (160,
        // 80) gives X of 95 and 160 and Y of 60, 110 and 10. Overlapping windows can repeat
        // candidates, since nothing removes duplicates.
        var results = new List<Vector2I>();
        foreach (var kvp in Avatars.Roster)
        {
            var avatar = kvp.Value;
            var windowRect = Utils.GetWindowRect(avatar.TilePos);

            var leftX = windowRect.min.X - 5;        // 5 tiles away from left edge
            var rightX = windowRect.max.X; // at the right edge.
            var centerY = (windowRect.min.Y + windowRect.max.Y) / 2;
            var upperY = centerY + 50;
            var lowerY = centerY - 50;

            results.Add(new Vector2I(leftX, upperY));
            results.Add(new Vector2I(leftX, centerY));
            results.Add(new Vector2I(leftX, lowerY));
            results.Add(new Vector2I(rightX, upperY));
            results.Add(new Vector2I(rightX, centerY));
            results.Add(new Vector2I(rightX, lowerY));
        }
        // Keeps only positions the field accepts for spawning and that no one has seen. The result
        // may be empty.
        results.RemoveAll(pos => !Utils.IsValidSpawnPosition(pos.X, pos.Y, Simulation.CurrentState.Field));
        results.RemoveAll(pos => Utils.IsTilePosSeen(new Vector2I(pos.X, pos.Y)));
        return results;
    }

    public static void Init()
    {
    }

    public static void StartSurge(float duration)
    {
        // Overwrites any surge already running rather than extending it.
        SurgeDurationRemaining = duration;
    }

    static bool IsSurgeActive() => SurgeDurationRemaining > 0;

    public static void Process(float elapsed)
    {
        // Without world save data nothing advances: the surge countdown, rule timers and queued
        // requests all wait.
        if (Game.SaveData_World == null) return;

        // The countdown may drop below zero, and IsSurgeActive then treats the surge as over.
        if (SurgeDurationRemaining > 0)
        {
            SurgeDurationRemaining -= elapsed;
        }

        foreach (var spawnRule in AmbientSpawnRules)
        {
            // When the world has enemies turned off, monster rules are skipped entirely.
            if (Game.SaveData_World.EnemySetting == WorldEnemySetting.None && spawnRule.IsMonster) continue;

            if (spawnRule.OnlySpawnAtNight && Simulation.IsDayTime) continue;

            // The rule runs only while at least one avatar's Y lies within MinY to MaxY inclusive.
            var someoneNearby = false;
            foreach (var kvp in Avatars.Roster)
            {
                var avatar = kvp.Value;
                if (avatar.GlobalPosition.Y >= spawnRule.MinY && avatar.GlobalPosition.Y <= spawnRule.MaxY)
                {
                    // Avatar is within our rule. But have they the Peace Ring equipped?
                    if (Simulation.CurrentState.GetPlayerSnapshot(avatar.PlayerId, out var playerSnapshot))
                    {
                        if (playerSnapshot.IsPlayerWearing(Data.PEACE_RING_EQUIPMENT_ID))
                        {
                            // This continue moves on to the next avatar, not the next rule, so
                            // another avatar in range without the ring can still let a monster
                            // rule run.
                            if (spawnRule.IsMonster) continue; // Monster not welcome near Peace Ring
                        }
                    }
                    someoneNearby = true;
                    break;
                }
            }
            if (!someoneNearby) continue;

            // During a surge, the actor is allowed to go over the maximum simultaneous quota
            if (Game.World.Entities.GetActorCountOfType(spawnRule.ActorTypeName) >= spawnRule.MaxSimultaneous && !IsSurgeActive()) continue;

            // For example, a monster rule with an enemy multiplier of 1 during a surge gets 4, so
            // 0.5 seconds of elapsed time adds 2 to its timer.
            var rateMultiplier = spawnRule.IsMonster ? Client.EnemySpawnRateMultiplier : 1;
            if (IsSurgeActive())
            {
                rateMultiplier *= 4;
            }
            spawnRule.SpawnTimer += elapsed * rateMultiplier;
            if (spawnRule.SpawnTimer < spawnRule.CurrentSpawnInterval) continue;

            spawnRule.SpawnTimer = 0;   // You may wait longer if prompt fails
            spawnRule.ResetSpawnInterval();     // Randomize the chosen interval
            spawnRule.TryAmbientSpawn();
        }

        // Requests are handled after the ambient rules. The list is cleared even when Spawn
        // returns null, so failed requests are dropped.
        if (SpawnRequests.Count > 0)
        {
            foreach (var spawnRequest in SpawnRequests)
            {
                Spawn(spawnRequest);
            }
            SpawnRequests.Clear();
        }
    }

    public static Actor Spawn(SpawnRequest spawnRequest)
    {
        // Returns null and logs an error for an unknown type name, a type without a prefab, or a
        // failed instantiation.
        if (!Data.ActorTypes.TryGet(spawnRequest.ActorTypeName, out var actorType))
        {
            GD.PrintErr($"SpawnManager: Unknown ActorTypeName '{spawnRequest.ActorTypeName}' in SpawnRequest.");
            return null;
        }
        if (actorType.Prefab == null)
        {
            GD.PrintErr($"SpawnManager: Prefab is not initialized for ActorTypeName '{spawnRequest.ActorTypeName}'.");
            return null;
        }
        var actor = actorType.Prefab.Instantiate<Actor>();
        if (actor != null)
        {
            GD.Print($"Spawning {actorType.Name} at position: {spawnRequest.GlobalPosition}");
            Game.World.Entities.AddActor(actor);
            actor.GlobalPosition = spawnRequest.GlobalPosition;
            actor.Init(actorType);
            actor.SetPreserveExistence(spawnRequest.PreserveExistence);
            return actor; // For initialized actors that need it.
        }
        else
        {
            GD.PrintErr($"Failed to instantiate {actorType.Name}.");
            return null;
        }
    }

    /// <summary>
    /// Spawns with PreserveExistence left false, then applies the settings and sets PlayerId to -2.
    /// A failed Spawn also reaches the not-an-NPC branch and returns null.
    /// </summary>
    public static NPC DirectSpawnNPC(string npcTypeName, Vector2I tilePos, AvatarSettings settings)
    {
        var spawnRequest = new SpawnRequest
        {
            ActorTypeName = npcTypeName,
            GlobalPosition = Utils.TileposToGlobal(tilePos.X, tilePos.Y),
        };
        var actor = SpawnManager.Spawn(spawnRequest);
        if (actor is NPC npc)
        {
            (npc as NPC).UpdateSettings(settings);
            (npc as NPC).PlayerId = -2;
            return npc as NPC;
        }
        else
        {
            GD.PrintErr($"SpawnManager->DirectSpawnNPC: Actor spawned is not an NPC for type '{npcTypeName}'");
            return null;
        }
    }
}
