/*
 * Asks the simulation to carry out an NPC deal: the category index goes in X, the deal index in Y,
 * the super-deal flag in Specific and the NPC actor type name in Name. Receive passes the SimInput
 * straight to Simulation.ReceiveSimInput.
 */
using System;
using Godot;
using MessagePack;
using Newtonsoft.Json;

namespace Atomcraft
{
    [MessagePackObject(true)]
    [Serializable]
    public class ClientMsg_NpcDeal : NetMsg
    {
        public SimInput SimInput;

        public ClientMsg_NpcDeal()
        {
            OP = NetOP.CL_NpcDeal;
        }

        public ClientMsg_NpcDeal(SimInput simInput)
        {
            OP = NetOP.CL_NpcDeal;
            SimInput = simInput;
        }

        public static void SendMessage(int categoryIndex, int dealIndex, string npcActorTypeName, bool isSuperDeal, int serverPlayerId, int tick)
        {
            SimInput simInput = new() { Command = SimCommand.NpcDeal, Name = npcActorTypeName, X = categoryIndex, Y = dealIndex,
                Specific = isSuperDeal, PlayerID = serverPlayerId, Tick = tick };

            // Only sent; this method never feeds the input to the local simulation itself.
            Client.SendMessage(new ClientMsg_NpcDeal(simInput));
        }

        //Can be received by server and clients
        public static void Receive(NetMsg msg, int connectionID)
        {
            var thisMsg = (ClientMsg_NpcDeal)msg;
            if (thisMsg == null)
            {
                GD.PrintErr("ClientMsg_NpcDeal->Receive: couldn't deserialize!");
                return;
            }
            Simulation.ReceiveSimInput(thisMsg.SimInput);
        }

    }
}
