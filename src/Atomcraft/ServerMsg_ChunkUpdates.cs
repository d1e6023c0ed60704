/*
 * Sends a batch of whole chunks, keyed by origin, along with the server's current tick, to one
 * connection. Receive hands each non-null ChunkData to Simulation.CurrentState.LoadChunkData and
 * sets the client's tick once, after the whole batch is loaded.
 */
using System;
using System.Collections.Generic;
using Godot;
using MessagePack;

namespace Atomcraft;

[Serializable]
[MessagePackObject(keyAsPropertyName: true)]
public class ServerMsg_ChunkUpdates : NetMsg
{
    public Dictionary<ChunkOrigin, ChunkData> Chunks;
    public int Tick;

    public ServerMsg_ChunkUpdates()
    {
        OP = (byte)NetOP.SV_ChunkUpdates;
    }

    /// <summary>
    /// Reads the tick when the message is built, not when it is sent.
    /// </summary>
    public ServerMsg_ChunkUpdates(Dictionary<ChunkOrigin, ChunkData> chunks)
    {
        OP = (byte)NetOP.SV_ChunkUpdates;
        Chunks = chunks;
        Tick = Simulation.CurrentState.Tick;
    }

    public static void SendMessage(Dictionary<ChunkOrigin, ChunkData> chunks, int _connectionID)
    {
        var msgToSend = new ServerMsg_ChunkUpdates(chunks);
        Server.SendMessage(msgToSend, _connectionID);
    }

    public static void Receive(NetMsg _message)
    {
        if (_message is not ServerMsg_ChunkUpdates message)
        {
            GD.PrintErr("ServerMsg_ChunkUpdates->Receive: couldn't deserialize!");
            return;
        }

        // A null or empty batch is rejected before any state changes, so the tick is not updated
        // either.
        if (message.Chunks == null || message.Chunks.Count == 0)
        {
            GD.PrintErr("ServerMsg_ChunkUpdates->Receive: chunks is null or empty!");
            return;
        }

        if (Game.LOG_SYNC_NETMSGS)
        {
            GD.Print($"ServerMsg_ChunkUpdates->Receive: received {message.Chunks.Count} chunk updates for tick " + message.Tick);
        }

        foreach (var chunk in message.Chunks)
        {
            var origin = chunk.Key;
            var data = chunk.Value;

            if (data == null)
            {
                GD.PrintErr($"ServerMsg_ChunkUpdates->Receive: chunk data for {origin.X}, {origin.Y} is null!");
                continue;
            }

            // Only the value is passed on; the key is used just for the log message above.
            Simulation.CurrentState.LoadChunkData(data);
        }

        Simulation.CurrentState.Tick = message.Tick;
    }
}
