/*
 * Keeps the static roster of connected players shared by the networking code. Roster maps player
 * id to Player for everyone. Clients holds only the players added through the name-based Add with
 * a connection other than 0. Connection 0 stands for the local player, which Local and
 * LocalPlayerId find by that id. Player ids are given out as the lowest free number, with at most
 * four players, and lookups by player id or connection id scan the roster values.
 */
using System.Collections.Generic;
using Godot;

namespace Atomcraft;

/// <summary>
/// One roster entry, tying a player id to a display name and to the connection it arrived on.
/// </summary>
public class Player
{
    /// <summary>
    /// Compares against Game.LocalPlayerId, not Players.LocalPlayerId.
    /// </summary>
    public bool IsLocal => PlayerId == Game.LocalPlayerId;
    public string Name;
    public int PlayerId;
    public int ConnectionId;

    public Player(string name, int playerId, int connectionId)
    {
        Name = name;
        PlayerId = playerId;
        ConnectionId = connectionId;
    }

    /// <summary>
    /// Builds the entry from a received full state, keeping the id that the sender assigned.
    /// </summary>
    public Player(NetPlayerFullState netPlayerFullState, int connectionId)
    {
        Name = netPlayerFullState.Username;
        PlayerId = netPlayerFullState.PlayerID;
        ConnectionId = connectionId;
    }
}

public class Players
{
    private const int MAX_PLAYERS = 4;
    /// <summary>
    /// Players added with this connection id are the local player and stay out of Clients.
    /// </summary>
    private const int LOCAL_PLAYER_CONNECTION_ID = 0;

    private const bool PRINT_ERRORS = false;

    /// <summary>
    /// Every player, keyed by player id.
    /// </summary>
    public static Dictionary<int, Player> Roster = new();
    /// <summary>
    /// Remote players only, keyed by player id; entries are added and removed alongside Roster, so
    /// this stays a subset of it.
    /// </summary>
    public static Dictionary<int, Player> Clients = new();
    public static int Count => Roster.Count;

    /// <summary>
    /// Returns null on a headless server, which has no local player, and also when no roster entry
    /// uses connection 0.
    /// </summary>
    public static Player Local
    {
        get
        {
            if (Game.IsHeadlessServer)
            {
                return null;
            }

            if (GetByConnectionId(LOCAL_PLAYER_CONNECTION_ID, out var player))
            {
                return player;
            }

            return null;
        }
    }

    /// <summary>
    /// Does the same lookup as Local, returning -1 where Local would return null.
    /// </summary>
    public static int LocalPlayerId
    {
        get 
        {
            if (Game.IsHeadlessServer)
            {
                return -1;
            }

            if (GetByConnectionId(LOCAL_PLAYER_CONNECTION_ID, out var player))
            {
                return player.PlayerId;
            }

            return -1;
        }
    }

    public static void Reset()
    {
        if (Roster != null)
            Roster.Clear();

        if (Clients != null)
            Clients.Clear();
        
        GD.Print("Players->Clear: roster cleared");
    }

    /// <summary>
    /// Returns false, with newPlayerId left at -1, when four players are already listed.
    /// </summary>
    public static bool Add(string name, int connectionId, out int newPlayerId)
    {
        newPlayerId = -1;
        if (Count >= MAX_PLAYERS)
        {
            GD.PrintErr("Players->Add: roster is full, cannot add player " + name);
            return false;
        }

        // Starts from -1 so that the first candidate is 0; with ids 0, 1 and 3 in use, the loop
        // stops at 2.
        do
        {
            // find first player id that is not already in use
            newPlayerId++;
        }
        while (Roster.ContainsKey(newPlayerId));

        Player player = new Player(name, newPlayerId, connectionId);
        Roster.Add(newPlayerId, player);
        GD.Print($"Players->Add: player {name} with ID {newPlayerId} added to roster");

        if (connectionId != LOCAL_PLAYER_CONNECTION_ID)
        {
            Clients.Add(player.PlayerId, player);
            GD.Print($"Players->Add: player {name} with ID {newPlayerId} added to clients list");
        }

        return true;
    }

    /// <summary>
    /// Uses the PlayerID carried in the state instead of choosing a free one; Dictionary.Add throws
    /// if that id is already in Roster. This overload never adds to Clients.
    /// </summary>
    public static bool Add(NetPlayerFullState netPlayerFullState, int connectionId)
    {
        if (Count >= MAX_PLAYERS)
        {
            GD.PrintErr("Players->Add: roster is full, cannot add player " + netPlayerFullState.Username);
            return false;
        }

        Player player = new Player(netPlayerFullState, connectionId);
        Roster.Add(player.PlayerId, player);
        GD.Print($"Players->Add: player {netPlayerFullState.Username} with ID {player.PlayerId} added to roster");
        return true;
    }

    /// <summary>
    /// Unknown ids are logged and ignored. A player missing from Clients, such as the local player,
    /// is still removed from Roster, and the else branch logs an error for it.
    /// </summary>
    public static void Remove(int playerId)
    {
        if (!Roster.ContainsKey(playerId))
        {
            GD.PrintErr($"Players->Remove: player with playerId {playerId} does not exist in roster");
            return;
        }

        Roster.Remove(playerId);

        if (Clients.ContainsKey(playerId))
        {
            Clients.Remove(playerId);
            GD.Print($"Players->Remove: player with playerId {playerId} removed from clients list");
        }
        else
        {
            GD.PrintErr($"Players->Remove: player with playerId {playerId} not found in clients list");
        }
    }

    /// <summary>
    /// Matches on each entry's stored PlayerId rather than on the dictionary key; returns false and
    /// a null player when nothing matches.
    /// </summary>
    public static bool GetByPlayerId(int playerId, out Player player)
    {
        foreach (var kvp in Roster)
        {
            if (kvp.Value.PlayerId == playerId)
            {
                player = kvp.Value;
                return true;
            }
        }

        player = null;
        return false;
    }

    /// <summary>
    /// Returns the first roster entry found that uses this connection id.
    /// </summary>
    public static bool GetByConnectionId(int connectionId, out Player player)
    {
        foreach (var kvp in Roster)
        {
            if (kvp.Value.ConnectionId == connectionId)
            {
                player = kvp.Value;
                return true;
            }
        }

        player = null;
        return false;
    }

    /// <summary>
    /// Returns -1, after logging, when no entry has this player id.
    /// </summary>
    public static int GetConnectionIdFromPlayerId(int playerId)
    {
        foreach (var kvp in Roster)
        {
            if (kvp.Value.PlayerId == playerId)
            {
                return kvp.Value.ConnectionId;
            }
        }

        GD.PrintErr($"Players->GetConnectionIdFromPlayerId: player with playerId {playerId} does not exist in roster");
        return -1;
    }

    /// <summary>
    /// Returns -1, after logging, when no entry uses this connection id; the message handlers treat
    /// -1 as an unknown sender and stop.
    /// </summary>
    public static int GetPlayerIdFromConnectionID(int connectionId)
    {
        foreach (var kvp in Roster)
        {
            if (kvp.Value.ConnectionId == connectionId)
            {
                return kvp.Value.PlayerId;
            }
        }

        GD.PrintErr($"Players->GetPlayerIdFromConnectionID: player with connectionId {connectionId} does not exist in roster");
        return -1;
    }
}
