/*
 * Handles a client's request to reorder the part of its inventory outside the hotbar. SendMessage
 * builds and sends the request. On the receiving side, Receive finds the player from the
 * connection, fetches that player's snapshot from Simulation.CurrentState and dispatches to one of
 * four rearrangements. Each rearrangement reads the slots from index 9 onward and gathers the
 * filled ones, then rewrites them packed from slot 9 in the chosen order and clears every slot
 * after the packed run. Slots 0 to 8 are never read or written, and the snapshot is changed in
 * place rather than through a sim input.
 */
using System;
using System.Collections.Generic;
using Godot;
using MessagePack;

namespace Atomcraft;

/// <summary>
/// Wire message for an inventory sort request; MessagePack keys its fields by property name.
/// </summary>
[Serializable]
[MessagePackObject(keyAsPropertyName: true)]
public class ClientMsg_SortInventory : NetMsg
{
    /// <summary>
    /// Filled by the sender, but Receive finds the player from the connection and does not read
    /// this field.
    /// </summary>
    public int PlayerID;
    /// <summary>
    /// Carried with the request; Receive does not read it.
    /// </summary>
    public int Tick;
    public InventorySortMethod SortMethod;

    public ClientMsg_SortInventory()
    {
        OP = (byte)NetOP.CL_SortInventory;
    }

    public ClientMsg_SortInventory(int playerId, int tick, InventorySortMethod sortMethod)
    {
        OP = (byte)NetOP.CL_SortInventory;
        PlayerID = playerId;
        Tick = tick;
        SortMethod = sortMethod;
    }

    public static void SendMessage(int playerId, int tick, InventorySortMethod sortMethod)
    {
        var message = new ClientMsg_SortInventory(playerId, tick, sortMethod);
        Client.SendMessage(message, true);
    }

    /// <summary>
    /// Stops with only a log, checked in this order, when the message is not a
    /// ClientMsg_SortInventory, when the connection has no roster player, or when the simulation
    /// has no snapshot for that player. An unrecognised SortMethod value is logged and leaves the
    /// inventory unchanged.
    /// </summary>
    public static void Receive(NetMsg msg, int connectionID)
    {
        var message = msg as ClientMsg_SortInventory;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_SortInventory->Receive: couldn't deserialize!");
            return;
        }

        // The connection, not the message's PlayerID, decides whose inventory is sorted.
        int playerId = Players.GetPlayerIdFromConnectionID(connectionID);
        if (playerId == -1)
        {
            GD.PrintErr($"ClientMsg_SortInventory->Receive: no player for connection {connectionID}");
            return;
        }

        Simulation.CurrentState.GetPlayerSnapshot(playerId, out var playerSnapshot);
        if (playerSnapshot == null)
        {
            GD.PrintErr($"ClientMsg_SortInventory->Receive: couldn't find player snapshot for player {playerId}");
            return;
        }

        switch(message.SortMethod)
        {
            case InventorySortMethod.SizeAscending:
                SortByAscendingSize(playerSnapshot);
                break;
            case InventorySortMethod.SizeDescending:
                SortByDescendingSize(playerSnapshot);
                break;
            case InventorySortMethod.Alphabetical:
                AlphabetizeSlots(playerSnapshot);
                break;
            case InventorySortMethod.CombineStacks:
                CombineStacks(playerSnapshot);
                break;
            default:
                GD.PrintErr("ClientMsg_SortInventory->Receive: unknown sort method " + message.SortMethod.ToString());
                break;
        }
    }

    /// <summary>
    /// Example: slots 9 to 12 holding 5, empty, 2 and 7 give the list [5, 2, 7], which sorts to [2,
    /// 5, 7] and is written to slots 9, 10 and 11; slot 12 and every later slot are then cleared.
    /// </summary>
    private static void SortByAscendingSize(SimPlayerSnapshot playerSnapshot)
    {
        GD.Print("Sorting inventory slots by size ascending...");

        List<InventorySlotContents> slotContentsList = new();
        // Start from 9, because the first 9 slots are reserved for the hotbar
        for (int i = 9; i < playerSnapshot.InventorySlots.Count; i++)
        {
            SimInventorySlot inventorySlot = playerSnapshot.InventorySlots[i];
            // A MaterialTypeId of -1 marks an empty slot; empty slots are dropped here so the
            // rewrite below packs the filled ones together.
            if (inventorySlot.MaterialTypeId != -1)
            {
                slotContentsList.Add(inventorySlot.GetContents());
            }
        }

        // List.Sort is not stable, so stacks with equal amounts come out in no guaranteed relative
        // order.
        slotContentsList.Sort((a, b) => a.Amount.CompareTo(b.Amount));

        for (int i = 0; i < slotContentsList.Count; i++)
        {
            // Writes stay within bounds because the list holds at most Count minus 9 entries, one
            // per slot it was read from.
            playerSnapshot.InventorySlots[9 + i].SetContents(slotContentsList[i]);
        }

        // Blank out all leftover slots
        for (int i = 9 + slotContentsList.Count; i < playerSnapshot.InventorySlots.Count; i++)
        {
            // Slots past the packed run would otherwise keep stale copies of stacks that moved
            // forward.
            playerSnapshot.InventorySlots[i].Clear();
        }
    }

    /// <summary>
    /// Runs the same gather, rewrite and clear passes as SortByAscendingSize, with the comparison
    /// reversed so the largest amount lands in slot 9.
    /// </summary>
    private static void SortByDescendingSize(SimPlayerSnapshot playerSnapshot)
    {
        GD.Print("Sorting inventory slots by size descending...");

        List<InventorySlotContents> slotContentsList = new();
        // Start from 9, because the first 9 slots are reserved for the hotbar
        for (int i = 9; i < playerSnapshot.InventorySlots.Count; i++)
        {
            SimInventorySlot inventorySlot = playerSnapshot.InventorySlots[i];
            if (inventorySlot.MaterialTypeId != -1)
            {
                slotContentsList.Add(inventorySlot.GetContents());
            }
        }

        // Comparing b to a puts larger amounts first; equal amounts keep no guaranteed order.
        slotContentsList.Sort((a, b) => b.Amount.CompareTo(a.Amount));

        for (int i = 0; i < slotContentsList.Count; i++)
        {
            playerSnapshot.InventorySlots[9 + i].SetContents(slotContentsList[i]);
        }

        // Blank out all leftover slots
        for (int i = 9 + slotContentsList.Count; i < playerSnapshot.InventorySlots.Count; i++)
        {
            playerSnapshot.InventorySlots[i].Clear();
        }
    }

    /// <summary>
    /// Orders filled slots by the Name of their base material, pairing each slot's contents with
    /// its name so the sort key travels with the stack.
    /// </summary>
    private static void AlphabetizeSlots(SimPlayerSnapshot playerSnapshot)
    {
        List<(string, InventorySlotContents)> alphabetList = new();
        // Start from 9, because the first 9 slots are reserved for the hotbar
        for (int i = 9; i < playerSnapshot.InventorySlots.Count; i++)
        {
            SimInventorySlot inventorySlot = playerSnapshot.InventorySlots[i];
            if (inventorySlot.MaterialTypeId != -1)
            {
                // A null result from TryGetBaseMaterial, or a null Name, becomes string.Empty, and
                // an empty name sorts before any other.
                var materialName = Materials.TryGetBaseMaterial(inventorySlot.MaterialTypeId)?.Name ?? string.Empty;
                // A slot whose material has no base material is kept and sorted under an empty
                // name.
                if (materialName != null)
                {
                    alphabetList.Add((materialName, inventorySlot.GetContents()));
                }
            }
        }

        // String.CompareTo uses culture-sensitive comparison, so the order follows the current
        // culture's collation rather than raw character codes.
        alphabetList.Sort((a, b) => a.Item1.CompareTo(b.Item1));

        for (int i = 0; i < alphabetList.Count; i++)
        {
            playerSnapshot.InventorySlots[9 + i].SetContents(alphabetList[i].Item2);
        }

        // Blank out all leftover slots
        for (int i = 9 + alphabetList.Count; i < playerSnapshot.InventorySlots.Count; i++)
        {
            playerSnapshot.InventorySlots[i].Clear();
        }
    }

    /// <summary>
    /// Merges every stack into the first slot, from 9 onward, that holds the same material, then
    /// packs the filled slots forward. Example: slot 9 with iron 10, slot 11 empty, slot 12 with
    /// iron 4 and slot 13 with copper 3 become slot 9 with iron 14 and slot 10 with copper 3, and
    /// slot 11 onward is cleared.
    /// </summary>
    private static void CombineStacks(SimPlayerSnapshot playerSnapshot)
    {
        GD.Print("Combining inventory stacks...");

        // Iterate through all slots, skipping the first 9 (hotbar)
        for (int i = 9; i < playerSnapshot.InventorySlots.Count; i++)
        {
            SimInventorySlot currentSlot = playerSnapshot.InventorySlots[i];
            // An empty slot has nothing to gather into, so later stacks are merged only into
            // filled slots.
            if (currentSlot.MaterialTypeId == -1) continue; 

            // Look for other slots with the same material type
            for (int j = i + 1; j < playerSnapshot.InventorySlots.Count; j++)
            {
                SimInventorySlot otherSlot = playerSnapshot.InventorySlots[j];

                // The Amount check skips slots already drained earlier in this pass.
                if (otherSlot.MaterialTypeId == currentSlot.MaterialTypeId && otherSlot.Amount > 0)
                {
                    currentSlot.AddMaterial(currentSlot.MaterialTypeId, otherSlot.Amount);
                    // Removing the same amount that was just added keeps the total unchanged and
                    // leaves the other slot at zero.
                    otherSlot.RemoveMaterial(otherSlot.Amount);
                }
            }
        }

        // Write position for the packing pass; it never passes i, so a move never overwrites a
        // slot that has not been read yet.
        int currentIndex = 9;
        // Re-sort the slots to ensure all non-empty slots are packed together
        for (int i = 9; i < playerSnapshot.InventorySlots.Count; i++)
        {
            SimInventorySlot slot = playerSnapshot.InventorySlots[i];
            // A slot counts as filled only with a material id and a positive amount, so slots
            // drained by the merge are skipped here and cleared afterwards.
            if (slot.MaterialTypeId != -1 && slot.Amount > 0)
            {
                // Move materials to the next available slot if needed
                if (i != currentIndex)
                {
                    playerSnapshot.InventorySlots[currentIndex].SetContents(slot.GetContents());
                    // Clears the source after copying so that the stack exists in only one slot.
                    slot.Clear();
                }
                currentIndex++;
            }
        }

        // Clear any remaining slots
        for (int i = currentIndex; i < playerSnapshot.InventorySlots.Count; i++)
        {
            // Clears everything after the last packed slot, including the drained slots that the
            // loop skipped.
            playerSnapshot.InventorySlots[i].Clear();
        }
    }
}
