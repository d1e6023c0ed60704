/*
 * Sends a firestarter action at a tile, with a bulk size, player and tick, as a SimInput, without
 * applying it locally. Receive checks the raw message, casts it, and forwards its SimInput to
 * Simulation.ReceiveSimInput.
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft;

/// <summary>
/// Client -> Server
/// </summary>
[Serializable]
[MessagePackObject(true)]
public class ClientMsg_Firestarter : NetMsg
{
    public SimInput SimInput;

    public ClientMsg_Firestarter()
    {
        OP = NetOP.CL_Firestarter;
    }

    public ClientMsg_Firestarter(SimInput simInput)
    {
        OP = NetOP.CL_Firestarter;
        this.SimInput = simInput;
    }

    public static void SendMessage(Vector2 tilePos, int bulkSize, int serverPlayerId, int tick)
    {
        var simInput = new SimInput
        {
            Command = SimCommand.Firestarter,
            X = (int)tilePos.X,
            Y = (int)tilePos.Y,
            BulkSize = bulkSize,
            PlayerID = serverPlayerId,
            Tick = tick,
        };
        Client.SendMessage(new ClientMsg_Firestarter(simInput), false);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        // The null test runs on the untyped message first, so a missing message is logged before
        // any cast is attempted.
        var message = msg;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_Firestarter->Receive: couldn't deserialize!");
            return;
        }

        var parsedMsg = (ClientMsg_Firestarter)msg;
        if (parsedMsg == null)
        {
            GD.PrintErr("ClientMsg_Firestarter->Receive: couldn't deserialize!");
            return;
        }

        // The tick and player id inside SimInput arrive as the client sent them, and nothing here
        // changes them.
        Simulation.ReceiveSimInput(parsedMsg.SimInput);
    }
}
