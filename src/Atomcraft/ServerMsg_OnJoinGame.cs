/*
 * Sends a joining client the full state of every player and the current planet, then builds that
 * world on the client. SendMessage builds the message with the notForDeserialization constructor,
 * which reads the server's current simulation and planet. It then sets JoiningPlayerId from the
 * connection. Receive registers each player, marking as local the one whose id matches, and only
 * then sets the planet type.
 */
using System.Collections.Generic;
using Godot;
using MessagePack;

namespace Atomcraft;

[System.Serializable]
[MessagePackObject(true)]
public class ServerMsg_OnJoinGame : NetMsg
{
    // Properties:
    public List<NetPlayerFullState> NetPlayerFullStates;
    public int JoiningPlayerId;

    public string CurrentPlanetBaseName;

    public ServerMsg_OnJoinGame()
    {
        OP = (byte)NetOP.SV_OnJoinGame;
    }

    /// <summary>
    /// The parameterless constructor is left for MessagePack. This one takes a snapshot of live
    /// server state, so it is meant only for sending.
    /// </summary>
    public ServerMsg_OnJoinGame(bool notForDeserialization)
    {
        OP = (byte)NetOP.SV_OnJoinGame;
        GD.Print($"ServerMsg_OnJoinGame: {OP}");

        NetPlayerFullStates = new List<NetPlayerFullState>();

        foreach (var simPlayerSnapshot in Simulation.CurrentState.PlayerSnapshots)
        {
            NetPlayerFullState netPlayerFullState = new NetPlayerFullState(simPlayerSnapshot);
            NetPlayerFullStates.Add(netPlayerFullState);
        }

        // With no current planet type, or no base name, the text "UnknownPlanet" is sent instead.
        // The client's lookup of it fails unless some planet uses that name.
        CurrentPlanetBaseName = Game.CurrentPlanetType?.BaseName ?? "UnknownPlanet";
    }

    public static void SendMessage(int connectionID)
    {
        // An unknown connection gives -1, so only a state whose PlayerID is -1 would be marked
        // local.
        int joiningPlayerId = Players.GetByConnectionId(connectionID, out Player player) ? player.PlayerId : -1;

        Server.SendMessage(
            new ServerMsg_OnJoinGame(notForDeserialization: true)
            {
                JoiningPlayerId = joiningPlayerId
            }, connectionID);
    }

    public static void Receive(NetMsg msg)
    {
        if (msg is not ServerMsg_OnJoinGame message)
        {
            GD.PrintErr("ServerMsg_OnJoinGame->Receive: couldn't deserialize!");
            return;
        }

        GD.Print($"ServerMsg_OnJoinGame->Receive: {message.OP}");

        // A missing or empty list returns before the planet is set, so the client keeps its
        // previous planet type.
        if (message.NetPlayerFullStates == null || message.NetPlayerFullStates.Count == 0)
        {
            GD.PrintErr("ServerMsg_OnJoinGame->Receive: no players in the game!");
            return;
        }

        foreach (var playerFullState in message.NetPlayerFullStates)
        {
            bool isLocalPlayer = playerFullState.PlayerID == message.JoiningPlayerId;
            Client.OnPlayerJoined(playerFullState, isLocalPlayer);
        }

        if (PlanetTypes.GetByBaseName(message.CurrentPlanetBaseName, out PlanetType planetType))
        {
            GD.Print($"ServerMsg_OnJoinGame->Receive: Current planet type set to '{planetType.BaseName}'");
            Game.SetCurrentPlanetType(planetType);
        }
        else
        {
            GD.PrintErr(
                $"ServerMsg_OnJoinGame->Receive: Planet type with base name '{message.CurrentPlanetBaseName}' not found!");
        }
    }
}
