/*
 * Wraps a caller-built SimInput plus a separate tick and sends it with true as the second
 * Client.SendMessage argument. Receive forwards only the SimInput to Simulation.ReceiveSimInput.
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft;

[Serializable]
[MessagePackObject(true)]
public class ClientMsg_Interact : NetMsg
{
    public SimInput SimInput;
    /// <summary>
    /// Receive never reads this field; it uses only SimInput.
    /// </summary>
    public int Tick;

    public ClientMsg_Interact()
    {
        OP = NetOP.CL_Interact;
    }

    public ClientMsg_Interact(SimInput simInput, int tick)
    {
        OP = NetOP.CL_Interact;
        this.SimInput = simInput;
        Tick = tick;
    }

    public static void SendMessage(SimInput simInput, int tick)
    {
        Client.SendMessage(new ClientMsg_Interact(simInput, tick), true);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        var message = (ClientMsg_Interact)msg;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_Interact->Receive: couldn't deserialize!");
            return;
        }

        Simulation.ReceiveSimInput(message.SimInput);
    }
}
