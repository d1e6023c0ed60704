/*
 * Identifies a toolbox slot by the pair of its index and slot type, serialized by MessagePack
 * under keys 3 and 4. Equality, both operators and the hash all compare exactly these two fields,
 * so equal values can serve as dictionary or set keys.
 */
using Godot;
using MessagePack;
using System;

/// <summary>
/// Represents a unique identifier for a toolbox slot
/// </summary>

[MessagePackObject]
public struct ToolboxSlotId : IEquatable<ToolboxSlotId>
{
    [Key(3)] public int SlotIndex;
    [Key(4)] public ToolboxSlotType SlotType;

    // Implement proper equality comparison
    public bool Equals(ToolboxSlotId other)
    {
        return SlotIndex == other.SlotIndex && SlotType == other.SlotType;
    }

    /// <summary>
    /// A null argument or a value of any other type yields false.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is ToolboxSlotId other)
        {
            return SlotIndex == other.SlotIndex && SlotType == other.SlotType;
        }
        return false;
    }

    public override string ToString()
    {
        return $"ToolboxSlotId(SlotIndex: {SlotIndex}, SlotType: {SlotType})";

    }

    public static bool operator ==(ToolboxSlotId left, ToolboxSlotId right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(ToolboxSlotId left, ToolboxSlotId right)
    {
        return !left.Equals(right);
    }

    public override int GetHashCode()
    {
        // The hash combines the same two fields that Equals compares, so equal ids always hash
        // alike.
        return HashCode.Combine(SlotIndex, SlotType);
    }
}
