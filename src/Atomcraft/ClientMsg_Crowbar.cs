/*
 * Sends a crowbar stroke between two tile positions as a SimInput, with the stroke options carried
 * in the generic Custom1 to Custom4 flags. In a Client session the same input also goes straight
 * to the local simulation. Receive forwards the deserialized input to Simulation.ReceiveSimInput.
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft;

[Serializable]
[MessagePackObject(true)]
public class ClientMsg_Crowbar : NetMsg
{
    public SimInput SimInput;

    public ClientMsg_Crowbar()
    {
        OP = NetOP.CL_Crowbar;
    }

    public ClientMsg_Crowbar(SimInput simInput)
    {
        OP = NetOP.CL_Crowbar;
        this.SimInput = simInput;
    }

    /// <summary>
    /// Flag mapping: Custom1 is dotted, Custom2 is rectangle, Custom3 is filled and Custom4 is
    /// isMegaCrowbar, and whoever reads the input must use this order. Start and end are truncated
    /// to ints, so (10.8, 4.2) gives X 10, Y 4.
    /// </summary>
    public static void SendMessage(int playerId, Vector2 start, Vector2 end, bool dotted, bool rectangle, bool filled, int tick, bool isMegaCrowbar)
    {
        var simInput = new SimInput
        {
            Command = SimCommand.Crowbar,
            PlayerID = playerId,
            X = (int)start.X,
            Y = (int)start.Y,
            Target_X = (int)end.X,
            Target_Y = (int)end.Y,
            Custom1 = dotted,
            Custom2 = rectangle,
            Custom3 = filled,
            Custom4 = isMegaCrowbar,
            Tick = tick,
        };
        Client.SendMessage(new ClientMsg_Crowbar(simInput), false);
        // If we're playing "singleplayer", we need to use the crowbar locally as well
        if (Game.Session.SessionType == SessionType.Client)
            Simulation.ReceiveSimInput(simInput);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        var message = (ClientMsg_Crowbar)msg;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_Crowbar->Receive: couldn't deserialize!");
            return;
        }

        Simulation.ReceiveSimInput(message.SimInput);
    }
}
