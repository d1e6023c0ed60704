/*
 * Submits a recipe input to the simulation, naming the recipe in the SimInput's Name field
 * together with the player and tick. Receive hands the SimInput to Simulation.ReceiveSimInput.
 */
using System;
using Godot;
using MessagePack;

namespace Atomcraft
{
    [MessagePackObject(true)]
    [Serializable]
    public class ClientMsg_Recipe : NetMsg
    {
        public SimInput SimInput;

        public ClientMsg_Recipe()
        {
            OP = NetOP.CL_Recipe;
        }

        public ClientMsg_Recipe(SimInput simInput)
        {
            OP = NetOP.CL_Recipe;
            SimInput = simInput;
        }

        public static void SendMessage(string recipeName, int serverPlayerId, int tick)
        {
            SimInput simInput = new() { Command = SimCommand.Recipe, PlayerID = serverPlayerId, Name = recipeName, Tick = tick };
            // Only sent; this method does not feed the input to the local simulation itself.
            Client.SendMessage(new ClientMsg_Recipe(simInput));
        }

        public static void Receive(NetMsg msg, int connectionID)
        {
            var thisMsg = (ClientMsg_Recipe)msg;
            if (thisMsg == null)
            {
                GD.PrintErr("ClientMsg_Recipe->Receive: couldn't deserialize!");
                return;
            }
            Simulation.ReceiveSimInput(thisMsg.SimInput);
        }
    }
}
