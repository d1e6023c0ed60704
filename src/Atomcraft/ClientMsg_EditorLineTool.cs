/*
 * Sends an editor line stroke from a start tile to an end tile as a SimInput. In a Client session
 * the same input is also applied locally through Simulation.ApplySimInputImmediate, which Receive
 * also calls with the deserialized input.
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft;

[Serializable]
[MessagePackObject(true)]
public class ClientMsg_EditorLineTool : NetMsg
{
    public SimInput SimInput;

    public ClientMsg_EditorLineTool()
    {
        OP = NetOP.CL_EditorLineTool;
    }

    public ClientMsg_EditorLineTool(SimInput simInput)
    {
        OP = NetOP.CL_EditorLineTool;
        this.SimInput = simInput;
    }

    /// <summary>
    /// The brush type rides in InventorySlotId, the radius in BulkSize and overwrite in Specific.
    /// Precision stays at its default false, since there is no fill parameter. The brush enum is
    /// cast to short before widening back to int, so only values within short range keep their
    /// number.
    /// </summary>
    public static void SendMessage(int playerID, Vector2 start, Vector2 end, EditorToolBrushType brushType, int radius, short materialTypeId, bool overwrite, int tick)
    {
        var message = new ClientMsg_EditorLineTool(
            new SimInput
            {
                Command = SimCommand.EditorLineTool,
                PlayerID = playerID,
                X = (int)start.X,
                Y = (int)start.Y,
                Target_X = (int)end.X,
                Target_Y = (int)end.Y,
                InventorySlotId = (short)brushType,
                BulkSize = radius,
                MaterialTypeId = materialTypeId,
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
        var message = (ClientMsg_EditorLineTool)msg;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_EditorLineTool->Receive: couldn't deserialize!");
            return;
        }

        Simulation.ApplySimInputImmediate(message.SimInput);
    }
}
