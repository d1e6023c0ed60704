/*
 * Sends one player's inventory from the server to a single connection and writes it into the
 * receiving client's simulation state. The constructor turns each SimInventorySlot of the snapshot
 * into a NetInventorySlot, keeping the same order. Receive turns them back into SimInventorySlot
 * entries and refreshes the inventory UI.
 */
using Godot;
using MessagePack;

namespace Atomcraft;

[System.Serializable]
[MessagePackObject(true)]
public class ServerMsg_Inventory : NetMsg
{
    // Properties:
    public int PlayerId;
    public NetInventorySlot[] InventorySlots;

    public int Tick;

    public ServerMsg_Inventory()
    {
        OP = (byte)NetOP.SV_Inventory;
    }

    public ServerMsg_Inventory(SimPlayerSnapshot simPlayerSnapshot, int tick)
    {
        OP = (byte)NetOP.SV_Inventory;

        InventorySlots = new NetInventorySlot[simPlayerSnapshot.InventorySlots.Count];

        for (int i = 0; i < simPlayerSnapshot.InventorySlots.Count; i++)
        {
            SimInventorySlot slot = simPlayerSnapshot.InventorySlots[i];

            InventorySlots[i] = new NetInventorySlot(slot);
        }

        Tick = tick;
    }

    public static void SendMessage(SimPlayerSnapshot simPlayerSnapshot, int tick, int connectionId)
    {
        Server.SendMessage(new ServerMsg_Inventory(simPlayerSnapshot, tick), connectionId);
    }

    public static void Receive(NetMsg msg)
    {
        if (msg is not ServerMsg_Inventory message)
        {
            GD.PrintErr("ServerMsg_Inventory->Receive: couldn't deserialize!");
            return;
        }

        // The slots are written to the snapshot of Avatars.LocalPlayerId, the player on the
        // receiving client.
        int id = Avatars.LocalPlayerId;

        if (!Simulation.CurrentState.GetPlayerSnapshot(id, out SimPlayerSnapshot simPlayerSnapshot))
        {
            GD.PrintErr($"ServerMsg_Inventory->Receive: couldn't get player snapshot for {id}!");
            return;
        }

        // Slots are overwritten by index, so the local snapshot must already hold at least as many
        // slots as the message carries. Any extra local slots keep their old contents.
        for (int i = 0; i < message.InventorySlots.Length; i++)
        {
            NetInventorySlot netInventorySlot = message.InventorySlots[i];

            simPlayerSnapshot.InventorySlots[i] = new SimInventorySlot(netInventorySlot);
        }

        // This runs only after every slot is written, so the UI reads the complete new inventory.
        Game.Inventory.Update();
    }
}
