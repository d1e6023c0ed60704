/*
 * Result of adding material to an inventory slot: the outcome, the amount actually added, and the
 * slot id.
 */
using System;

public enum InventorySlotAddResultType
{
	Success,
	Failed_InventorySlotFull,
	Failed_InventorySlotContainsDifferentMaterial,
}

public struct InventorySlotAddResult
{
	public InventorySlotAddResultType Type;
	public int AmountAdded;
	public int InventorySlotId;
}
