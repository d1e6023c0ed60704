/*
 * Sends a build action (opcode 36) as one SimInput covering a stroke from a start tile to an end
 * tile. The server's Receive passes that input to the simulation.
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft
{
    [System.Serializable]
    [MessagePackObject(keyAsPropertyName: true)]
    public class ClientMsg_Build : NetMsg
    {
        public SimInput SimInput;

        public ClientMsg_Build() { OP = 36; }
        public ClientMsg_Build(SimInput simInput) { OP = 36; SimInput = simInput; }

        public static void SendMessage(int playerID, Vector2 start, Vector2 end, short materialTypeId, int inventorySlotId, int rotations, 
            bool dotted, bool rectangle, bool filled, int tick, bool isMorphHammer)
        {
            // The four shape options ride in the generic Custom slots: Custom1 is dotted, Custom2
            // rectangle, Custom3 filled and Custom4 morph hammer, and whatever reads the input
            // must use the same mapping. Coordinates are truncated to ints.
            var simInput = new SimInput() { Command = SimCommand.Build, PlayerID = playerID, X = (int)start.X, Y = (int)start.Y, Target_X = (int)end.X, Target_Y = (int)end.Y,
                    MaterialTypeId = materialTypeId, InventorySlotId = inventorySlotId, Rotations = rotations,
                    Custom1 = dotted, Custom2 = rectangle, Custom3 = filled, Custom4 = isMorphHammer,
                    Tick = tick
            };
            var p = new ClientMsg_Build(simInput);
            Client.SendMessage(p, false);
            // As with BlenderGun, a Client session also applies the input locally right after
            // sending it.
            if (Game.Session.SessionType == SessionType.Client)
            {
                Simulation.ReceiveSimInput(simInput);
            }
        }

        public static new void Receive(NetMsg msg, int connectionID)
        {
            var _msg = msg as ClientMsg_Build;
            if (_msg == null)
            {
                GD.PrintErr("ClientMsg_Build->Receive: couldn't deserialize!");
                return;
            }

            Simulation.ReceiveSimInput(_msg.SimInput);
        }
    }

}
