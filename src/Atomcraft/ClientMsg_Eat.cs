/*
 * Wraps a SimInput that the caller builds in full and sends it to the server, where Receive passes
 * it unchanged to Simulation.ReceiveSimInput.
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft;

[Serializable]
[MessagePackObject(true)]
public class ClientMsg_Eat : NetMsg
{
    public SimInput SimInput;

    public ClientMsg_Eat()
    {
        OP = NetOP.CL_Eat;
    }

    public ClientMsg_Eat(SimInput simInput)
    {
        OP = NetOP.CL_Eat;
        this.SimInput = simInput;
    }

    /// <summary>
    /// No fields are set or checked here, and no local copy is applied in any session type.
    /// </summary>
    public static void SendMessage(SimInput simInput)
    {
        Client.SendMessage(new ClientMsg_Eat(simInput), false);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        var message = (ClientMsg_Eat)msg;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_Eat->Receive: couldn't deserialize!");
            return;
        }

        Simulation.ReceiveSimInput(message.SimInput);
    }
}
