/*
 * Keeps a static roster that maps player ids to avatar nodes. Add instantiates an avatar from a
 * prefab, puts it into the world's entities, registers it, initializes it with the "Avatar" actor
 * type and places it at the spaceship. Lookups return null or false when an id is missing. Remove
 * and Reset free the nodes with QueueFree. GetClosestPlayer scans the roster for the nearest
 * living avatar.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft;

public partial class Avatars : Node
{
    public static int LocalPlayerId = 0;

    /// <summary>
    /// Null until an avatar is registered under LocalPlayerId, which starts at 0.
    /// </summary>
    public static Avatar LocalAvatar => GetAvatar(LocalPlayerId);

    public static Dictionary<int, Avatar> Roster = new();

    public static Avatar GetAvatar(int playerId)
    {
        if (!Roster.ContainsKey(playerId))
        {
           return null;
        }

        return Roster[playerId];
    }

    /// <summary>
    /// Unlike the one-argument overload, a missing id is logged as an error here.
    /// </summary>
    public static bool GetAvatar(int playerId, out Avatar avatar)
    {
        avatar = null;

        if (Roster.ContainsKey(playerId))
        {
            avatar = Roster[playerId];
            return true;
        }

        GD.PrintErr($"Avatars->GetAvatar: avatar with playerId {playerId} does not exist in roster");

        return false;
    }

    public static void Reset()
    {
        // Recreates the dictionary if Roster was set to null, so the loop and Clear below always
        // have a dictionary to work on.
        if (Roster == null)
        {
            Roster = new Dictionary<int, Avatar>();
        }

        foreach (Avatar avatar in Roster.Values)
        {
            avatar.QueueFree();
        }

        Roster.Clear();

        GD.Print("Avatars->Reset: roster cleared");
    }

    public static bool Add(int playerId, out Avatar avatar)
    {
        // Uses the silent overload so that the normal case of a new id logs no error.
        avatar = GetAvatar(playerId);


        // already exists
        if (avatar != null)
        {
            GD.PrintErr($"Avatars->Add: avatar with playerId {playerId} already exists in roster");

            return false;
        }



        avatar = (Avatar)Prefabs.Avatar.Instantiate();

        // The avatar is added to the world before Init runs and before its global position is set.
        Game.World.Entities.AddActor(avatar);

        Roster.Add(playerId, avatar);

        ActorType actorType = Data.ActorTypes.Get("Avatar");
        avatar.Init(actorType);
        avatar.GlobalPosition = Game.World.Spaceship.GlobalPosition;



        GD.Print($"Avatars->Add: avatar with playerId {playerId} added to roster");

        return true;
    }

    public static void Remove(int playerId)
    {
        if (Roster.ContainsKey(playerId))
        {
            Avatar avatar = Roster[playerId];

            // The id leaves the roster before QueueFree, so lookups stop returning an avatar whose
            // deletion Godot defers to the end of the frame.
            Roster.Remove(playerId);

            avatar.QueueFree();

            GD.Print($"Avatars->Remove: avatar with playerId {playerId} removed from roster");
        }
        else
        {
            GD.PrintErr($"Avatars->Remove: avatar with playerId {playerId} does not exist in roster");
        }
    }

    public static Avatar GetClosestPlayer(Vector2 position, float maxDistance = float.MaxValue)
    {
        Avatar closestPlayer = null;
        float closestDistance = float.MaxValue;

        foreach (KeyValuePair<int,Avatar> entry in Roster)
        {
            Avatar player = entry.Value;
            // Skips avatars that are dead or already freed but still in the roster.
            if (GodotObject.IsInstanceValid(player) && !player.IsDead)
            {
                float distance = position.DistanceTo(player.GlobalPosition);
                // The strict less-than keeps the first avatar found on a tie. With maxDistance 100
                // and avatars at 50 and 150, the one at 50 is returned. If only the one at 150
                // exists, the result is null.
                if (distance < closestDistance && distance <= maxDistance)
                {
                    closestDistance = distance;
                    closestPlayer = player;
                }
            }
        }

        return closestPlayer;
    }


    public static void Process(float delta)
    {
    }
}
