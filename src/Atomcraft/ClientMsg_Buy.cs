/*
 * Sends a purchase (opcode 56) of a tool type from an NPC actor type as a SimInput. The server's
 * Receive forwards it to the simulation.
 */
using Atomcraft;
using Godot;
using MessagePack;
using System;

namespace Atomcraft
{
    [System.Serializable]
    [MessagePackObject(keyAsPropertyName: true)]
    public class ClientMsg_Buy : NetMsg
    {
        public SimInput SimInput;

        public ClientMsg_Buy() { OP = 56; }
        public ClientMsg_Buy(SimInput simInput) { OP = 56; SimInput = simInput; }

        public static void SendMessage(string toolTypeName, string npcActorTypeName, int serverPlayerId, int tick)
        {
            // Name holds the tool type name and AdditionalData holds the NPC actor type name.
            // Unlike Build, this input is not also applied locally in a Client session.
            var p = new ClientMsg_Buy(new SimInput()
            {
                Command = SimCommand.Buy,
                Name = toolTypeName,
                AdditionalData = npcActorTypeName,
                PlayerID = serverPlayerId,
                Tick = tick
            });
            Client.SendMessage(p, false);
        }

        public static new void Receive(NetMsg msg, int connectionID)
        {
            var _msg = msg as ClientMsg_Buy;
            if (_msg == null)
            {
                GD.PrintErr("ClientMsg_Buy->Receive: couldn't deserialize!");
                return;
            }

            Simulation.ReceiveSimInput(_msg.SimInput);
        }
    }
}
