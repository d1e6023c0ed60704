/*
 * Network copy of one spaceship inventory slot, taking the material id and amount from a
 * SimSpaceshipInventorySlot; the parameterless constructor serves deserialization.
 */
using System;
using MessagePack;

namespace Atomcraft;

[Serializable]
[MessagePackObject(keyAsPropertyName: true)]
public class NetSpaceshipInventorySlot
{
    public short MaterialTypeId;
    public int Amount;

    // Constructor for serialization purposes
    public NetSpaceshipInventorySlot() { }

    public NetSpaceshipInventorySlot(SimSpaceshipInventorySlot slot)
    {
        MaterialTypeId = slot.MaterialTypeId;
        Amount = slot.Amount;
    }
}
