using System;
using Godot;
using MessagePack;
using Newtonsoft.Json;

namespace Atomcraft
{
    [MessagePackObject(true)]
    [Serializable]
    public class ClientMsg_PutMultiple : NetMsg
    {
        public SimInput SimInput;

        public ClientMsg_PutMultiple()
        {
            OP = NetOP.CL_PutMultiple;
        }

        public ClientMsg_PutMultiple(SimInput simInput)
        {
            OP = NetOP.CL_PutMultiple;
            SimInput = simInput;
        }

        public static void SendMessage(Vector2 tilePos, bool precision, int bulkSize,
            int inventorySlotId, int serverPlayerId, int tick, bool force)
        {
            // Only creative mode sends the selected material; otherwise the id is 0. Force rides
            // in Custom1 and the count in BulkSize.
            short materialTypeIdIfCreativeMode = Game.IsInCreativeMode ? Game.Inventory.CurrentMaterialTypeId : (short)0;
            SimInput simInput = new()
            { Command = SimCommand.PutMultiple, X = (int)tilePos.X, Y = (int)tilePos.Y, Precision = precision,
                BulkSize = bulkSize, MaterialTypeId = materialTypeIdIfCreativeMode, InventorySlotId = inventorySlotId,
                PlayerID = serverPlayerId, Tick = tick, Custom1 = force };

            Client.SendMessage(new ClientMsg_PutMultiple(simInput));

            //since clients are the ones who process the simulation for their own actions,
            //clients who are currently the clienthost must also receive the sim input and be the one to execute it.
            //this is because the clienthost will sync the server state from their own and be the source of truth for the game
            if (Game.Session.SessionType == SessionType.Client)
            {
                // A client also runs its own placement locally, as with the other sim inputs.
                Simulation.ReceiveSimInput(simInput);
            }
        }

        //Can be received by server and clients
        public static void Receive(NetMsg msg, int connectionID)
        {
            var thisMsg = (ClientMsg_PutMultiple)msg;
            if (thisMsg == null)
            {
                GD.PrintErr("ClientMsg_PutMultiple->Receive: couldn't deserialize!");
                return;
            }
            Simulation.ReceiveSimInput(thisMsg.SimInput);
        }

    }
}
