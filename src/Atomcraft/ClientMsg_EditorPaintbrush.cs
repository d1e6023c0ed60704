/*
 * Sends a single editor paintbrush dab at one tile position as a SimInput, with no end point. It
 * is applied locally in a Client session and by Receive, both through
 * Simulation.ApplySimInputImmediate.
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft;

[Serializable]
[MessagePackObject(true)]
public class ClientMsg_EditorPaintbrush : NetMsg
{
    public SimInput SimInput;

    public ClientMsg_EditorPaintbrush()
    {
        OP = NetOP.CL_EditorPaintbrush;
    }

    public ClientMsg_EditorPaintbrush(SimInput simInput)
    {
        OP = NetOP.CL_EditorPaintbrush;
        this.SimInput = simInput;
    }

    /// <summary>
    /// The brush type goes in InventorySlotId, the radius in BulkSize and overwrite in Specific.
    /// The material id arrives as int and is narrowed to short. In an unchecked context a value
    /// such as 40000 wraps to -25536, while ids from -32768 to 32767 pass unchanged.
    /// </summary>
    public static void SendMessage(int playerID, Vector2 pos, EditorToolBrushType brushType, int radius, int materialTypeId, bool overwrite, int tick)
    {
        var message = new ClientMsg_EditorPaintbrush(
            new SimInput
            {
                Command = SimCommand.EditorPaintbrush,
                PlayerID = playerID,
                X = (int)pos.X,
                Y = (int)pos.Y,
                InventorySlotId = (int)brushType,
                BulkSize = radius,
                MaterialTypeId = (short)materialTypeId,
                Specific = overwrite,
                Tick = tick,
            }
        );

        Client.SendMessage(message, false);

        if (Game.Session.SessionType == SessionType.Client)
            Simulation.ApplySimInputImmediate(message.SimInput);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        var message = (ClientMsg_EditorPaintbrush)msg;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_EditorPaintbrush->Receive: couldn't deserialize!");
            return;
        }

        Simulation.ApplySimInputImmediate(message.SimInput);
    }
}
