/*
 * Sends a line-drawing stroke as a SimInput with start and end tiles, the inventory slot to draw
 * from, and the tick. In a Client session the input is also fed to the local simulation. Receive
 * forwards the deserialized input to Simulation.ReceiveSimInput.
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft;

[Serializable]
[MessagePackObject(true)]
public class ClientMsg_DrawLine : NetMsg
{
    public SimInput SimInput;

    public ClientMsg_DrawLine()
    {
        OP = NetOP.CL_DrawLine;
    }

    public ClientMsg_DrawLine(SimInput simInput)
    {
        OP = NetOP.CL_DrawLine;
        this.SimInput = simInput;
    }

    /// <summary>
    /// Endpoints are truncated toward zero, so a start of (2.6, 7.1) and an end of (-1.5, 3.0)
    /// become (2, 7) and (-1, 3).
    /// </summary>
    public static void SendMessage(int playerID, Vector2 start, Vector2 end, int inventorySlotId, int tick)
    {
        var simInput = new SimInput
        {
            Command = SimCommand.DrawLine,
            PlayerID = playerID,
            X = (int)start.X,
            Y = (int)start.Y,
            Target_X = (int)end.X,
            Target_Y = (int)end.Y,
            InventorySlotId = inventorySlotId,
            Tick = tick,
        };
        Client.SendMessage(new ClientMsg_DrawLine(simInput), false);
        // If we're playing "singleplayer", we need to draw locally as well
        if (Game.Session.SessionType == SessionType.Client)
            Simulation.ReceiveSimInput(simInput);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        var message = (ClientMsg_DrawLine)msg;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_DrawLine->Receive: couldn't deserialize!");
            return;
        }

        Simulation.ReceiveSimInput(message.SimInput);
    }
}
