/*
 * Transfers one 64 by 64 chunk of the world field, both pixel values and heatmap, from the server
 * to a single connection during initial sync. SendMessage copies the cells starting at the chunk
 * origin into two-dimensional arrays indexed [x, y], and Receive writes them back into the
 * client's field. The client tracks the chunks it expects in Simulation.HasValidChunkData. It
 * marks each chunk as it arrives and sends ClientMsg_AckWorldChunks once every expected chunk is
 * marked.
 */
using System;
using System.Linq;
using Godot;
using MessagePack;

namespace Atomcraft;

[Serializable]
[MessagePackObject(keyAsPropertyName: true)]
public class ServerMsg_ChunkData : NetMsg
{
    public int OriginX;
    public int OriginY;
    public short[,] Pixels;
    public short[,] Heatmap;

    public ServerMsg_ChunkData()
    {
        OP = (byte)NetOP.SV_ChunkData;
    }

    public static void SendMessage(Vector2I origin, int _connectionID)
    {
        var msg = new ServerMsg_ChunkData();
        msg.OriginX = origin.X;
        msg.OriginY = origin.Y;
        msg.Pixels = new short[64, 64];
        msg.Heatmap = new short[64, 64];

        // Cell (x, y) of the message maps to field cell (origin.X + x, origin.Y + y); for origin
        // (128, 64), the last cell is (191, 127).
        for (int x = 0; x < 64; x++)
        {
            for (int y = 0; y < 64; y++)
            {
                int globalX = x + origin.X;
                int globalY = y + origin.Y;

                msg.Pixels[x, y] = Simulation.CurrentState.Field.Get(globalX, globalY);
                msg.Heatmap[x, y] = Simulation.CurrentState.Field.GetHeatmap(globalX, globalY);
            }
        }

        Server.SendMessage(msg, _connectionID);
    }

    public static void Receive(NetMsg _message)
    {
        var message = _message as ServerMsg_ChunkData;
        if (message == null)
        {
            GD.PrintErr("ServerMsg_ChunkData->Receive: couldn't deserialize!");
            return;
        }

        Vector2I origin = new(message.OriginX, message.OriginY);
        // Only origins already registered as expected are accepted; a chunk for any other origin
        // is logged and dropped without touching the field.
        if (Simulation.HasValidChunkData.ContainsKey(origin))
        {
            Simulation.HasValidChunkData[origin] = true;
        }
        else
        {
            GD.PrintErr($"ServerMsg_ChunkData->Receive: chunk data for {message.OriginX}, {message.OriginY} not found!");
            return;
        }

        for (int x = 0; x < 64; x++)
        {
            for (int y = 0; y < 64; y++)
            {
                int globalX = x + message.OriginX;
                int globalY = y + message.OriginY;

                Simulation.CurrentState.Field.Set(globalX, globalY, message.Pixels[x, y]);
                Simulation.CurrentState.Field.SetHeatmap(globalX, globalY, message.Heatmap[x, y]);
            }
        }

        // The syncing banner shows the share of chunks received so far.
        Game.ClientSyncPercentage = Simulation.HasValidChunkData.Values.Count(valid => valid) * 100 / Simulation.HasValidChunkData.Count;

        // The percentage above uses integer division, so 3 of 8 chunks shows 300 / 8 = 37. It
        // cannot divide by zero, since the map was just found to hold this origin. The scan below
        // then decides whether the whole world has arrived.
        bool allChunksAreValid = true;
        foreach (var pair in  Simulation.HasValidChunkData)
        {
            if (pair.Value == false)
            {
                allChunksAreValid = false;
                break;
            }
        }

        if (allChunksAreValid)
        {
            GD.Print("ServerMsg_ChunkData->Receive: all chunks are valid!");
            // Sent on every arrival while all chunks are marked, including the arrival that
            // completes the set.
            ClientMsg_AckWorldChunks.SendMessage();
        }
    }
}
