/*
 * Sends an editor fill that starts at one tile, with a material type, as a SimInput. A Client
 * session applies it locally and Receive applies the deserialized input, both through
 * Simulation.ApplySimInputImmediate.
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft;

[Serializable]
[MessagePackObject(true)]
public class ClientMsg_Fill : NetMsg
{
    public SimInput SimInput;

    public ClientMsg_Fill()
    {
        // Both constructors use CL_EditorFillTool, matching the EditorFillTool command that
        // SendMessage sets.
        OP = NetOP.CL_EditorFillTool;
    }

    public ClientMsg_Fill(SimInput simInput)
    {
        OP = NetOP.CL_EditorFillTool;
        this.SimInput = simInput;
    }

    /// <summary>
    /// The int material id is narrowed to short. The brush, radius and overwrite fields stay at
    /// their defaults.
    /// </summary>
    public static void SendMessage(int playerID, Vector2 start, int materialTypeId, int tick)
    {
        var message = new ClientMsg_Fill(
            new SimInput
            {
                Command = SimCommand.EditorFillTool,
                PlayerID = playerID,
                X = (int)start.X,
                Y = (int)start.Y,
                MaterialTypeId = (short)materialTypeId,
                Tick = tick,
            }
        );

        Client.SendMessage(message, false);

        if (Game.Session.SessionType == SessionType.Client)
            Simulation.ApplySimInputImmediate(message.SimInput);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        var message = (ClientMsg_Fill)msg;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_Fill->Receive: couldn't deserialize!");
            return;
        }

        Simulation.ApplySimInputImmediate(message.SimInput);
    }
}
