/*
 * Keeps every known blueprint in one dictionary keyed by id, plus a separate set of ids that have
 * a file on disk. Init creates both collections if they are missing, then loads built-in
 * blueprints before the user directory. Save, remove and update look the id up in the dictionary,
 * and when it is absent they print an error and return. Save and remove also refuse built-in
 * entries.
 */
using Godot;
using Newtonsoft.Json;
using Steamworks;
using Steamworks.Data;
using System;
using System.Collections.Generic;

namespace Atomcraft;
public static class Blueprints
{
	public static Dictionary<Guid, Blueprint> Dict;
	static HashSet<Guid> BlueprintsOnDisk;
	public static bool IsOnDisk(Guid id) => BlueprintsOnDisk.Contains(id);
	public static void Init()
	{
		if (Dict == null)
			Dict = [];
		if (BlueprintsOnDisk == null)
			BlueprintsOnDisk = [];

		// Load from built-in blueprints
		FileManager.LoadBlueprintsFromResources();

		// Load from disk
		FileManager.LoadBlueprintsFromUserDirectory(true);
	}

	/// <summary>
	/// Any id the blueprint already had is replaced by a fresh one. The entry is not marked as on
	/// disk until it is saved.
	/// </summary>
	public static void AddNewLocalBlueprint(Blueprint blueprint)
	{
		// Set the new blueprint ID
		blueprint.Id = Guid.NewGuid();

		// Add it to the dictionary
		Dict.Add(blueprint.Id, blueprint);
	}

	public static void AddBuiltInBlueprint(Blueprint blueprint)
	{
		blueprint.IsBuiltIn = true;
		Dict.Add(blueprint.Id, blueprint);
	}

	/// <summary>
	/// The id is marked as on disk before the dictionary changes. With overwrite, an existing entry
	/// is replaced; otherwise Dict.Add throws on a duplicate id.
	/// </summary>
	public static void AddOnDiskBlueprint(Blueprint blueprint, bool overwrite = false)
	{
		BlueprintsOnDisk.Add(blueprint.Id);

		if (overwrite && Dict.ContainsKey(blueprint.Id))
		{
			Dict[blueprint.Id] = blueprint;
			return;
		}

		Dict.Add(blueprint.Id, blueprint);
	}

	public static void UpdateBlueprint(Blueprint blueprint)
	{
		if (!Dict.ContainsKey(blueprint.Id))
		{
			GD.PrintErr($"Cannot update blueprint. No blueprint with id {blueprint.Id} found in dictionary.");
			return;
		}

		Dict[blueprint.Id] = blueprint;
	}
	
	public static void SaveBlueprintToDisk(Guid id)
	{
		if (!Dict.ContainsKey(id))
		{
			GD.PrintErr($"Cannot save blueprint to disk. No blueprint with id {id} found in dictionary.");
			return;
		}
		Blueprint blueprint = Dict[id];
		// IsUpdated is cleared before the built-in check, so a built-in blueprint's flag is reset
		// even though nothing is written.
		blueprint.IsUpdated = false;
		if (blueprint.IsBuiltIn)
		{
			GD.PrintErr("Cannot save built-in blueprint to disk.");
			return;
		}

		FileManager.SaveBlueprintToDisk(blueprint);
		BlueprintsOnDisk.Add(id);
	}
	
	public static void RemoveLocallyAndOnDisk(Guid id)
	{
		if (!Dict.ContainsKey(id))
		{
			GD.PrintErr($"Cannot remove blueprint. No blueprint with id {id} found in dictionary.");
			return;
		}
		Blueprint blueprint = Dict[id];
		if (blueprint.IsBuiltIn)
		{
			GD.PrintErr("Cannot remove built-in blueprint from dictionary.");
			return;
		}

		Dict.Remove(id);
		BlueprintsOnDisk.Remove(id);

		// The file is deleted only after the id has left both collections.
		FileManager.DeleteBlueprintFromDisk(blueprint);
	}
	
	/// <summary>
	/// Searches linearly and returns the first match in dictionary order when names repeat, or null
	/// when none match.
	/// </summary>
	public static Blueprint GetBlueprintByName(string name)
	{
		foreach (Blueprint value in Dict.Values)
		{
			if (value.Name == name)
				return value;
		}
		return null;
	}
}
