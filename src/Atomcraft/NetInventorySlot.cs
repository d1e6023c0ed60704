/*
 * Network copy of one player inventory slot, holding the material id and amount read from a
 * SimInventorySlot.
 */
using System;
using MessagePack;

namespace Atomcraft;

[Serializable]
[MessagePackObject(keyAsPropertyName: true)]
public class NetInventorySlot
{
    public short MaterialTypeId;
    public int Amount;

    // Constructor for serialization purposes
    public NetInventorySlot() { }

    public NetInventorySlot(SimInventorySlot slot)
    {
        MaterialTypeId = slot.MaterialTypeId;
        Amount = slot.Amount;
    }
}
