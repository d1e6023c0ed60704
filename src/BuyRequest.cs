/*
 * Client request to buy a material into one inventory slot at a given tick.
 */
using System;
using MessagePack;

/// <summary>
/// Keys are the member names, so renaming a field changes its serialized key.
/// </summary>
[Serializable]
[MessagePackObject(keyAsPropertyName: true)]
public struct BuyRequest
{
	public int PlayerID;
	public int InventorySlotId;
	public short MaterialTypeIdToBuy;
	public int CountToBuy;
	public int Tick;
}
