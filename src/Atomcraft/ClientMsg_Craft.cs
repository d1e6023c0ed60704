/*
 * Sends a crafting request as a SimInput holding the material type, amount, slot, player and tick.
 * Receive forwards the SimInput to Simulation.ReceiveSimInput.
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft;

[Serializable]
[MessagePackObject(true)]
public class ClientMsg_Craft : NetMsg
{
    public SimInput SimInput;

    public ClientMsg_Craft()
    {
        OP = NetOP.CL_Craft;
    }

    public ClientMsg_Craft(SimInput simInput)
    {
        OP = NetOP.CL_Craft;
        this.SimInput = simInput;
    }

    /// <summary>
    /// The amount travels in BulkSize. Unlike the chisel and drawing senders, this one applies
    /// nothing to the local simulation, whatever the session type.
    /// </summary>
    public static void SendMessage(short materialTypeId, int amount, int inventorySlotId, int serverPlayerId, int tick)
    {
        var simInput = new SimInput
        {
            Command = SimCommand.Craft,
            MaterialTypeId = materialTypeId,
            BulkSize = amount,
            InventorySlotId = inventorySlotId,
            PlayerID = serverPlayerId,
            Tick = tick,
        };
        Client.SendMessage(new ClientMsg_Craft(simInput), false);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        // A direct cast gives null only when msg itself is null, and the check below logs that
        // case and stops.
        var message = (ClientMsg_Craft)msg;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_Craft->Receive: couldn't deserialize!");
            return;
        }

        Simulation.ReceiveSimInput(message.SimInput);
    }
}
