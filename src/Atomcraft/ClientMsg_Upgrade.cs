/*
 * Carries a player's upgrade request as a SimInput with the Upgrade command. SendMessage either
 * applies it directly on a local host or sends it over the network. On the server, Receive checks
 * the message, replaces its PlayerID with the player bound to the sending connection and passes it
 * to Simulation.ReceiveSimInput.
 */
using System;
using Godot;
using MessagePack;

namespace Atomcraft;

[Serializable]
[MessagePackObject(keyAsPropertyName: true)]
public class ClientMsg_Upgrade : NetMsg
{
    /// <summary>
    /// The whole simulation input travels inside the message; Receive rejects a message in which it
    /// is null.
    /// </summary>
    public SimInput SimInput;

    public ClientMsg_Upgrade()
    {
        OP = (byte)NetOP.CL_Upgrade;
    }

    public ClientMsg_Upgrade(SimInput simInput)
    {
        OP = (byte)NetOP.CL_Upgrade;
        SimInput = simInput;
    }

    /// <summary>
    /// The host applies the upgrade at once through the simulation, so it also lands while a window
    /// pauses the world; a client sends it to the server.
    /// </summary>
    public static void SendMessage(string upgradeName, int serverPlayerId, int tick)
    {
        var simInput = new SimInput()
        {
            Command = SimCommand.Upgrade,
            PlayerID = serverPlayerId,
            Name = upgradeName,
            Tick = tick
        };
        if (Game.IsLocalHost)
            Simulation.ApplySimInputImmediate(simInput);
        else
            Client.SendMessage(new ClientMsg_Upgrade(simInput), false);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        var message = msg as ClientMsg_Upgrade;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_Upgrade->Receive: couldn't deserialize!");
            return;
        }

        if (message.SimInput == null)
        {
            GD.PrintErr("ClientMsg_Upgrade->Receive: missing sim input!");
            return;
        }

        int playerId = Players.GetPlayerIdFromConnectionID(connectionID);
        if (playerId == -1)
        {
            GD.PrintErr($"ClientMsg_Upgrade->Receive: no player for connection {connectionID}");
            return;
        }

        // Overwriting the id means a client can only request upgrades for the player tied to its
        // own connection.
        message.SimInput.PlayerID = playerId;
        Simulation.ReceiveSimInput(message.SimInput);
    }
}
