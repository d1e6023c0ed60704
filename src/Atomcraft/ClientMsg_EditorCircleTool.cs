/*
 * Sends an editor circle stroke as a SimInput and, in a Client session, applies it locally with
 * Simulation.ApplySimInputImmediate. Receive applies the deserialized input the same way. Like the
 * other editor tool messages shown, it uses ApplySimInputImmediate on both sides instead of
 * ReceiveSimInput.
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft;

[Serializable]
[MessagePackObject(true)]
public class ClientMsg_EditorCircleTool : NetMsg
{
    public SimInput SimInput;

    public ClientMsg_EditorCircleTool()
    {
        OP = NetOP.CL_EditorCircleTool;
    }

    public ClientMsg_EditorCircleTool(SimInput simInput)
    {
        OP = NetOP.CL_EditorCircleTool;
        this.SimInput = simInput;
    }

    /// <summary>
    /// Tool options reuse generic SimInput fields, so the simulation has to decode them with the
    /// same mapping. The brush type goes in InventorySlotId as its enum integer, the radius in
    /// BulkSize, overwrite in Specific and fill in Precision.
    /// </summary>
    public static void SendMessage(int playerID, Vector2 start, Vector2 end, EditorToolBrushType brushType, int brushRadius, short materialTypeId, bool overwrite, bool fill, int tick)
    {
        var message = new ClientMsg_EditorCircleTool(
            new SimInput
            {
                Command = SimCommand.EditorCircleTool,
                PlayerID = playerID,
                X = (int)start.X,
                Y = (int)start.Y,
                Target_X = (int)end.X,
                Target_Y = (int)end.Y,
                InventorySlotId = (int)brushType,
                BulkSize = brushRadius,
                MaterialTypeId = materialTypeId,
                Specific = overwrite,
                Precision = fill,
                Tick = tick,
            }
        );

        Client.SendMessage(message, false);

        if (Game.Session.SessionType == SessionType.Client)
            Simulation.ApplySimInputImmediate(message.SimInput);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        var message = (ClientMsg_EditorCircleTool)msg;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_EditorCircleTool->Receive: couldn't deserialize!");
            return;
        }

        Simulation.ApplySimInputImmediate(message.SimInput);
    }
}
