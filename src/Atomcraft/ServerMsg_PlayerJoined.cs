/*
 * Announces a newly joined player to the clients already in the game and pauses their play while
 * the newcomer syncs.
 */
using Godot;
using MessagePack;

namespace Atomcraft;

// Sent by the server to all clients when a new client has joined the game
[System.Serializable]
[MessagePackObject(true)]
public class ServerMsg_PlayerJoined : NetMsg
{
    // Properties:
    public NetPlayerFullState NewPlayerFullState;

    public ServerMsg_PlayerJoined()
    {
        OP = (byte)NetOP.SV_PlayerJoined;
    }

    public ServerMsg_PlayerJoined(NetPlayerFullState netPlayerFullState)
    {
        OP = (byte)NetOP.SV_PlayerJoined;
        GD.Print($"ServerMsg_PlayerJoined: {OP}");

        NewPlayerFullState = netPlayerFullState;
    }

    /// <summary>
    /// Finds the joiner's player id from its connection and packs that player's snapshot as a full
    /// state. It sends this to every client except the joiner. An unknown connection gives id -1,
    /// and a failed snapshot lookup only logs an error.
    /// </summary>
    public static void SendMessageToClients(int connectionID)
    {
        int playerId = Players.GetByConnectionId(connectionID, out Player playerArchetype)
            ? playerArchetype.PlayerId
            : -1;

        if (Simulation.CurrentState.GetPlayerSnapshot(playerId, out SimPlayerSnapshot simPlayerSnapshot))
        {
            Server.SendMessageToClients(new ServerMsg_PlayerJoined(new NetPlayerFullState(simPlayerSnapshot)),
                excludedConnectionId: connectionID);
        }
        else
        {
            GD.PrintErr(
                $"ServerMsg_PlayerJoined: Player with ID {playerId} not found in current state!");
        }
    }

    public static void Receive(NetMsg msg)
    {
        if (msg is not ServerMsg_PlayerJoined message)
        {
            GD.PrintErr("ServerMsg_PlayerJoined->Receive: couldn't deserialize!");
            return;
        }

        GD.Print($"ServerMsg_PlayerJoined->Receive: {message.OP}");

        if (message.NewPlayerFullState == null)
        {
            GD.PrintErr("ServerMsg_PlayerJoined->Receive: player data missing!");
            return;
        }

        // The new player is added as a remote player, since this client is not the joiner. The
        // joiner learns of itself through ServerMsg_OnJoinGame instead.
        Client.OnPlayerJoined(message.NewPlayerFullState, isLocalPlayer: false);

        // Shows the newcomer's username through the UI's syncing notice before the game is paused.
        Game.UI.OnClientBeginsSyncing(message.NewPlayerFullState.Username);

        // Pause the game while a player is still syncing
        Game.Server.SetPaused(true);
    }
}
