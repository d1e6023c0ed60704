/*
 * Carries a BlenderGun command (opcode 54) as a SimInput from client to server, where Receive
 * hands it to the simulation unchanged.
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft
{
    [System.Serializable]
    [MessagePackObject(keyAsPropertyName: true)]
    public class ClientMsg_BlenderGun : NetMsg
    {
        public SimInput SimInput;

        public ClientMsg_BlenderGun() { OP = 54; }
        public ClientMsg_BlenderGun(SimInput simInput) { OP = 54; SimInput = simInput; }

        public static void SendMessage(Vector2 tilePos, int bulkSize, int serverPlayerId, int tick)
        {
            // Float tile coordinates are truncated toward zero, so 12.9 becomes 12. Bulk size,
            // server player id and tick are copied into the input as given.
            var simInput = new SimInput() { Command = SimCommand.BlenderGun, X = (int)tilePos.X, Y = (int)tilePos.Y, BulkSize = bulkSize, PlayerID = serverPlayerId, Tick = tick };
            var p = new ClientMsg_BlenderGun(simInput);
            Client.SendMessage(p, false);
            // Only in a Client session is the same input also fed to the local simulation straight
            // away, alongside the network send.
            if (Game.Session.SessionType == SessionType.Client)
            {
                Simulation.ReceiveSimInput(simInput);
            }
        }

        public static new void Receive(NetMsg msg, int connectionID)
        {
            var _msg = msg as ClientMsg_BlenderGun;
            if (_msg == null)
            {
                GD.PrintErr("ClientMsg_BlenderGun->Receive: couldn't deserialize!");
                return;
            }

            Simulation.ReceiveSimInput(_msg.SimInput);
        }
    }

}
