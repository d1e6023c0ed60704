/*
 * Holds one inventory slot: a material type id and an amount, where id -1 means empty. The
 * constructors copy from saved, named, network or other slots. Like SetContents, they reset the id
 * to -1 when the amount is zero. AddMaterial accepts only the same material or an empty slot and
 * caps the total at int.MaxValue. RemoveMaterial subtracts the amount and empties the slot once it
 * reaches zero or below.
 */
using Godot;

namespace Atomcraft;

public class SimInventorySlot
{
    public short MaterialTypeId { get; private set; } = -1;
    public int Amount { get; private set; } = 0;

    public bool IsEmpty()
    {
        // Either condition counts as empty, so a slot with an id but an amount of 0 or less reads
        // as empty.
        return MaterialTypeId == -1 || Amount <= 0;
    }

    public SimInventorySlot()
    {
        MaterialTypeId = -1;
        Amount = 0;
    }

    public SimInventorySlot(short materialTypeId, int amount)
    {
        MaterialTypeId = materialTypeId;
        Amount = amount;

        //Failsafe
        if (Amount == 0)
        {
            MaterialTypeId = -1;
        }
    }

    public SimInventorySlot(SaveData_InventorySlot slot)
    {
        MaterialTypeId = slot.MaterialTypeId;
        Amount = slot.Amount;

        //Failsafe
        if (Amount == 0)
        {
            MaterialTypeId = -1;
        }
    }

    public SimInventorySlot(SaveData_NamedInventorySlot slot)
    {
        // A named slot is resolved by material name. An unknown name gives an empty slot whatever
        // the amount.
        bool success = Materials.TryGetBaseMaterialId(slot.MaterialTypeName, out short materialTypeId);
        if (!success)
        {
            //Failsafe
            MaterialTypeId = -1;
            Amount = 0;
            return;
        }

        MaterialTypeId = materialTypeId;
        Amount = slot.Amount;

        //Failsafe
        if (Amount == 0)
        {
            MaterialTypeId = -1;
        }
    }

    public SimInventorySlot(NetInventorySlot slot)
    {
        MaterialTypeId = slot.MaterialTypeId;
        Amount = slot.Amount;

        //Failsafe
        if (Amount == 0)
        {
            MaterialTypeId = -1;
        }
    }

    public SimInventorySlot(SimInventorySlot slot)
    {
        MaterialTypeId = slot.MaterialTypeId;
        Amount = slot.Amount;

        //Failsafe
        if (Amount == 0)
        {
            MaterialTypeId = -1;
        }
    }

    public InventorySlotContents GetContents()
    {
        var contents = new InventorySlotContents();
        contents.MaterialTypeId = MaterialTypeId;
        contents.Amount = Amount;
        return contents;
    }

    public void SetContents(InventorySlotContents contents)
    {
        MaterialTypeId = contents.MaterialTypeId;
        Amount = contents.Amount;

        //Failsafe
        if (Amount == 0)
        {
            MaterialTypeId = -1;
        }
    }

    public void Clear()
    {
        MaterialTypeId = -1;
        Amount = 0;
    }

    public InventorySlotAddResult AddMaterial(short materialTypeId, int amount)
    {
        // An empty slot (id -1) takes any material.
        if (MaterialTypeId != -1 && MaterialTypeId != materialTypeId)
        {
            if (Game.VERBOSE)
            {
                GD.Print("Failed to add material: different material in slot");
            }
            return new InventorySlotAddResult { Type = InventorySlotAddResultType.Failed_InventorySlotContainsDifferentMaterial, AmountAdded = 0 };
        }
        // The id is set before the amount is checked, so an empty slot adopts the id even when the
        // amount is 0 or negative.
        MaterialTypeId = materialTypeId;

        int previousAmount = Amount;
        // The sum is computed in long to catch overflow. For example, Amount int.MaxValue-5 plus
        // 10 exceeds the maximum, so Amount becomes int.MaxValue and AmountAdded is 5.
        long newAmount = (long)Amount + amount;
        if (newAmount > int.MaxValue)
        {
            Amount = int.MaxValue;
            return new InventorySlotAddResult { Type = InventorySlotAddResultType.Failed_InventorySlotFull, AmountAdded = int.MaxValue - previousAmount };
        }
        Amount = (int)newAmount;

        // AmountAdded reports the requested amount. A negative amount is not checked and lowers
        // the total.
        return new InventorySlotAddResult { Type = InventorySlotAddResultType.Success, AmountAdded = amount };
    }

    public bool RemoveMaterial(int amount)
    {
        // An empty slot can't give anything up, so the method returns false and leaves the slot as
        // it is.
        if (MaterialTypeId == -1 || Amount <= 0)
        {
            if (Game.VERBOSE)
            {
                GD.Print("Failed to remove material: slot is empty");
            }
            return false;
        }

        // There is no check that enough is available. Removing 10 from 3 gives -7, which is then
        // reset to an empty slot, and the method still returns true.
        Amount -= amount;
        if (Amount <= 0)
        {
            MaterialTypeId = -1;
            Amount = 0;
        }
        return true;
    }
}
