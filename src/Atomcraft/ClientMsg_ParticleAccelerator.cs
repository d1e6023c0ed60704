using System;
using Godot;
using MessagePack;
using Newtonsoft.Json;

namespace Atomcraft
{
    [MessagePackObject(true)]
    [Serializable]
    public class ClientMsg_ParticleAccelerator : NetMsg
    {
        public SimInput SimInput;

        public ClientMsg_ParticleAccelerator()
        {
            OP = NetOP.CL_ParticleAccelerator;
        }

        public ClientMsg_ParticleAccelerator(SimInput simInput)
        {
            OP = NetOP.CL_ParticleAccelerator;
            SimInput = simInput;
        }

        /// <summary>
        /// The beam type is stored as its integer value in Rotations, so reordering that enum
        /// changes what peers read. Positions are truncated to int.
        /// </summary>
        public static void SendMessage(int playerID, Vector2 start, Vector2 end, ParticleAcceleratorBeamType beamType, int tick)
        {
            SimInput simInput = new() { Command = SimCommand.ParticleAccelerator, PlayerID = playerID,
                X = (int)start.X, Y = (int)start.Y, Target_X = (int)end.X, Target_Y = (int)end.Y,
                Rotations = (int)beamType, Tick = tick };

            Client.SendMessage(new ClientMsg_ParticleAccelerator(simInput));

            //since clients are the ones who process the simulation for their own actions,
            //clients who are currently the clienthost must also receive the sim input and be the one to execute it.
            //this is because the clienthost will sync the server state from their own and be the source of truth for the game
            if (Game.Session.SessionType == SessionType.Client)
            {
                // A client also runs its own input locally, like the other sim messages here.
                Simulation.ReceiveSimInput(simInput);
            }
        }

        //Can be received by server and clients
        public static void Receive(NetMsg msg, int connectionID)
        {
            var thisMsg = (ClientMsg_ParticleAccelerator)msg;
            if (thisMsg == null)
            {
                GD.PrintErr("ClientMsg_ParticleAccelerator->Receive: couldn't deserialize!");
                return;
            }
            Simulation.ReceiveSimInput(thisMsg.SimInput);
        }

    }
}
