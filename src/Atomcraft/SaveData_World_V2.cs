/*
 * Holds one world's saved progress and the queries game code runs on it, with element restoration
 * computed from gathered amounts. GatheredElements is keyed by material type id. Restoration
 * checks take an atomic number, convert it to that id, and compare the gathered amount with the
 * element's repair requirement. The restored count drives both the research points and the ending
 * check. NPC lookups create the NPC list on demand, and whether that list exists decides if the
 * trade handlers and Process act, so call order matters on those paths.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Atomcraft;

[Serializable]
public class SaveData_World_V2
{
	public string Name;
	public WorldEnemySetting EnemySetting;
	public WorldMode Mode;
	public DateTime LastPlayedTime;
	public SaveData_Spaceship Spaceship;
	/// <summary>
	/// Keyed by material type id, the short values passed to AddGatheredElement, not by atomic
	/// number. The field stays null until the first addition.
	/// </summary>
	public Dictionary<int, int> GatheredElements;

	// newer strategy now, to have just a shifting fixed number of known craftables
	// so instead of thinking of unlocking more things as you progress, you're just choosing what to research
	// at any given time (might be swapping out if you make a new discovery)
	public HashSet<string> CraftablesUnlocked = [];

	public List<string> DiscoveredMaterials = [];

	public List<SaveData_Player> Players;

	public Dictionary<string, Vector2I?> ArtifactLocations = []; // don't stack the same kind on each other
	public Dictionary<string, Vector2I?> ActorLocations = [];

	public HashSet<Vector2I> DiscoveredRooms = [];

	public List<SaveData_NPCState> NPCStates;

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
	/// <summary>
	/// Segment files are named by their origin. For example, origin (-8, 24) on planet "Ice" gives
	/// Ice/-8_24.segment inside the world folder.
	/// </summary>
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

	public void AddGatheredElement(short materialTypeId, int amount)
	{
		if (GatheredElements == null)
		{
			// Amounts accumulate without a cap, so a total can exceed its repair requirement.
			// Restoration only checks the threshold.
			GatheredElements = [];
		}
		if (GatheredElements.ContainsKey(materialTypeId))
		{
			GatheredElements[materialTypeId] += amount;
		}
		else
		{
			GatheredElements[materialTypeId] = amount;
		}
	}

	public int GetGatheredElementAmount(short materialTypeId)
	{
		if (GatheredElements == null)
		{
			return 0;
		}
		if (GatheredElements.ContainsKey(materialTypeId))
		{
			return GatheredElements[materialTypeId];
		}
		else
		{
			return 0;
		}
	}

	public bool IsElementRestored(int atomicNumber)
	{
		// Converts the atomic number to its base material id so it can be looked up in
		// GatheredElements. For example, with a requirement of 30 and 45 gathered, the element
		// counts as restored.
		short matID = Strings.GetBaseMaterialIdFromAtomicNumber(atomicNumber);
		int amount = GetGatheredElementAmount(matID);
		int cap = Tunables.RepairRequirements[atomicNumber];

		return amount >= cap;
	}

	public int GetRestoredElementCount()
	{
		int count = 0;
		// Scans atomic numbers 1 to 118, each costing one id conversion and one dictionary lookup.
		for (int i = 1; i <= 118; i++)
		{
			if (IsElementRestored(i))
			{
				count++;
			}
		}
		return count;
	}

	public int GetResearchPointCount()
	{
		int found = GetRestoredElementCount();
		// For example, 20 restored elements and 15 unlocked craftables leave 5 points. The result
		// is negative if unlocks outnumber restored elements.
		return found - CraftablesUnlocked.Count;
	}

	public bool GetPlayer(string playerName, out SaveData_Player result)
	{
		if (Players == null)
		{
			Players = [];
		}
		foreach (var player in Players)
		{
			if (player.PlayerName == playerName)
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
		if (NPCStates == null)
		{
			// Side effect: after this call NPCStates is non-null, which changes whether
			// OnBoughtItem, OnSoldItem and Process return early.
			NPCStates = [];
		}
		foreach (var npcState in NPCStates)
		{
			if (npcState.NPCTypeName == npcTypeName)
			{
				return npcState;
			}
		}
		return null;
	}

	public void RepairSpaceshipForNPC(string npcTypeName)
	{
		if (NPCStates == null)
		{
			return;
		}
		foreach (var npcState in NPCStates)
		{
			if (npcState.NPCTypeName == npcTypeName)
			{
				npcState.IsShipRepaired = true;
				// Only the first NPC with this type name is updated, and it gains three stars.
				// Unknown names are ignored.
				npcState.IncreaseStarRating(3);
				break;
			}
		}
	}

	public int[] GetIndicesOfFriendlyShips()
	{
		List<int> idxs = [];
		// Each NPC's index is fixed and shared with GetShipLaserColor. Indices appear in ascending
		// order, and only for repaired ships.
		if(GetNPCState("Slug NPC")?.IsShipRepaired == true)
			idxs.Add(0);
		if (GetNPCState("Robot NPC")?.IsShipRepaired == true)
			idxs.Add(1);
		if (GetNPCState("Fire NPC")?.IsShipRepaired == true)
			idxs.Add(2);
		if (GetNPCState("Mushroom NPC")?.IsShipRepaired == true)
			idxs.Add(3);
		if (GetNPCState("Snowman NPC")?.IsShipRepaired == true)
			idxs.Add(4);
		if (GetNPCState("Dog NPC")?.IsShipRepaired == true)
			idxs.Add(5);
		if (GetNPCState("Bee NPC")?.IsShipRepaired == true)
			idxs.Add(6);
		if (GetNPCState("Reaper NPC")?.IsShipRepaired == true)
			idxs.Add(7);

		return idxs.ToArray();
	}

	public Color GetShipLaserColor(int shipIndex)
	{
		switch (shipIndex)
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
				// Any index outside 0 to 7 gets white.
				return Colors.White;
		}
	}

	public void OnBoughtItem(string npcTypeName, int dealCategory)
	{
		if (NPCStates == null)
		{
			return;
		}
		SaveData_NPCState npcState = GetNPCState(npcTypeName);
		if (npcState == null)
		{
			GD.PrintErr("OnBoughtItem: Could not find NPCState for NPCTypeName '" + npcTypeName + "'");
			return;
		}

		NPCDealState dealState = npcState.GetNPCDealState(dealCategory);
		// A value of -1 marks a purchase with no deal category. Only real categories require an
		// existing deal state.
		if (dealCategory != -1 && dealState == null)
		{
			GD.PrintErr($"OnBoughtItem: Could not find NPCDealState for NPCTypeName '{npcTypeName}' and dealCategory {dealCategory}");
			return;
		}

		NPCType npcType = Data.GetNPCTypeFromName(npcTypeName);
		if (npcType == null)
		{
			GD.PrintErr("OnBoughtItem: Could not find NPCType for NPCTypeName '" + npcTypeName + "'");
			return;
		}

		if (dealCategory != -1)
		{
			int dealCountForCategory = npcType.GetNPCDealCountForCategory(dealCategory);

			// The bought deal is replaced with a new pick among the category's deals, and its
			// timer restarts.
			dealState.RerollDealIdentityAndResetTimer(dealCountForCategory);
		}

		npcState.ItemsBought += 1;
		npcState.IncreaseStarRating(1);
		GD.Print($"IncreaseNPCStarRating: New star rating for NPC '{npcTypeName}' is {npcState.StarRating}");
		GD.Print($"IncreaseNPCStarRating: Total items bought from NPC '{npcTypeName}' is {npcState.ItemsBought}");
	}

	public void OnSoldItem(string npcTypeName)
	{
		if (NPCStates == null)
		{
			return;
		}
		SaveData_NPCState npcState = GetNPCState(npcTypeName);
		if (npcState == null)
		{
			GD.PrintErr("OnSoldItem: Could not find NPCState for NPCTypeName '" + npcTypeName + "'");
			return;
		}

		// Selling records the current simulation session time and adds one star without counting
		// an item.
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
		foreach (var playerSaveData in Players)
		{
			// Matching is by PlayerName. An existing record is updated in place and returned.
			if (playerSaveData.PlayerName == playerSnapshot.PlayerName)
			{
				GD.Print("AddOrUpdatePlayer: found existing player " + playerSnapshot.PlayerName + ", updating data");

				playerSaveData.Update(playerSnapshot);

				return playerSaveData;
			}
		}

		// A snapshot with no matching name becomes a new record, appended to Players and returned.
		var playerSaveDataNew = new SaveData_Player(playerSnapshot);
		GD.Print("AddOrUpdatePlayer: adding new player " + playerSnapshot.PlayerName);
		Players.Add(playerSaveDataNew);

		return playerSaveDataNew;
	}

	public bool TryDiscover(short materialTypeId)
	{
		BaseMaterial mat = Utils.ToMaterial(materialTypeId);
		if (mat == null)
		{
			return false;
		}
		string name = mat.Name;
		// Returns true only for a material name seen for the first time. Unknown ids return false.
		if (DiscoveredMaterials.Contains(name))
		{
			return false;
		}

		DiscoveredMaterials.Add(name);
		return true;
	}

	public void DiscoverRoom(Vector2I roomCoords)
	{
		DiscoveredRooms.Add(roomCoords);
	}

	/// <summary>
	/// True once at least 100 of the 118 checked elements meet their gathered requirement.
	/// </summary>
	public bool CanTriggerEnding() => GetRestoredElementCount() >= 100;

	public void Process(float delta)
	{
		if (NPCStates == null)
		{
			return;
		}
		foreach (SaveData_NPCState npcState in NPCStates)
		{
			var npcDeals = npcState.NPCDeals;
			if (npcDeals == null)
				continue;

			var dealStateList = npcDeals.NPCDealStates;
			if (dealStateList == null)
				continue;

			// Each deal state's timer advances by delta. Null deal containers, lists and entries
			// are skipped.
			foreach (var dealState in dealStateList)
				dealState?.Process(delta);
		}
	}
}
