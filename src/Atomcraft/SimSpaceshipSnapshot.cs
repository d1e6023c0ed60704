/*
 * Keeps a simulation-side copy of a spaceship's inventory, systems state and position, plus a
 * single tool slot value. Slots can be built from save data, network state or another slot, and
 * those constructors turn any slot whose amount is 0 into the empty marker id -1. Snapshot methods
 * work by material id across the whole slot list. AddMaterial tops up the first matching slot or
 * appends a new one, and Remove drains matching slots in list order. SimToolSlot stores one tool
 * type id and uses -1 for empty.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft;

/// <summary>
/// MaterialTypeId -1 marks an empty slot. Most paths reset the id to -1 whenever Amount drops to 0,
/// so empty slots never match a real material id.
/// </summary>
public class SimSpaceshipInventorySlot
{
    public short MaterialTypeId { get; private set; }
    public int Amount { get; private set; }

    public SimSpaceshipInventorySlot()
    {
        MaterialTypeId = -1;
        Amount = 0;
    }

    /// <summary>
    /// Unlike the other constructors, this one keeps materialTypeId even when amount is 0 and only
    /// logs an error.
    /// </summary>
    public SimSpaceshipInventorySlot(short materialTypeId, int amount)
    {
        MaterialTypeId = materialTypeId;
        Amount = amount;

        if (Amount == 0)
            GD.PrintErr("SimSpaceshipInventorySlot: initialized with 0 amount");
    }

    public SimSpaceshipInventorySlot(SimSpaceshipInventorySlot slot)
    {
        MaterialTypeId = slot.MaterialTypeId;
        Amount = slot.Amount;

        if (Amount == 0)
            MaterialTypeId = -1;
    }

    /// <summary>
    /// If the saved material name doesn't resolve to a base material id, the slot becomes empty and
    /// the saved amount is dropped.
    /// </summary>
    public SimSpaceshipInventorySlot(SaveData_NamedInventorySlot slot)
    {
        if (!Materials.TryGetBaseMaterialId(slot.MaterialTypeName, out short materialTypeId))
        {
            MaterialTypeId = -1;
            Amount = 0;
            return;
        }
        MaterialTypeId = materialTypeId;
        Amount = slot.Amount;

        if (Amount == 0)
            MaterialTypeId = -1;
    }

    public SimSpaceshipInventorySlot(NetSpaceshipInventorySlot slot)
    {
        MaterialTypeId = slot.MaterialTypeId;
        Amount = slot.Amount;

        if (Amount == 0)
            MaterialTypeId = -1;
    }

    public InventorySlotContents GetContents()
    {
        return new InventorySlotContents
        {
            MaterialTypeId = MaterialTypeId,
            Amount = Amount
        };
    }

    public void SetContents(InventorySlotContents contents)
    {
        MaterialTypeId = contents.MaterialTypeId;
        Amount = contents.Amount;
        if (Amount == 0)
            MaterialTypeId = -1;
    }

    public void Clear()
    {
        MaterialTypeId = -1;
        Amount = 0;
    }

    /// <summary>
    /// Accepts the material only when the slot is empty (-1) or already holds the same id. No
    /// capacity is checked, so AmountAdded always equals the requested amount. Example: a slot
    /// holding id 3 × 5 given (3, 4) ends at 9; given (7, 4) it fails with 0 added.
    /// </summary>
    public InventorySlotAddResult AddMaterial(short materialTypeId, int amount)
    {
        if (MaterialTypeId != -1 && MaterialTypeId != materialTypeId)
        {
            if (Game.VERBOSE)
                GD.Print("Failed to add material: different material in slot");
            return new InventorySlotAddResult
            {
                Type = InventorySlotAddResultType.Failed_InventorySlotContainsDifferentMaterial,
                AmountAdded = 0
            };
        }

        MaterialTypeId = materialTypeId;
        Amount += amount;

        return new InventorySlotAddResult
        {
            Type = InventorySlotAddResultType.Success,
            AmountAdded = amount
        };
    }

    /// <summary>
    /// The amount is not checked against Amount, so overdrawing still returns true and empties the
    /// slot. Example: a slot holding 5 asked to remove 8 ends as -1 / 0.
    /// </summary>
    public bool RemoveMaterial(int amount)
    {
        if (MaterialTypeId == -1 || Amount <= 0)
        {
            if (Game.VERBOSE)
                GD.Print("Failed to remove material: slot is empty");
            return false;
        }

        Amount -= amount;

        if (Amount <= 0)
        {
            MaterialTypeId = -1;
            Amount = 0;
        }
        return true;
    }
}

/// <summary>
/// Position is only filled from network state or a copy, never from save data.
/// </summary>
public class SimSpaceshipSnapshot
{
    public List<SimSpaceshipInventorySlot> InventorySlots;
    public SpaceshipSystemsState SystemsState;
    public Vector2 Position;

    public SimSpaceshipSnapshot()
    {
        InventorySlots = new List<SimSpaceshipInventorySlot>();
        SystemsState = new SpaceshipSystemsState();
    }

    /// <summary>
    /// Position is not read from save data and keeps the default zero vector.
    /// </summary>
    public SimSpaceshipSnapshot(SaveData_Spaceship saveData)
    {
        InventorySlots = new List<SimSpaceshipInventorySlot>();
        for (int i = 0; i < saveData.InventorySlots.Count; i++)
            InventorySlots.Add(new SimSpaceshipInventorySlot(saveData.InventorySlots[i]));

        SystemsState = new SpaceshipSystemsState(saveData.SystemsState);
    }

    public SimSpaceshipSnapshot(NetSpaceshipFullState netSpaceshipFullState)
    {
        Position = netSpaceshipFullState.Position;

        InventorySlots = new List<SimSpaceshipInventorySlot>();
        for (int i = 0; i < netSpaceshipFullState.InventorySlots.Length; i++)
            InventorySlots.Add(new SimSpaceshipInventorySlot(netSpaceshipFullState.InventorySlots[i]));

        SystemsState = new SpaceshipSystemsState(netSpaceshipFullState.SystemsState);
    }

    /// <summary>
    /// Each slot is rebuilt through the slot copy constructor, so editing this snapshot's slots
    /// leaves the source's slot objects untouched.
    /// </summary>
    public SimSpaceshipSnapshot(SimSpaceshipSnapshot snapshot)
    {
        Position = snapshot.Position;

        InventorySlots = new List<SimSpaceshipInventorySlot>();
        for (int i = 0; i < snapshot.InventorySlots.Count; i++)
            InventorySlots.Add(new SimSpaceshipInventorySlot(snapshot.InventorySlots[i]));

        SystemsState = new SpaceshipSystemsState(snapshot.SystemsState);
    }

    /// <summary>
    /// Only the first slot with this id receives the material. A new slot is appended even if an
    /// emptied (-1) slot is already in the list.
    /// </summary>
    public void AddMaterial(short materialTypeId, int amount)
    {
        // find existing slot of same material
        for (int j = 0; j < InventorySlots.Count; j++)
        {
            if (InventorySlots[j].MaterialTypeId == materialTypeId)
            {
                InventorySlots[j].AddMaterial(materialTypeId, amount);
                return;
            }
        }

        // no slot of same material, add a new one
        InventorySlots.Add(new SimSpaceshipInventorySlot(materialTypeId, amount));
    }


    public bool Contains(short materialTypeId)
    {
        return GetAmountOfMaterial(materialTypeId) > 0;
    }

    /// <summary>
    /// Sums every slot with this id, because loaded or received slot lists may hold the same
    /// material in several slots.
    /// </summary>
    public int GetAmountOfMaterial(short materialTypeId)
    {
        int count = 0;

        for (int j = 0; j < InventorySlots.Count; j++)
            if (InventorySlots[j].MaterialTypeId == materialTypeId)
                count += InventorySlots[j].Amount;


        return count;
    }

    /// <summary>
    /// Empty slots add -1 to the result when present.
    /// </summary>
    public List<short> GetAllMaterialTypeIdsInInventory()
    {
        List<short> materialTypeIds = new List<short>();

        for (int j = 0; j < InventorySlots.Count; j++)
        {
            if (!materialTypeIds.Contains(InventorySlots[j].MaterialTypeId))
                materialTypeIds.Add(InventorySlots[j].MaterialTypeId);
        }

        return materialTypeIds;
    }

    /// <summary>
    /// Walk example: matching slots hold 3 and 5 and 6 are removed. The first slot gives up all 3,
    /// leaving 3 to remove; the second drops to 2 and the loop stops. If the total held is below
    /// the request, every matching slot is emptied and the shortfall is not reported.
    /// </summary>
    public void Remove(short materialTypeId, int amountToRemove)
    {
        for (int j = 0; j < InventorySlots.Count; j++)
        {
            if (InventorySlots[j].MaterialTypeId == materialTypeId)
            {
                if (InventorySlots[j].Amount >= amountToRemove)
                {
                    InventorySlots[j].RemoveMaterial(amountToRemove);
                    amountToRemove = 0;
                }
                else
                {
                    int slotAmount = InventorySlots[j].Amount;
                    InventorySlots[j].RemoveMaterial(slotAmount);
                    amountToRemove -= slotAmount;
                }

                if (amountToRemove <= 0)
                    break;
            }
        }
    }

    /// <summary>
    /// Emptied slots stay in the list as -1 entries. The return value is the sum of their former
    /// amounts.
    /// </summary>
    public int RemoveAllOfMaterial(short materialTypeId)
    {
        int amountRemoved = 0;

        for (int j = 0; j < InventorySlots.Count; j++)
        {
            if (InventorySlots[j].MaterialTypeId == materialTypeId)
            {
                amountRemoved += InventorySlots[j].Amount;
                InventorySlots[j].RemoveMaterial(InventorySlots[j].Amount);
            }
        }

        return amountRemoved;
    }
}

/// <summary>
/// A ToolTypeId of -1 means no tool is present, as tested by IsEmpty.
/// </summary>
public class SimToolSlot
{
    public int ToolTypeId { get; private set; }

    public bool IsEmpty()
    {
        return ToolTypeId == -1;
    }

    public SimToolSlot()
    {
        ToolTypeId = -1;
    }

    /// <summary>
    /// The equipmentTypeId argument is stored directly as the tool type id.
    /// </summary>
    public SimToolSlot(int equipmentTypeId)
    {
        ToolTypeId = equipmentTypeId;
    }

    /// <summary>
    /// A null save entry yields an empty slot instead of throwing.
    /// </summary>
    public SimToolSlot(SaveData_ToolSlot slot)
    {
        if (slot == null)
        {
            ToolTypeId = -1;
            return;
        }
        ToolTypeId = slot.ToolTypeId;
    }

    public SimToolSlot(NetToolSlot slot)
    {
        if (slot == null)
        {
            ToolTypeId = -1;
            return;
        }
        ToolTypeId = slot.ToolTypeId;
    }

    public SimToolSlot(SimToolSlot slot)
    {
        if (slot == null)
        {
            ToolTypeId = -1;
            return;
        }
        ToolTypeId = slot.ToolTypeId;
    }

    public int GetContents()
    {
        return ToolTypeId;
    }

    public void SetContents(int equipmentTypeId)
    {
        ToolTypeId = equipmentTypeId;
    }
}
