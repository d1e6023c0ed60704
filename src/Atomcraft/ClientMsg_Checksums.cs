/*
 * Detects desync between a client and the server. The client computes a checksum for each active
 * chunk at its current tick and sends them (opcode 208). The server finds its own snapshot for
 * exactly that tick and compares the two chunk by chunk. It then sends back fresh pixel and
 * heatmap data for every chunk that differs.
 */
using Godot;
using MessagePack;
using System;
using System.Collections.Generic;

namespace Atomcraft
{
    [System.Serializable]
    [MessagePackObject(keyAsPropertyName: true)]
    public class ClientMsg_Checksums : NetMsg
    {
        /// <summary>
        /// Keyed by chunk minimum corner, with only the chunks active on the client at send time
        /// included.
        /// </summary>
        public Dictionary<Vector2I, int> ChunkChecksums;
        public int Tick;
        public ClientMsg_Checksums() { OP = 208; }

        /// <summary>
        /// Not for deserialization
        /// </summary>
        public ClientMsg_Checksums(bool notForDeserialization) { OP = 208;
            // Get ChunkChecksums
            ChunkChecksums = new Dictionary<Vector2I, int>();
            // This constructor reads ActiveChunks and CurrentState together, so Tick and the
            // checksums describe the same moment. Its bool argument's value is unused and only
            // separates it from the deserialization constructor.
            foreach (var chunk in Simulation.SimChunkManager.ActiveChunks)
            {
                var min = chunk.min;
                var chunkChecksum = Simulation.CurrentState.GetChunkChecksum(min.X, min.Y);
                ChunkChecksums.Add(min, chunkChecksum);
            }
            Tick = Simulation.CurrentState.Tick;
        }

        public static void SendMessage()
        {
            var p = new ClientMsg_Checksums(true);
            Client.SendMessage(p, false);
        }

        public static new void Receive(NetMsg msg, int connectionID)
        {
            var m = msg as ClientMsg_Checksums;
            if (m == null)
            {
                GD.PrintErr("ClientMsg_Checksums->Receive: couldn't deserialize!");
                return;
            }
            if (Game.LOG_SYNC_NETMSGS) GD.Print($"ClientMsg_Checksums->Receive: received checksums for tick {m.Tick} from connectionID {connectionID}");

            // The server can only compare against ticks it still holds. Anything older than
            // WorldBuffer.OldestTick or newer than its own current tick is logged and ignored, and
            // no chunks are sent.
            if (m.Tick < Simulation.WorldBuffer.OldestTick)
            {
                // Too old, no longer stored
                GD.PrintErr($"ClientMsg_Checksums->Receive: tick is too old! Client {connectionID} tick: {m.Tick} - Oldest tick: {Simulation.WorldBuffer.OldestTick} - Server tick: {Simulation.CurrentState.Tick}");
                return;
            }

            if (m.Tick > Simulation.CurrentState.Tick)
            {
                // Too new, server never made it to this point in time
                GD.PrintErr($"ClientMsg_Checksums->Receive: tick is too new! Client {connectionID} tick: {m.Tick} - Oldest tick: {Simulation.WorldBuffer.OldestTick} - Server tick: {Simulation.CurrentState.Tick}");
                return;
            }

            // GetMostRecentUpToTick may hand back a snapshot from an earlier tick, so the
            // exact-tick check below rejects it rather than comparing against a different moment.
            var snapshot = Simulation.WorldBuffer.GetMostRecentUpToTick(m.Tick);
            if (snapshot == null)
            {
                GD.PrintErr($"ClientMsg_Checksums->Receive: couldn't get snapshot! {m.Tick}");
                return;
            }
            if (snapshot.Tick != m.Tick)
            {
                GD.PrintErr($"ClientMsg_Checksums->Receive: snapshot tick doesn't match! {m.Tick}");
                return;
            }
            // Compare Chunk Checksums
            var myChecksums = snapshot.GetChunkChecksums();
            // Created lazily on the first mismatch, so a null list afterwards means every received
            // checksum either matched or was skipped.
            List<ChunkOrigin> toSync = null;
            foreach (var keyPair in m.ChunkChecksums)
            {
                var origin = new ChunkOrigin(keyPair.Key);
                var c2 = keyPair.Value;
                // A client chunk that the server snapshot does not know is logged and skipped, and
                // is not resent.
                if (!myChecksums.ContainsKey(origin))
                {
                    GD.PrintErr($"ClientMsg_Checksums->Receive: chunk not found! {(ChunkOrigin)origin} This should never happen!");
                    continue;
                }
                var c1 = myChecksums[origin];
                if (c1 != c2)
                {
                    if (Game.LOG_SYNC_NETMSGS) GD.PrintErr($"ClientMsg_Checksums->Receive: checksums don't match! {(ChunkOrigin)origin}");
                    toSync ??= new List<ChunkOrigin>();
                    toSync.Add(origin);
                }
            }

            if (toSync != null)
            {
                if (Game.LOG_SYNC_NETMSGS) GD.Print($"ClientMsg_Checksums->Receive: sending chunks to update to client {connectionID}");
                var toSyncChunks = new Dictionary<ChunkOrigin, ChunkData>();
                foreach (var origin in toSync)
                {
                    var pixels = new short[64, 64];
                    var heatmap = new short[64, 64];
                    for (int i = 0; i < 64; i++)
                    {
                        for (int j = 0; j < 64; j++)
                        {
                            // i is the x offset and j the y offset. A chunk at origin (128,64)
                            // fills pixels[0,0] from tile (128,64) and pixels[63,63] from tile
                            // (191,127).
                            var x = i + origin.X;
                            var y = j + origin.Y;
                            // Tiles come from CurrentState, not from the compared snapshot, so the
                            // client receives the server's present contents of each mismatched
                            // chunk.
                            pixels[i, j] = Simulation.CurrentState.Field.Get(x, y);
                            heatmap[i, j] = Simulation.CurrentState.Field.GetHeatmap(x, y);
                        }
                    }
                    var chunkData = new ChunkData();
                    chunkData.Origin = origin;
                    chunkData.Pixels = pixels;
                    chunkData.Heatmap = heatmap;
                    toSyncChunks.Add(origin, chunkData);
                }
                // All mismatched chunks go out together in a single ChunkUpdates message, sent
                // only to the reporting connection.
                ServerMsg_ChunkUpdates.SendMessage(toSyncChunks, connectionID);
            }
            else
            {
                if (Game.LOG_SYNC_NETMSGS) GD.Print($"ClientMsg_Checksums->Receive: all checksums match! {m.Tick}");
            }
        }
    }

}
