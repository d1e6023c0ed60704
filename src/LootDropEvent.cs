/*
 * Loot to drop: material id, count, and the maximum spiral size.
 */
using Godot;

public struct LootDropEvent
{
	public short MaterialTypeId;
	public int Count;
	public int MaxSpiralSize;
}
