/*
 * Relays a fired rocket from the server to the other clients. The server wraps the rocket's
 * simulation input in this message and broadcasts it, and each receiving client spawns its own
 * rocket from that same input.
 */
using Atomcraft;
using MessagePack;
using System;
using static GlobalUtils;
using Godot;

[MessagePackObject(true)]
[Serializable]
public class ServerMsg_RocketSpawned : NetMsg
{
    /// <summary>
    /// Carries the full simulation input for the spawn, so every receiving client builds the rocket
    /// from identical data.
    /// </summary>
    public SimInput SimInput;

    public ServerMsg_RocketSpawned() { OP = NetOP.SV_RocketSpawned; }
    public ServerMsg_RocketSpawned(SimInput simInput) { this.OP = NetOP.SV_RocketSpawned; this.SimInput = simInput; }

    /// <summary>
    /// Send a message to all clients except the one that fired the rocket
    /// </summary>
    /// <param name="simInput"></param>
    /// <param name="connectionIdToExclude"></param>
    public static void SendMessageToClients(SimInput simInput, int connectionIdToExclude) => Server.SendMessageToClients(new ServerMsg_RocketSpawned(simInput), connectionIdToExclude);

    public static void Receive(NetMsg msg)
    {
        ServerMsg_RocketSpawned incomingMsg = (ServerMsg_RocketSpawned)msg;

        if (incomingMsg == null)
        {
            GD.PrintErr("ServerMsg_RocketSpawned->Receive: couldn't deserialize!");
            return;
        }

        Rocket.Spawn(incomingMsg.SimInput);
    }
}
