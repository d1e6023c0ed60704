/*
 * Sends a freeze ray action between two tiles, with a bulk size and tick, as a SimInput. A Client
 * session also feeds it into the local simulation. Receive forwards the deserialized input to
 * Simulation.ReceiveSimInput.
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft;

[Serializable]
[MessagePackObject(true)]
public class ClientMsg_FreezeRay : NetMsg
{
    public SimInput SimInput;

    public ClientMsg_FreezeRay()
    {
        OP = NetOP.CL_FreezeRay;
    }

    public ClientMsg_FreezeRay(SimInput simInput)
    {
        OP = NetOP.CL_FreezeRay;
        this.SimInput = simInput;
    }

    /// <summary>
    /// Uses the same field layout as the electrolyzer message, so within the SimInput only Command
    /// differs between the two. Coordinates are truncated, so 6.99 becomes 6.
    /// </summary>
    public static void SendMessage(int playerID, Vector2 start, Vector2 end, int bulkSize, int tick)
    {
        var simInput = new SimInput
        {
            Command = SimCommand.FreezeRay,
            PlayerID = playerID,
            X = (int)start.X,
            Y = (int)start.Y,
            Target_X = (int)end.X,
            Target_Y = (int)end.Y,
            BulkSize = bulkSize,
            Tick = tick,
        };
        Client.SendMessage(new ClientMsg_FreezeRay(simInput), false);
        // If we're playing "singleplayer", we need to freeze parts locally as well
        if (Game.Session.SessionType == SessionType.Client)
            Simulation.ReceiveSimInput(simInput);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        var message = (ClientMsg_FreezeRay)msg;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_FreezeRay->Receive: couldn't deserialize!");
            return;
        }

        Simulation.ReceiveSimInput(message.SimInput);
    }
}
