/*
 * Holds one world's saved progress and is where game code queries and updates it: element repair
 * progress, unlocked craftables, discovered materials and rooms, players, and per-NPC friendship
 * and deal state. Every file path for the world header, planet maps and segments is built from
 * Name, so Name must be set before any path is requested. Restoration progress feeds both the
 * research point count and the ending check, and both rescan atomic numbers 1 to 118. Some lookups
 * create missing lists on demand, while the trade handlers return early when NPCStates is null, so
 * the order of calls decides whether that list exists.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Atomcraft;

[Serializable]
public class SaveData_World
{
	public string Name;
	public WorldEnemySetting EnemySetting;
	public WorldMode Mode;
	public DateTime LastPlayedTime;
	public SaveData_Spaceship Spaceship;
	public Dictionary<int, int> GatheredElements;

	/// <summary>
	/// Keys are atomic numbers and values are restored amounts. AddRestoredElement clamps each
	/// value to that element's repair requirement. The field stays null until the first addition.
	/// </summary>
	public Dictionary<int, int> RestoredElements;

	// newer strategy now, to have just a shifting fixed number of known craftables
	// so instead of thinking of unlocking more things as you progress, you're just choosing what to research
	// at any given time (might be swapping out if you make a new discovery)
	public HashSet<string> CraftablesUnlocked = [];

	public List<string> DiscoveredMaterials = [];

	public List<SaveData_Player> Players;

	public Dictionary<string, Vector2I?> ArtifactLocations = []; // don't stack the same kind on each other
	public Dictionary<string, Vector2I?> ActorLocations = [];
	public List<ActorSpawnSaveData> ActorSpawns = [];

	public HashSet<Vector2I> DiscoveredRooms = [];

	public List<SaveData_NPCState> NPCStates;

	/// <summary>
	/// The star rating an NPC needs before AllDemoNpcsMaxedFriendship counts it as maxed.
	/// </summary>
	const int MAX_FRIENDSHIP = 5;

	public List<string> PlanetsDiscovered;

	public QuestStep CurrentQuestStep;
	public bool Milestone1Completed;
	public bool Milestone2Completed;
	public bool Milestone3Completed;
	public string PlanetTypeBaseName;

	public bool CheatsUsed;
	public int SessionTime;
	public string Version;
	public int ElectricalEnergyOnGrid;

	public string GetWorldDirPath() => "user://Worlds/" + Name + "/";
	public string GetWorldHeaderFilePath() => GetWorldDirPath() + Name + ".world";
	public string GetLookupTableFilePath(string planetBasename) => GetPlanetDirPath(planetBasename) + "lookup.json";
	public string GetPlanetDirPath(string planetBasename) => GetWorldDirPath() + planetBasename + "/";
	public string GetPlanetMapPath(string planetBasename) => GetPlanetDirPath(planetBasename) + "Map.json";
	public string GetPlanetSegmentFilePath(string planetBasename, int x_origin, int y_origin) => $"{GetPlanetDirPath(planetBasename)}{x_origin}_{y_origin}.segment";

	public void UpdateSpaceship(SimSpaceshipSnapshot spaceshipSnapshot)
	{
		Spaceship = new(spaceshipSnapshot);
	}

	public void UnlockCraftable(string craftableId)
	{
		CraftablesUnlocked.Add(craftableId);
	}

	public bool IsCraftableUnlocked(string craftableId)
	{
		return CraftablesUnlocked.Contains(craftableId);
	}

	public void AddRestoredElement(AtomicNumber atomicNumber, int amount)
	{
		if (RestoredElements == null)
		{
			RestoredElements = new Dictionary<int, int>();
		}
		if (RestoredElements.ContainsKey(atomicNumber.Value))
		{
			RestoredElements[atomicNumber.Value] += amount;
		}
		else
		{
			RestoredElements[atomicNumber.Value] = amount;
		}
		// The stored amount is clamped to the repair requirement. For example, with a cap of 50, a
		// stored 40 plus 20 gives 60, which is cut back to 50.
		int cap = Tunables.RepairRequirements[atomicNumber.Value];
		if (RestoredElements[atomicNumber.Value] > cap)
		{
			RestoredElements[atomicNumber.Value] = cap;
		}
	}

	public int GetRestoredElementAmount(AtomicNumber atomicNumber)
	{
		if (RestoredElements == null)
		{
			return 0;
		}
		if (RestoredElements.ContainsKey(atomicNumber.Value))
		{
			return RestoredElements[atomicNumber.Value];
		}
		else
		{
			return 0;
		}
	}

	public bool IsElementRestored(AtomicNumber atomicNumber)
	{
		if (RestoredElements == null)
		{
			return false;
		}
		if (RestoredElements.ContainsKey(atomicNumber.Value))
		{
			int amount = RestoredElements[atomicNumber.Value];
			int cap = Tunables.RepairRequirements[atomicNumber.Value];
			return amount >= cap;
		}
		else
		{
			return false;
		}
	}

	public int GetRestoredElementCount()
	{
		int count = 0;
		// Checks every atomic number from 1 to 118 against its requirement, so each call does 118
		// lookups.
		for (int i = 1; i <= 118; i++)
		{
			if (IsElementRestored(new AtomicNumber(i)))
			{
				count++;
			}
		}
		return count;
	}

	public int GetResearchPointCount()
	{
		int found = GetRestoredElementCount();
		// One point per restored element, minus one per unlocked craftable. For example, 12
		// restored and 9 unlocked leaves 3. The result is negative if unlocks outnumber restored
		// elements.
		return found - CraftablesUnlocked.Count;
	}

	public bool GetPlayer(string playerName, out SaveData_Player result)
	{
		if(Players == null)
		{
			Players = new List<SaveData_Player>();
		}
		foreach(var player in Players)
		{
			if(player.PlayerName == playerName)
			{
				result = player;
				return true;
			}
		}
		result = null;
		return false;
	}

	public SaveData_NPCState GetNPCState(string npcTypeName)
	{
		// This also sets NPCStates to an empty list if it was null. After that, the null checks in
		// OnBoughtItem, OnSoldItem and Process no longer return early.
		if(NPCStates == null)
		{
			NPCStates = new List<SaveData_NPCState>();
		}
		foreach(var npcState in NPCStates)
		{
			if(npcState.NPCTypeName == npcTypeName)
			{
				return npcState;
			}
		}
		return null;
	}

	public void RepairSpaceshipForNPC(string npcTypeName)
	{
		if(NPCStates == null)
		{
			return;
		}
		foreach(var npcState in NPCStates)
		{
			if(npcState.NPCTypeName == npcTypeName)
			{
				// Only the first NPC with this type name is updated, and it gains three stars. An
				// unknown name changes nothing.
				npcState.IsShipRepaired = true;
				npcState.IncreaseStarRating(3);
				break;
			}
		}
	}

	public bool AllDemoNpcsMaxedFriendship()
	{
		// A missing NPC state makes the lifted comparison null, which is not less than the
		// maximum, so absent NPCs do not block a true result. The Mushroom and Reaper NPCs are not
		// checked here.
		if(GetNPCState("Slug NPC")?.StarRating < MAX_FRIENDSHIP)
			return false;
		if(GetNPCState("Robot NPC")?.StarRating < MAX_FRIENDSHIP)
			return false;
		if(GetNPCState("Fire NPC")?.StarRating < MAX_FRIENDSHIP)
			return false;
		if(GetNPCState("Snowman NPC")?.StarRating < MAX_FRIENDSHIP)
			return false;
		if(GetNPCState("Dog NPC")?.StarRating < MAX_FRIENDSHIP)
			return false;
		if(GetNPCState("Bee NPC")?.StarRating < MAX_FRIENDSHIP)
			return false;
		return true;
	}

	public int[] GetIndicesOfFriendlyShips()
	{
		List<int> idxs = new List<int>();
		// Each NPC has a fixed index that matches a case in GetShipLaserColor. The array lists
		// only repaired ships, in ascending index order.
		if(GetNPCState("Slug NPC")?.IsShipRepaired == true)
			idxs.Add(0);
		if(GetNPCState("Robot NPC")?.IsShipRepaired == true)
			idxs.Add(1);
		if(GetNPCState("Fire NPC")?.IsShipRepaired == true)
			idxs.Add(2);
		if(GetNPCState("Mushroom NPC")?.IsShipRepaired == true)
			idxs.Add(3);
		if(GetNPCState("Snowman NPC")?.IsShipRepaired == true)
			idxs.Add(4);
		if(GetNPCState("Dog NPC")?.IsShipRepaired == true)
			idxs.Add(5);
		if(GetNPCState("Bee NPC")?.IsShipRepaired == true)
			idxs.Add(6);
		if(GetNPCState("Reaper NPC")?.IsShipRepaired == true)
			idxs.Add(7);

		return idxs.ToArray();
	}

	public Color GetShipLaserColor(int shipIndex)
	{
		// Indices 0 to 7 line up with GetIndicesOfFriendlyShips. Any other index falls back to
		// white.
		switch(shipIndex)
		{
			case 0:
				return Colors.Red;
			case 1:
				return Colors.Teal;
			case 2:
				return Colors.Magenta;
			case 3:
				return Colors.Cyan;
			case 4:
				return Colors.Green;
			case 5:
				return Colors.Yellow;
			case 6:
				return Colors.Orange;
			case 7:
				return Colors.Violet;
			default:
				return Colors.White;
		}
	}

	public void OnBoughtItem(string npcTypeName, int dealCategory)
	{
		// Returns before GetNPCState could create the list, so a world without NPC states ignores
		// purchases without logging.
		if(NPCStates == null)
		{
			return;
		}
		SaveData_NPCState npcState = GetNPCState(npcTypeName);
		if(npcState == null)
		{
			GD.PrintErr("OnBoughtItem: Could not find NPCState for NPCTypeName '" + npcTypeName + "'");
			return;
		}

		NPCDealState dealState = npcState.GetNPCDealState(dealCategory);
		// A dealCategory of -1 means the purchase is not tied to a deal, so a missing deal state
		// is treated as an error only for real categories.
		if(dealCategory != -1 && dealState == null)
		{
			GD.PrintErr($"OnBoughtItem: Could not find NPCDealState for NPCTypeName '{npcTypeName}' and dealCategory {dealCategory}");
			return;
		}

		NPCType npcType = Data.GetNPCTypeFromName(npcTypeName);
		if(npcType == null)
		{
			GD.PrintErr("OnBoughtItem: Could not find NPCType for NPCTypeName '" + npcTypeName + "'");
			return;
		}

		if(dealCategory != -1)
		{
			int dealCountForCategory = npcType.GetNPCDealCountForCategory(dealCategory);

			// Picks a new deal for this category, using the NPC type's deal count for it, and
			// restarts that deal's timer.
			dealState.RerollDealIdentityAndResetTimer(dealCountForCategory);
		}

		// Every purchase that gets this far, with or without a deal category, adds one bought item
		// and one star.
		npcState.ItemsBought += 1;
		npcState.IncreaseStarRating(1);
		GD.Print($"IncreaseNPCStarRating: New star rating for NPC '{npcTypeName}' is {npcState.StarRating}");
		GD.Print($"IncreaseNPCStarRating: Total items bought from NPC '{npcTypeName}' is {npcState.ItemsBought}");
	}

	public void OnSoldItem(string npcTypeName)
	{
		if(NPCStates == null)
		{
			return;
		}
		SaveData_NPCState npcState = GetNPCState(npcTypeName);
		if(npcState == null)
		{
			GD.PrintErr("OnSoldItem: Could not find NPCState for NPCTypeName '" + npcTypeName + "'");
			return;
		}

		// Records the current simulation session time of the sale and adds one star. The
		// bought-item count is not changed.
		npcState.LastTimeTheyWereSoldAnItem = Simulation.SessionTime;
		npcState.IncreaseStarRating(1);
	}

	public SaveData_Player AddOrUpdatePlayer(SimPlayerSnapshot playerSnapshot)
	{
		if (playerSnapshot == null) 
		{
			GD.PrintErr("AddOrUpdatePlayer: playerSnapshot is null");
			return null;
		}

		if (Players == null)
		{
			GD.Print("AddOrUpdatePlayer: Players list is null, initializing new list");
			Players = new List<SaveData_Player>();
		}

		GD.Print("AddOrUpdatePlayer: looking for player " + playerSnapshot.PlayerName + " in SaveData_World");
		// Players are matched by PlayerName, so snapshots that share a name update one record.
		foreach(var playerSaveData in Players)
		{
			if(playerSaveData.PlayerName == playerSnapshot.PlayerName)
			{
				GD.Print("AddOrUpdatePlayer: found existing player " + playerSnapshot.PlayerName + ", updating data");

				playerSaveData.Update(playerSnapshot);
				
				return playerSaveData;
			}
		}

		// When no record matches, a new one is built from the snapshot, appended, and returned, so
		// the caller holds the stored instance.
		var playerSaveDataNew = new SaveData_Player(playerSnapshot);
		GD.Print("AddOrUpdatePlayer: adding new player " + playerSnapshot.PlayerName);
		Players.Add(playerSaveDataNew);

		return playerSaveDataNew;
	}

	public bool TryDiscover(short materialTypeId)
	{
		// Materials are recorded by name, not by id. An id that resolves to no material returns
		// false.
		BaseMaterial mat = Utils.ToMaterial(materialTypeId);
		if (mat == null)
		{
			return false;
		}
		string name = mat.Name;
		// Returns true only the first time a name is seen, so callers can react once per new
		// material.
		if (DiscoveredMaterials.Contains(name))
		{
			return false;
		}

		DiscoveredMaterials.Add(name);
		return true;
	}

	public void DiscoverRoom(Vector2I roomCoords)
	{
		// Because DiscoveredRooms is a set, discovering the same room again has no effect.
		DiscoveredRooms.Add(roomCoords);
	}

	/// <summary>
	/// The ending becomes available once at least 100 of the 118 checked elements are restored.
	/// </summary>
	public bool CanTriggerEnding() => GetRestoredElementCount() >= 100;

	public void Process(float delta)
	{
		if(NPCStates == null)
		{
			return;
		}
		// Advances every deal timer by delta each tick, skipping NPCs with no deals, null deal
		// lists and null entries.
		foreach(SaveData_NPCState npcState in NPCStates)
		{
			var npcDeals = npcState.NPCDeals;
			if (npcDeals == null)
				continue;

			var dealStateList = npcDeals.NPCDealStates;
			if (dealStateList == null)
				continue;

			foreach (var dealState in dealStateList)
				dealState?.Process(delta);
		}
	}
}
