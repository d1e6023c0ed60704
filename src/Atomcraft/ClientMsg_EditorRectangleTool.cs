/*
 * Sends an editor rectangle defined by two corner tiles as a SimInput. A Client session applies it
 * locally at once, and Receive applies the deserialized input the same way. Both use
 * Simulation.ApplySimInputImmediate rather than the ReceiveSimInput path used by the non-editor
 * messages.
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft;

[Serializable]
[MessagePackObject(true)]
public class ClientMsg_EditorRectangleTool : NetMsg
{
    public SimInput SimInput;

    public ClientMsg_EditorRectangleTool()
    {
        OP = NetOP.CL_EditorRectangleTool;
    }

    public ClientMsg_EditorRectangleTool(SimInput simInput)
    {
        OP = NetOP.CL_EditorRectangleTool;
        this.SimInput = simInput;
    }

    /// <summary>
    /// Options follow the circle tool's mapping: brush type in InventorySlotId, radius in BulkSize,
    /// overwrite in Specific and fill in Precision. Corners are truncated to ints, so (5.9, 8.2)
    /// and (12.0, 3.7) give (5, 8) and (12, 3).
    /// </summary>
    public static void SendMessage(int playerID, Vector2 start, Vector2 end, EditorToolBrushType brushType, int radius, short materialTypeId, bool overwrite, bool fill, int tick)
    {
        var message = new ClientMsg_EditorRectangleTool(
            new SimInput
            {
                Command = SimCommand.EditorRectangleTool,
                PlayerID = playerID,
                X = (int)start.X,
                Y = (int)start.Y,
                Target_X = (int)end.X,
                Target_Y = (int)end.Y,
                InventorySlotId = (int)brushType,
                BulkSize = radius,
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
        var message = (ClientMsg_EditorRectangleTool)msg;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_EditorRectangleTool->Receive: couldn't deserialize!");
            return;
        }

        Simulation.ApplySimInputImmediate(message.SimInput);
    }
}
