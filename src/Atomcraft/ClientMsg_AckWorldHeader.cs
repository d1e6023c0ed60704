/*
 * Runs when a client acknowledges the world header (opcode 201). The server answers by sending the
 * whole grid to that connection as 64 by 64 chunks, with one ServerMsg_ChunkData message per
 * chunk.
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft
{
    [System.Serializable]
    [MessagePackObject(keyAsPropertyName: true)]
    public class ClientMsg_AckWorldHeader : NetMsg
    {
        public ClientMsg_AckWorldHeader() { OP = 201; }

        public static void SendMessage()
        {
            var p = new ClientMsg_AckWorldHeader();
            Client.SendMessage(p, false);
        }


        public static new void Receive(NetMsg msg, int connectionID)
        {

            if ((msg as ClientMsg_AckWorldHeader) == null)
            {
                GD.PrintErr("ClientMsg_AckWorldHeader->Receive: couldn't deserialize!");
                return;
            }
            var gridWidth = Simulation.CurrentState.Field.Width;
            var gridHeight = Simulation.CurrentState.Field.Height;
            // Integer division: a 256 by 192 field gives 4 column chunks and 3 row chunks, so 12
            // messages with origins from (0,0) to (192,128).
            var numberOfColumnChunks = gridWidth / 64;
            var numberOfRowChunks = gridHeight / 64;
            for (var column = 0; column < numberOfColumnChunks; column++)
            {
                for (var row = 0; row < numberOfRowChunks; row++)
                {
                    // Origins are chunk minimum corners, in tiles, at multiples of 64.
                    var chunkMinX = column * 64;
                    var chunkMinY = row * 64;
                    // Do not try to send things in bulk, it's okay
                    ServerMsg_ChunkData.SendMessage(new Vector2I(chunkMinX, chunkMinY), connectionID);
                }
            }
        }
    }

}
