using System;
using Godot;
using MessagePack;
using Newtonsoft.Json;

namespace Atomcraft
{
    [MessagePackObject(true)]
    [Serializable]
    public class ClientMsg_Mine : NetMsg
    {
        public SimInput SimInput;

        public ClientMsg_Mine()
        {
            OP = NetOP.CL_Mine;
        }

        public ClientMsg_Mine(SimInput simInput)
        {
            OP = NetOP.CL_Mine;
            SimInput = simInput;
        }

        /// <summary>
        /// The radius rides in BulkSize, doNotPickUp in Custom1, and the specific material id goes
        /// beside the Specific flag. Tile positions are truncated to int.
        /// </summary>
        public static void SendMessage(Vector2 tilePos, bool precision, int miningRadius, int serverPlayerId,
            bool isSpecific, short specificMaterialTypeId, int tick, bool doNotPickUp = false)
        {
            SimInput simInput = new SimInput() { Command = SimCommand.Mine, X = (int)tilePos.X, Y = (int)tilePos.Y,
                Precision = precision, BulkSize = miningRadius, PlayerID = serverPlayerId, Tick = tick,
                Specific = isSpecific, MaterialTypeId = specificMaterialTypeId, Custom1 = doNotPickUp };

            Client.SendMessage(new ClientMsg_Mine(simInput));

            //since clients are the ones who process the simulation for their own actions,
            //clients who are currently the clienthost must also receive the sim input and be the one to execute it.
            //this is because the clienthost will sync the server state from their own and be the source of truth for the game
            if (Game.Session.SessionType == SessionType.Client)
            {
                Simulation.ReceiveSimInput(simInput);
            }
        }

        //Can be received by server and clients
        public static void Receive(NetMsg msg, int connectionID)
        {
            var thisMsg = (ClientMsg_Mine)msg;
            if (thisMsg == null)
            {
                GD.PrintErr("ClientMsg_Mine->Receive: couldn't deserialize!");
                return;
            }
            // Server and clients both pass the input straight to the simulation.
            Simulation.ReceiveSimInput(thisMsg.SimInput);
        }

    }
}
