/*
 * Sends a GetMultiple action around one tile as a SimInput, with a bulk size, slot, material type
 * and several flags. A Client session also passes it to the local simulation. Receive forwards the
 * deserialized input to Simulation.ReceiveSimInput.
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft;

[Serializable]
[MessagePackObject(true)]
public class ClientMsg_GetMultiple : NetMsg
{
    public SimInput SimInput;

    public ClientMsg_GetMultiple()
    {
        OP = NetOP.CL_GetMultiple;
    }

    public ClientMsg_GetMultiple(SimInput simInput)
    {
        OP = NetOP.CL_GetMultiple;
        this.SimInput = simInput;
    }

    /// <summary>
    /// Flags map onto generic fields: precision to Precision, specific to Specific,
    /// grabAllConnected to Custom1 and invertSpecificMaterialTypeId to Custom2. A caller who swaps
    /// the two trailing bools silently swaps Custom1 and Custom2.
    /// </summary>
    public static void SendMessage(Vector2 tilePos, bool precision, int bulkSize, int inventorySlotId, bool specific, int serverPlayerId, int tick, short materialTypeId, bool grabAllConnected, bool invertSpecificMaterialTypeId)
    {
        var simInput = new SimInput
        {
            Command = SimCommand.GetMultiple,
            X = (int)tilePos.X,
            Y = (int)tilePos.Y,
            Precision = precision,
            BulkSize = bulkSize,
            InventorySlotId = inventorySlotId,
            MaterialTypeId = materialTypeId,
            Specific = specific,
            PlayerID = serverPlayerId,
            Tick = tick,
            Custom1 = grabAllConnected,
            Custom2 = invertSpecificMaterialTypeId
        };
        Client.SendMessage(new ClientMsg_GetMultiple(simInput), false);
        // If we're playing "singleplayer", we need to execute locally as well
        if (Game.Session.SessionType == SessionType.Client)
            Simulation.ReceiveSimInput(simInput);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        var message = (ClientMsg_GetMultiple)msg;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_GetMultiple->Receive: couldn't deserialize!");
            return;
        }

        Simulation.ReceiveSimInput(
            message.SimInput
        );
    }
}
