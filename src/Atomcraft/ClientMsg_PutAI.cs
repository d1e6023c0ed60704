/*
 * Packs a tile position, an inventory slot, a player id and a tick into flat fields instead of a
 * SimInput, and sends them. Receive only unpacks the message and logs when it is null.
 */
using System;
using Godot;
using MessagePack;
using Newtonsoft.Json;

namespace Atomcraft
{
    [MessagePackObject(true)]
    [Serializable]
    public class ClientMsg_PutAI : NetMsg
    {
        public int PlayerID;
        public int X;
        public int Y;
        public int InventorySlotId;
        public int Tick;

        public ClientMsg_PutAI()
        {
            OP = NetOP.CL_PutAI;
        }

        public ClientMsg_PutAI(Vector2 tilePos, int inventorySlotId, int playerId, int tick)
        {
            OP = NetOP.CL_PutAI;
            // The cast truncates toward zero, so a tile position of (3.7, -0.5) is sent as X 3, Y
            // 0.
            X = (int)tilePos.X;
            Y = (int)tilePos.Y;
            InventorySlotId = inventorySlotId;
            PlayerID = playerId;
            Tick = tick;
        }

        public static void SendMessage(Vector2 tilePos, int inventorySlotId, int playerId, int tick)
        {
            Client.SendMessage(new ClientMsg_PutAI(tilePos, inventorySlotId, playerId, tick));
        }

        public static void Receive(NetMsg msg, int connectionID)
        {
            var thisMsg = (ClientMsg_PutAI)msg;
            if (thisMsg == null)
            {
                GD.PrintErr("ClientMsg_PutAI->Receive: couldn't deserialize!");
                return;
            }
        }

    }
}
