/*
 * Holds a give request with a material type id, an inventory slot, a server player id and a tick,
 * which SendMessage sends unmodified. Receive only checks that a message arrived and logs when it
 * is null. Otherwise it returns without building a SimInput or changing any state.
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft;

/// <summary>
/// ⚠️ Console command msg: /give <MaterialAlias> (max)
/// </summary>
[Serializable]
[MessagePackObject(true)]
public class ClientMsg_ConsoleCommand_GiveMax : NetMsg
{
    public int ServerPlayerID;
    /// <summary>
    /// Stored as int, unlike the short type ids in the other give message, so no narrowing happens
    /// when it is constructed.
    /// </summary>
    public int MaterialTypeId;
    public int InventorySlotId;
    public int Tick;

    public ClientMsg_ConsoleCommand_GiveMax()
    {
        OP = NetOP.CL_ConsoleCommand_GiveMax;
    }

    public ClientMsg_ConsoleCommand_GiveMax(int materialTypeId, int inventorySlotId, int serverPlayerId, int tick)
    {
        OP = NetOP.CL_ConsoleCommand_GiveMax;
        MaterialTypeId = materialTypeId;
        InventorySlotId = inventorySlotId;
        ServerPlayerID = serverPlayerId;
        Tick = tick;
    }

    public static void SendMessage(int materialTypeId, int inventorySlotId, int serverPlayerId, int tick)
    {
        Client.SendMessage(new ClientMsg_ConsoleCommand_GiveMax(materialTypeId, inventorySlotId, serverPlayerId, tick), false);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        var message = (ClientMsg_ConsoleCommand_GiveMax)msg;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_ConsoleCommand_GiveMax->Receive: couldn't deserialize!");
            return;
        }
    }
}
