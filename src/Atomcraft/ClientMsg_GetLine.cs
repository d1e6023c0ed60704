/*
 * Sends a GetLine action between two tiles, with an inventory slot and a specific flag, as a
 * SimInput. A Client session also runs it through the local simulation. Receive forwards the
 * deserialized input to Simulation.ReceiveSimInput.
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft;

[Serializable]
[MessagePackObject(true)]
public class ClientMsg_GetLine : NetMsg
{
    public SimInput SimInput;

    public ClientMsg_GetLine()
    {
        OP = NetOP.CL_GetLine;
    }

    public ClientMsg_GetLine(SimInput simInput)
    {
        OP = NetOP.CL_GetLine;
        this.SimInput = simInput;
    }

    /// <summary>
    /// Compared with the draw line message, it adds the Specific flag and uses the GetLine command,
    /// and the slot travels in InventorySlotId. Endpoints are truncated, so (0.4, 9.9) becomes (0,
    /// 9).
    /// </summary>
    public static void SendMessage(int playerID, Vector2 start, Vector2 end, int inventorySlotId, bool specific, int tick)
    {
        var simInput = new SimInput
        {
            Command = SimCommand.GetLine,
            PlayerID = playerID,
            X = (int)start.X,
            Y = (int)start.Y,
            Target_X = (int)end.X,
            Target_Y = (int)end.Y,
            InventorySlotId = inventorySlotId,
            Specific = specific,
            Tick = tick,
        };
        Client.SendMessage(new ClientMsg_GetLine(simInput), false);
        // If we're playing "singleplayer", we need to execute locally as well
        if (Game.Session.SessionType == SessionType.Client)
            Simulation.ReceiveSimInput(simInput);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        var message = (ClientMsg_GetLine)msg;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_GetLine->Receive: couldn't deserialize!");
            return;
        }

        Simulation.ReceiveSimInput(message.SimInput);
    }
}
