/*
 * Carries a chisel action from client to server as a SimInput. SendMessage packs the player,
 * target tile and tick, then sends it. In a Client session it also feeds the same input to the
 * local simulation. Receive casts the incoming message and passes its SimInput to
 * Simulation.ReceiveSimInput.
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft;

[Serializable]
[MessagePackObject(true)]
public class ClientMsg_Chisel : NetMsg
{
    public SimInput SimInput;

    public ClientMsg_Chisel()
    {
        OP = NetOP.CL_Chisel;
    }

    public ClientMsg_Chisel(SimInput simInput)
    {
        OP = NetOP.CL_Chisel;
        SimInput = simInput;
    }

    /// <summary>
    /// The int casts truncate the float target toward zero, so a target of (3.9, -0.5) becomes X 3,
    /// Y 0.
    /// </summary>
    public static void SendMessage(int playerId, Vector2 target, int tick)
    {
        var simInput = new SimInput
        {
            Command = SimCommand.Chisel,
            PlayerID = playerId,
            X = (int)target.X,
            Y = (int)target.Y,
            Tick = tick
        };
        Client.SendMessage(new ClientMsg_Chisel(simInput), false);
        // If we're playing "singleplayer", we need to chisel locally as well
        if (Game.Session.SessionType == SessionType.Client)
            Simulation.ReceiveSimInput(simInput);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        var message = (ClientMsg_Chisel)msg;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_Chisel->Receive: couldn't deserialize!");
            return;
        }

        Simulation.ReceiveSimInput(message.SimInput);
    }
}
