/*
 * Sends a pixel purchase (opcode 27) as a BuyRequest rather than a SimInput. Only on the receiving
 * side is it turned into a BuyPixels SimInput for the simulation.
 */
using Atomcraft;
using Godot;
using MessagePack;
using System;

namespace Atomcraft
{
    [System.Serializable]
    [MessagePackObject(keyAsPropertyName: true)]
    public class ClientMsg_BuyPixels : NetMsg
    {
        public BuyRequest BuyRequest;
        public ClientMsg_BuyPixels() { OP = 27; }
        public ClientMsg_BuyPixels(BuyRequest buyRequest) { OP = 27; BuyRequest = buyRequest; }

        public static void SendMessage(BuyRequest buyRequest)
        {
            var p = new ClientMsg_BuyPixels(buyRequest);
            Client.SendMessage(p, false);
        }

        public static new void Receive(NetMsg msg, int connectionID)
        {
            // A null message or one of another type fails the cast, and is logged and dropped.
            var _msg = msg as ClientMsg_BuyPixels;
            if (_msg == null)
            {
                GD.PrintErr("ClientMsg_BuyPixels->Receive: couldn't deserialize!");
                return;
            }
            var request = _msg.BuyRequest;

            // InventorySlotId and PlayerID pass straight through, MaterialTypeIdToBuy becomes
            // MaterialTypeId, CountToBuy goes into BulkSize, and the request's own Tick stamps the
            // input.
            Simulation.ReceiveSimInput(new SimInput()
            {
                Command = SimCommand.BuyPixels,
                InventorySlotId = request.InventorySlotId,
                MaterialTypeId = request.MaterialTypeIdToBuy,
                BulkSize = request.CountToBuy, // Doesn't really make sense, BulkSize is the size of hole in BlenderGun, request.Bulk could be useful for other tools
                PlayerID = request.PlayerID,
                Tick = request.Tick
            });
        }
    }
}
