using System;
using Godot;
using MessagePack;
using Newtonsoft.Json;

namespace Atomcraft
{
    [MessagePackObject(true)]
    [Serializable]
    public class ClientMsg_Laser : NetMsg
    {
        public SimInput SimInput;

        public ClientMsg_Laser()
        {
            OP = NetOP.CL_Laser;
        }

        public ClientMsg_Laser(SimInput simInput)
        {
            OP = NetOP.CL_Laser;
            SimInput = simInput;
        }

        /// <summary>
        /// Strength rides in BulkSize and width in Rotations. Positions are truncated to int, so
        /// (10.9, -3.5) becomes (10, -3).
        /// </summary>
        public static void SendMessage(int playerID, Vector2 start, Vector2 end, int laser_strength, int laser_width, int tick)
        {
            SimInput simInput = new() { Command = SimCommand.Laser, PlayerID = playerID,
                X = (int)start.X, Y = (int)start.Y, Target_X = (int)end.X, Target_Y = (int)end.Y,
                BulkSize = laser_strength, Rotations = laser_width, Tick = tick };

            Client.SendMessage(new ClientMsg_Laser(simInput));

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
            var thisMsg = (ClientMsg_Laser)msg;
            if (thisMsg == null)
            {
                GD.PrintErr("ClientMsg_Laser->Receive: couldn't deserialize!");
                return;
            }
            // Server and clients alike hand the input, with its tick, to the simulation.
            Simulation.ReceiveSimInput(thisMsg.SimInput);
        }

    }
}
