/*
 * Packs an explosion at a tile, with a bulk size, player and tick, into a SimInput and sends it to
 * the server without applying it locally. Receive never casts the message or reaches the
 * simulation. After the null check it only logs an error saying explosion messages are disabled.
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft;

[Serializable]
[MessagePackObject(true)]
public class ClientMsg_Explosion : NetMsg
{
    public SimInput SimInput;

    public ClientMsg_Explosion()
    {
        OP = NetOP.CL_Explosion;
    }

    public ClientMsg_Explosion(SimInput simInput)
    {
        OP = NetOP.CL_Explosion;
        this.SimInput = simInput;
    }

    public static void SendMessage(Vector2 tilePos, int bulkSize, int serverPlayerId, int tick)
    {
        var simInput = new SimInput
        {
            Command = SimCommand.Explode,
            X = (int)tilePos.X,
            Y = (int)tilePos.Y,
            BulkSize = bulkSize,
            PlayerID = serverPlayerId,
            Tick = tick,
        };
        Client.SendMessage(new ClientMsg_Explosion(simInput), false);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        var message = msg;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_Explosion->Receive: couldn't deserialize!");
            return;
        }

        // Every non-null message ends here, so this message never changes simulation state.
        GD.PrintErr("ClientMsg_Explosion->Receive: explosion messages are disabled in release builds!");
    }
}
