/*
 * Submits a sell input that names a tool type in Name and an NPC actor type in AdditionalData,
 * together with the player and tick. Receive passes the SimInput to Simulation.ReceiveSimInput.
 */
using System;
using Godot;
using MessagePack;

namespace Atomcraft
{
    [MessagePackObject(true)]
    [Serializable]
    public class ClientMsg_Sell : NetMsg
    {
        public SimInput SimInput;

        public ClientMsg_Sell()
        {
            OP = NetOP.CL_Sell;
        }

        public ClientMsg_Sell(SimInput simInput)
        {
            OP = NetOP.CL_Sell;
            SimInput = simInput;
        }

        public static void SendMessage(string toolTypeName, string npcActorTypeName, int serverPlayerId, int tick)
        {
            // The tool name and the NPC name are both strings, so the field each one goes into is
            // the only thing that tells them apart.
            SimInput simInput = new SimInput() { Command = SimCommand.Sell, Name = toolTypeName, AdditionalData = npcActorTypeName,
                PlayerID = serverPlayerId, Tick = tick };
            Client.SendMessage(new ClientMsg_Sell(simInput));
        }


        public static void Receive(NetMsg msg, int connectionID)
        {
            var thisMsg = (ClientMsg_Sell)msg;
            if (thisMsg == null)
            {
                GD.PrintErr("ClientMsg_Sell->Receive: couldn't deserialize!");
                return;
            }
            Simulation.ReceiveSimInput(thisMsg.SimInput);
        }
    }
}
