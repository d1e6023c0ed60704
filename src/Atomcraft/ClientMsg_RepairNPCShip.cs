/*
 * Submits a ship repair input for an NPC, naming the NPC in the SimInput's Name field together
 * with the player and tick. Receive passes the SimInput unchanged to Simulation.ReceiveSimInput.
 */
using System;
using Godot;
using MessagePack;

namespace Atomcraft
{
    [MessagePackObject(true)]
    [Serializable]
    public class ClientMsg_RepairNPCShip : NetMsg
    {
        public SimInput SimInput;

        public ClientMsg_RepairNPCShip()
        {
            OP = NetOP.CL_RepairNPCShip;
        }

        public ClientMsg_RepairNPCShip(SimInput simInput)
        {
            OP = NetOP.CL_RepairNPCShip;
            SimInput = simInput;
        }

        public static void SendMessage(string npcName, int serverPlayerId, int tick)
        {
            SimInput simInput = new() { Command = SimCommand.RepairNPCShip, Name = npcName, PlayerID = serverPlayerId, Tick = tick };
            // The input is sent but is not applied to the local simulation by this method.
            Client.SendMessage(new ClientMsg_RepairNPCShip(simInput));
        }


        public static void Receive(NetMsg msg, int connectionID)
        {
            var thisMsg = (ClientMsg_RepairNPCShip)msg;
            if (thisMsg == null)
            {
                GD.PrintErr("ClientMsg_RepairNPCShip->Receive: couldn't deserialize!");
                return;
            }
            Simulation.ReceiveSimInput(thisMsg.SimInput);
        }
    }
}
