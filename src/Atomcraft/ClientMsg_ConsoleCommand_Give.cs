/*
 * Sends a console give request naming either an equipment type or a material type. The server-side
 * Receive turns it into a SimInput for the simulation and then asks the inventory to show the
 * given type. The constructor writes the type id into only one of two fields, chosen by GiveType.
 * Receive reads it back from that same field before copying it into SimInput.MaterialTypeId.
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft;

/// <summary>
/// ⚠️ Console command msg: /give ...
/// </summary>
[Serializable]
[MessagePackObject(true)]
public class ClientMsg_ConsoleCommand_Give : NetMsg
{
    public int ServerPlayerID;
    public ConsoleCommandGiveType GiveType;
    public short EquipmentTypeId;
    public short MaterialTypeId;
    public int InventorySlotId;
    public int Tick;

    public ClientMsg_ConsoleCommand_Give()
    {
        OP = NetOP.CL_ConsoleCommand_Give;
    }

    /// <summary>
    /// The field that is not chosen keeps its default of 0. For a GiveType that is neither
    /// Equipment nor Material, neither id is set.
    /// </summary>
    public ClientMsg_ConsoleCommand_Give(ConsoleCommandGiveType consoleCommandGiveType, short typeId, int inventorySlotId, int serverPlayerId, int tick)
    {
        OP = NetOP.CL_ConsoleCommand_Give;
        GiveType = consoleCommandGiveType;
        if (consoleCommandGiveType == ConsoleCommandGiveType.Equipment)
            EquipmentTypeId = typeId;

        if (consoleCommandGiveType == ConsoleCommandGiveType.Material)
            MaterialTypeId = typeId;

        InventorySlotId = inventorySlotId;
        ServerPlayerID = serverPlayerId;
        Tick = tick;
    }

    public static void SendMessage(ConsoleCommandGiveType consoleCommandGiveType, short typeId, int inventorySlotId, int serverPlayerId, int tick)
    {
        Client.SendMessage(new ClientMsg_ConsoleCommand_Give(consoleCommandGiveType, typeId, inventorySlotId, serverPlayerId, tick), false);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        var message = (ClientMsg_ConsoleCommand_Give)msg;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_ConsoleCommand_Give->Receive: couldn't deserialize!");
            return;
        }

        // Any GiveType other than Material maps to ConsoleCommand_GiveTool and reads
        // EquipmentTypeId. For example, Equipment with type 7 gives command GiveTool and typeId 7.
        SimCommand simCommand =
            message.GiveType == ConsoleCommandGiveType.Material ?
            SimCommand.ConsoleCommand_GiveMaterial : SimCommand.ConsoleCommand_GiveTool;

        short typeId =
            message.GiveType == ConsoleCommandGiveType.Material ?
            message.MaterialTypeId : message.EquipmentTypeId;

        var simInput = new SimInput
        {
            Command = simCommand,
            MaterialTypeId = typeId,
            InventorySlotId = message.InventorySlotId,
            PlayerID = message.ServerPlayerID,
            Tick = message.Tick
        };
        Simulation.ReceiveSimInput(simInput);

        // Runs right after the input is handed to the simulation, with the same typeId for both
        // kinds of give.
        Game.Inventory.DisplayOnFirstAvailableSlot(typeId);
    }
}
