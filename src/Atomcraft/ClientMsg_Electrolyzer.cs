/*
 * Sends an electrolyzer action spanning a start tile and an end tile, with a bulk size and tick,
 * as a SimInput. A Client session also feeds it to the local simulation. Receive forwards the
 * deserialized input to Simulation.ReceiveSimInput.
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft;

[Serializable]
[MessagePackObject(true)]
public class ClientMsg_Electrolyzer : NetMsg
{
    public SimInput SimInput;

    public ClientMsg_Electrolyzer()
    {
        OP = NetOP.CL_Electrolyzer;
    }

    public ClientMsg_Electrolyzer(SimInput simInput)
    {
        OP = NetOP.CL_Electrolyzer;
        this.SimInput = simInput;
    }

    /// <summary>
    /// No inventory slot or material is set, so those SimInput fields keep their defaults. bulkSize
    /// passes through unchanged, and the coordinates are truncated toward zero.
    /// </summary>
    public static void SendMessage(int playerID, Vector2 start, Vector2 end, int bulkSize, int tick)
    {
        var simInput = new SimInput
        {
            Command = SimCommand.Electrolyzer,
            PlayerID = playerID,
            X = (int)start.X,
            Y = (int)start.Y,
            Target_X = (int)end.X,
            Target_Y = (int)end.Y,
            BulkSize = bulkSize,
            Tick = tick,
        };
        Client.SendMessage(new ClientMsg_Electrolyzer(simInput), false);

        if (Game.Session.SessionType == SessionType.Client)
            Simulation.ReceiveSimInput(simInput);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        var message = (ClientMsg_Electrolyzer)msg;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_Electrolyzer->Receive: couldn't deserialize!");
            return;
        }

        Simulation.ReceiveSimInput(message.SimInput);
    }
}
