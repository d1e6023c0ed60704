/*
 * Pushes the current contents of one 64 by 64 chunk, pixels and heatmap, together with the
 * simulation tick, from the server to one connection or to all clients. The constructor samples
 * Simulation.CurrentState into flat arrays at the moment it runs. Receive writes every cell back
 * into the client's field and then sets the client's tick to the message's tick.
 */
using System;
using Godot;
using MessagePack;

namespace Atomcraft;

[Serializable]
[MessagePackObject(keyAsPropertyName: true)]
public class ServerMsg_ChunkUpdate : NetMsg
{
    public int OriginX;
    public int OriginY;
    public short[] Pixels;
    public short[] Heatmap;
    public int Tick;

    public ServerMsg_ChunkUpdate()
    {
        OP = (byte)NetOP.SV_ChunkUpdate;
    }

    public ServerMsg_ChunkUpdate(Vector2I origin)
    {
        OP = (byte)NetOP.SV_ChunkUpdate;
        OriginX = origin.X;
        OriginY = origin.Y;
        // Flat row-major layout: cell (x, y) sits at x + y * 64, so (3, 2) is index 131 and each
        // array holds 4096 entries.
        Pixels = new short[64 * 64];
        Heatmap = new short[64 * 64];

        for (int x = 0; x < 64; x++)
        {
            for (int y = 0; y < 64; y++)
            {
                int globalX = x + origin.X;
                int globalY = y + origin.Y;

                Pixels[x + y * 64] = Simulation.CurrentState.Field.Get(globalX, globalY);
                Heatmap[x + y * 64] = Simulation.CurrentState.Field.GetHeatmap(globalX, globalY);
            }
        }

        // Read in the same call right after sampling, so the tick matches the pixels that are
        // sent.
        Tick = Simulation.CurrentState.Tick;
    }

    public static void SendMessage(Vector2I origin, int _connectionID)
    {
        var msg = new ServerMsg_ChunkUpdate(origin);
        Server.SendMessage(msg, _connectionID);
    }

    public static void SendMessageToClients(Vector2I origin)
    {
        var msg = new ServerMsg_ChunkUpdate(origin);
        Server.SendMessageToClients(msg);
    }

    public static void Receive(NetMsg _message)
    {
        var message = _message as ServerMsg_ChunkUpdate;
        if (message == null)
        {
            GD.PrintErr("ServerMsg_ChunkUpdate->Receive: couldn't deserialize!");
            return;
        }

        for (int x = 0; x < 64; x++)
        {
            for (int y = 0; y < 64; y++)
            {
                int globalX = x + message.OriginX;
                int globalY = y + message.OriginY;

                Simulation.CurrentState.Field.Set(globalX, globalY, message.Pixels[x + y * 64]);                
                Simulation.CurrentState.Field.SetHeatmap(globalX, globalY, message.Heatmap[x + y * 64]);                
            }
        }

        // Overwrites the local tick outright, whether it was ahead of or behind the server's tick.
        Simulation.CurrentState.Tick = message.Tick;
    }
}
