/*
 * Saved spaceship state: a systems state plus a list of named inventory slots, built either empty
 * or from a simulation snapshot by making a new object for each slot and for the systems state.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft;

[System.Serializable]
public class SaveData_Spaceship
{
	public SpaceshipSystemsState SystemsState;
	public List<SaveData_NamedInventorySlot> InventorySlots;

	public SaveData_Spaceship()
	{
		InventorySlots = new List<SaveData_NamedInventorySlot>();
		SystemsState = new SpaceshipSystemsState();
	}

	public SaveData_Spaceship(SimSpaceshipSnapshot spaceshipSnapshot)
	{
		InventorySlots = new List<SaveData_NamedInventorySlot>();
		foreach (var slot in spaceshipSnapshot.InventorySlots)
		{
			// let's make a copy just to be sure
			InventorySlots.Add(new SaveData_NamedInventorySlot(slot));
		}

		// A null systems state in the snapshot falls back to a default one, so neither constructor
		// leaves SystemsState null.
		if (spaceshipSnapshot.SystemsState != null)
		{
			// let's make a copy just to be sure
			SystemsState = new SpaceshipSystemsState(spaceshipSnapshot.SystemsState);
		}
		else
			SystemsState = new SpaceshipSystemsState();
	}
}
