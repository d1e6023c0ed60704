using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft;

[System.Serializable]
public class SaveData_Player
{
	// name of player
	public string PlayerName;

	// general data
	public Vector2 PlayerGlobalPosition;

	public SaveData_InventorySlot[] InventorySlots; // the inventory data, item names and counts
	public SaveData_ToolSlot[] ToolSlots; // holds the data for the tools in the tool slots
	public SaveData_ToolSlot[] GearSlots; // holds the data for the gear in the gear slots
	public SaveData_ToolSlot[] EquipmentSlots;  // holds the data for the extra equipment in the equipment slots

	// upgrades -- 0 means not purchased, 1 means purchased first step, 2 means purchased second step, etc
	public Dictionary<string, int> UpgradeLevels;
	public Dictionary<string, bool> UpgradeDiscovery;

	public List<string> Achievements;
	public List<string> UnlockedMusicTracks;
	public List<string> DiscoveredRecipes;
	public Dictionary<short, string> BaseMaterialIdLookupTable; // for convenient save editing: maps materialTypeIds to material names

    #region String-based Save Data

	// HUD/Belt Slot Lookup Tables
	public Dictionary<int, string> EquipmentTypeIdLookupTable; // for convenient save editing: maps EquipmentTypeIds to tool names
	public string[] InventorySlotMaterialNames; // the material names in the 90 HUD/belt slots
	public bool[] InventorySlotLockStatuses; // the lock statuses of the 90 HUD/belt slots
	
	public List<string> SpaceshipInventoryHeldMaterialNames; // names of materials that are "held" in the spaceship inventory, used for auto-restocking

	// Pinned Elements and Reactions
	public List<string> PinnedReactionTypeNames; // all the reactions the player has pinned to the HUD, later translated into reaction type pointers when the game is launched
	public List<string> TrackedMaterialTypeNames; // all the materials the player has tracked for reactions, later translated into material type pointers when the game is launched

	public HashSet<int> ElementDiscovery; // the list of discovered elements, stored by atomic number
	public Dictionary<int, int> ElementRestorationProgress; // the progress of restoring elements, keys are atomic numbers, values are number of units deposited

	// States of player
	public bool IsJetpackOn;
	public bool IsFlashlightOn;
	public bool IsCompassOn;
	public bool IsHelmetOn;
	public bool IsRadResistOn;

	// selection states
	public int CurrentToolbeltRow; // the current row of the toolbelt
	public int CurrentMaterialBeltRow; // the current row of the material shelves
	public VisionMode CurrentVisionMode;
    #endregion

    #region Customizations

    // Laser
    public int LaserColor;
    public int LaserWidth = 1;

	// Styles/Shapes
	public bool HammerStyle;
	public int HammerDotSpacing = 1;
	public bool HammerFilled;
    public HammerShape HammerShape;

	public bool CrowbarStyle;
	public bool CrowbarShape;
	public bool CrowbarFilled;

	public bool WrenchStyle;
	public bool WrenchShape;
	public bool WrenchFilled;

    // Brush Sizes
    public int HandBrushSize = 5;
    public int BlenderBrushSize = 5;

    #endregion
    #region Accessibility

    public bool ShowIsInInventory;

    #endregion
	
	public string Version; // for compatibility


	

	public string GetCurrentMaterialHUDRow()
	{
		// Each material belt row holds 9 slots, so row 2 starts at index 18; this returns only
		// that row's first slot name and has no bounds check on the row.
		return InventorySlotMaterialNames[CurrentMaterialBeltRow * 9];
	}

	public string GetMaterialHUDSetting(int slotIndex)
	{
		// Out-of-range indexes are logged and answered with null rather than thrown, so callers
		// must handle a null name.
		if (slotIndex < 0 || slotIndex >= InventorySlotMaterialNames.Length)
		{
			GD.PrintErr("GetMaterialHUDSetting: Invalid index: " + slotIndex);
			return null;
		}
		return InventorySlotMaterialNames[slotIndex];
	}

	public void SetMaterialHUDSetting(int slotIndex, string materialName)
	{
		if (slotIndex < 0 || slotIndex >= InventorySlotMaterialNames.Length)
		{
			GD.PrintErr("SetMaterialHUDSetting: Invalid index: " + slotIndex);
			return;
		}
		InventorySlotMaterialNames[slotIndex] = materialName;
	}

	public bool GetMaterialHUDLockStatus(int slotIndex)
	{
		// An out-of-range index reads as unlocked rather than throwing.
		if (slotIndex < 0 || slotIndex >= InventorySlotLockStatuses.Length)
		{
			GD.PrintErr("GetMaterialHUDLockStatus: Invalid index: " + slotIndex);
			return false;
		}
		return InventorySlotLockStatuses[slotIndex];
	}

	public void SetMaterialHUDLockStatus(int slotIndex, bool isLocked)
	{
		if (slotIndex < 0 || slotIndex >= InventorySlotLockStatuses.Length)
		{
			GD.PrintErr("SetMaterialHUDLockStatus: Invalid index: " + slotIndex);
			return;
		}
		InventorySlotLockStatuses[slotIndex] = isLocked;
	}

	public int MiningHardness
	{
		get
		{
			// Base hardness is 2 and each Drill level adds 1, so Drill level 3 gives 5; a missing
			// table or missing Drill entry means level 0.
			if (UpgradeLevels == null)
				return 2; // return default mining hardness if UpgradeLevels is null
			if (!UpgradeLevels.ContainsKey("Drill"))
				return 2;
			else
				return UpgradeLevels["Drill"] + 2;
		}
	}

	public bool GetSpaceshipInventoryHeldMaterialStatus(string materialName)
	{
		if (SpaceshipInventoryHeldMaterialNames == null)
			return false;
		else
			return SpaceshipInventoryHeldMaterialNames.Contains(materialName);
	}

	public void SetSpaceshipInventoryHeldMaterialStatus(string materialName, bool isHeld)
	{
		// Lazily created so saves that lacked this list can still record held materials.
		if (SpaceshipInventoryHeldMaterialNames == null)
			SpaceshipInventoryHeldMaterialNames = new List<string>();
		if (isHeld)
		{
			// The check keeps the list free of duplicates; Remove on a name that is absent leaves
			// the list unchanged.
			if (!SpaceshipInventoryHeldMaterialNames.Contains(materialName))
				SpaceshipInventoryHeldMaterialNames.Add(materialName);
		}
		else
			SpaceshipInventoryHeldMaterialNames.Remove(materialName);
	}

	public void ToggleSpaceshipInventoryHeldMaterialStatus(string materialName)
	{
		if (SpaceshipInventoryHeldMaterialNames == null)
			SpaceshipInventoryHeldMaterialNames = new List<string>();
		// Flips membership: a present name is removed, an absent one is added.
		if (SpaceshipInventoryHeldMaterialNames.Contains(materialName))
			SpaceshipInventoryHeldMaterialNames.Remove(materialName);
		else
			SpaceshipInventoryHeldMaterialNames.Add(materialName);
	}

	/// <summary>
	/// A missing table or missing name both count as level 0, matching the "not purchased" meaning.
	/// </summary>
	public int GetUpgradeLevel(string upgradeName)
	{
		if (UpgradeLevels == null)
		{
			return 0;
		}
		if (!UpgradeLevels.ContainsKey(upgradeName))
		{
			return 0; // return level 0 if upgrade name is not found
		}
		else
			return UpgradeLevels[upgradeName];
	}

	public void SetUpgradeLevel(string upgradeName, int level)
	{
		if (UpgradeLevels == null)
			UpgradeLevels = new Dictionary<string, int>();
		// Overwrites any existing level; no range check is made on the value.
		UpgradeLevels[upgradeName] = level;
	}

	public bool HasAnyUpgrade()
	{
		if (UpgradeLevels == null)
			return false;
		foreach (var kv in UpgradeLevels)
		{
			if (kv.Value > 0)
				return true; // return true if any upgrade level is greater than 0
		}
		return false; // return false if no upgrades are found
	}

	public bool HasUpgrade(string upgradeName)
	{
		// return false if UpgradeLevels is null, then interpret "has upgrade" as false
		if (UpgradeLevels == null)
			return false;

		// return false if upgrade name is not found, then interpret "has upgrade" as false
		if (!UpgradeLevels.ContainsKey(upgradeName))
			return false;

		// Level 0 entries exist after EnsureExistenceOfAllUpgrades, so presence alone does not
		// mean owned.
		return UpgradeLevels[upgradeName] > 0;
	}

	public bool HasUpgradeLevel(string upgradeName, int level)
	{
		// return false if UpgradeLevels is null, then interpret "has upgrade" as false
		if (UpgradeLevels == null)
			return false;

		// return false if upgrade name is not found, then interpret "has upgrade" as false
		if (!UpgradeLevels.ContainsKey(upgradeName))
			return false;

		// return true if the upgrade level is greater than or equal to the specified level
		return UpgradeLevels[upgradeName] >= level;
	}

	/// <summary>
	/// HasUpgrade guarantees the table and key exist and the level is above 0, so the indexer below
	/// cannot throw.
	/// </summary>
	public void ReduceUpgradeLevel(string upgradeName)
	{
		// only reduce the upgrade level, to a minimum of 0
		if (HasUpgrade(upgradeName))
		{
			UpgradeLevels[upgradeName]--;
			if (UpgradeLevels[upgradeName] < 0)
				UpgradeLevels[upgradeName] = 0;
		}
	}

	public bool IsUpgradeDiscovered(string upgradeName)
	{
		// return false if UpgradeDiscovery is null, then interpret "is discovered" as false
		if (UpgradeDiscovery == null)
			return false;

		// return false if upgrade name is not found, then interpret "is discovered" as false
		if (!UpgradeDiscovery.ContainsKey(upgradeName))
			return false;  

		// A present key with false still counts as undiscovered.
		return UpgradeDiscovery[upgradeName];
	}

	/// <summary>
	/// The hand must always resolve to a name in the lookup table, even when no slot held it at
	/// save time.
	/// </summary>
	public void EnsureExistenceOfHandInEquipmentTypeIdLookupTable()
	{
		if (EquipmentTypeIdLookupTable == null)
			EquipmentTypeIdLookupTable = new Dictionary<int, string>();
		int handTypeId = Data.ToolTypes.GetIDFromName("Hand");
		if (!EquipmentTypeIdLookupTable.ContainsKey(handTypeId))
			EquipmentTypeIdLookupTable[handTypeId] = "Hand";
	} 

	/// <summary>
	/// Adds missing upgrades at level 0 and keeps existing levels, so older saves gain newly added
	/// upgrades.
	/// </summary>
	public void EnsureExistenceOfAllUpgrades()
	{
		if (UpgradeLevels == null)
		{
			UpgradeLevels = new Dictionary<string, int>();
		}
		foreach (var upgradeName in Upgrades.AllUpgradeNames)
		{
			// if the upgrade levels don't show an entry for this upgrade, add it with level 0
			if (!UpgradeLevels.ContainsKey(upgradeName))
			{
				UpgradeLevels[upgradeName] = 0;
			}
		}
	}

	/// <summary>
	/// Rebuilds the set of tools the owned upgrades require, then makes each appear exactly once
	/// across the slots.
	/// </summary>
	public void EnsureCorrectToolsForUpgrades()
	{
		GD.Print("SaveData_Player.EnsureCorrectToolsForUpgrades: Ensuring correct tools for upgrades");

		var toolTypeIds = new HashSet<short>();
		// always give a hand
		int handTypeId = Data.ToolTypes.GetIDFromName("Hand");
		// The hand is required regardless of upgrades.
		toolTypeIds.Add((short)handTypeId);

        // Iterate through all upgrades and if any restore a tool, record the required tool type id
        if (UpgradeLevels != null)
        {
            foreach (var kv in UpgradeLevels)
            {
                    var level = kv.Value;
                    string upgradeName = kv.Key;
                    if (level > 0)
                    {
                            // Both lookup tables are checked; one maps upgrades to tool type ids
                            // directly, the other to tool names resolved through Data.ToolTypes.
                            if (Upgrades.ToolRestorationLookupTable.ContainsKey(upgradeName))
                            {
                                    int toolTypeIdRestorationUpgrade = Upgrades.ToolRestorationLookupTable[upgradeName];
                                    toolTypeIds.Add((short)toolTypeIdRestorationUpgrade);
                            }
                            if (Upgrades.ToolRestorationLookupTable_V2.ContainsKey(upgradeName))
                            {
                                string toolName = Upgrades.ToolRestorationLookupTable_V2[upgradeName];
                                int toolTypeIdRestorationUpgrade_V2 = Data.ToolTypes.GetIDFromName(toolName);
                                toolTypeIds.Add((short)toolTypeIdRestorationUpgrade_V2);
                            }
                    }
            }
        }


		foreach (var id in toolTypeIds)
		{
			// Counts cover tool, gear and equipment slots, so a tool sitting in any of them is not
			// given again.
			if (GetCountOfEquipment(id) == 0)
			{
				GiveTool(id);
            }
            // Recounted after GiveTool so a freshly placed tool is included.
            if (GetCountOfEquipment(id) > 1)
            {
                RemoveDuplicatesOfTool(id);
            }
        }

		foreach (var slot in ToolSlots)
		{
			GD.Print((string)$"SaveData_Player.EnsureCorrectToolsForUpgrades: Tool slot has tool type ID {slot.ToolTypeId}");
		}
	}

	/// <summary>
	/// Counts matches across equipment, tool and gear slots; a count above 1 means the tool is
	/// duplicated.
	/// </summary>
	private int GetCountOfEquipment(short equipmentTypeId)
	{
		int count = 0;
		foreach (var equipmentSlot in EquipmentSlots)
		{
			if (equipmentSlot.ToolTypeId == equipmentTypeId)
				count++;
		}
		foreach (var toolSlot in ToolSlots)
		{
			if (toolSlot.ToolTypeId == equipmentTypeId)
				count++;
		}
		foreach (var gearSlot in GearSlots)
		{
			if (gearSlot.ToolTypeId == equipmentTypeId)
				count++;
		}
		return count;
	}

	private void GiveTool(short equipmentTypeId)
	{
		// assume there is an empty slot somewhere and just set the value of the first one found I guess
		for (int i = 0; i < ToolSlots.Length; i++)
		{
			if (ToolSlots[i].ToolTypeId == -1)
			{
				ToolSlots[i].ToolTypeId = equipmentTypeId;
				return;
			}
		}
		for (int i = 0; i < EquipmentSlots.Length; i++)
		{
			if (EquipmentSlots[i].ToolTypeId == -1)
			{
				EquipmentSlots[i].ToolTypeId = equipmentTypeId;
				return;
			}
		}
	}

	/// <summary>
	/// Keeps the first match, scanning tool slots before equipment slots, and clears the rest to
	/// -1; gear slots are neither scanned nor cleared.
	/// </summary>
	private void RemoveDuplicatesOfTool(short equipmentTypeId)
	{
		bool foundOne = false;
		for (int i = 0; i < ToolSlots.Length; i++)
		{
			if (ToolSlots[i].ToolTypeId == equipmentTypeId)
			{
				if (foundOne)
				{
					ToolSlots[i].ToolTypeId = -1;
				}
				else
					foundOne = true;
			}
		}
		for (int i = 0; i < EquipmentSlots.Length; i++)
		{
			if (EquipmentSlots[i].ToolTypeId == equipmentTypeId)
			{
				if (foundOne)
				{
					EquipmentSlots[i].ToolTypeId = -1;
				}
				else
					foundOne = true;
			}
		}
	}

	public SaveData_Player()
	{
		// Defaults: 63 inventory slots, 90 belt names and locks, 8 tool, 3 gear and 32 equipment
		// slots; empty tool slots hold -1.
		InventorySlots = new SaveData_InventorySlot[63];
		for (int i = 0; i < InventorySlots.Length; i++)
		{
			InventorySlots[i] = new SaveData_InventorySlot();
		}
		InventorySlotMaterialNames = new string[90];
		InventorySlotLockStatuses = new bool[90];
		SpaceshipInventoryHeldMaterialNames = new List<string>();
		PinnedReactionTypeNames = new List<string>();
		TrackedMaterialTypeNames = new List<string>();
		ElementDiscovery = new HashSet<int>();

		ToolSlots = new SaveData_ToolSlot[8];
		for (int i = 0; i < ToolSlots.Length; i++)
		{
			ToolSlots[i] = new SaveData_ToolSlot();
		}
		GearSlots = new SaveData_ToolSlot[3];
		for (int i = 0; i < GearSlots.Length; i++)
		{
			GearSlots[i] = new SaveData_ToolSlot();
		}
		EquipmentSlots = new SaveData_ToolSlot[32];
		for (int i = 0; i < EquipmentSlots.Length; i++)
		{
			EquipmentSlots[i] = new SaveData_ToolSlot();
		}
		UpgradeLevels = new Dictionary<string, int>();
		UpgradeDiscovery = new Dictionary<string, bool>();
		Achievements = new List<string>();
		UnlockedMusicTracks = new List<string>();
		DiscoveredRecipes = new List<string>();
	}

	/// <summary>
	/// Overwrites the record from a live snapshot; upgrades, discovery, achievements and profile
	/// fields are left untouched here.
	/// </summary>
	public void Update(SimPlayerSnapshot playerSnapshot)
	{
		if (playerSnapshot == null)
		{
			GD.PrintErr("SaveData_Player.Update: playerSnapshot is null, cannot update player data");
			return;
		}
		PlayerName = playerSnapshot.PlayerName;

		// update inventory slots
		GD.Print("SaveData_Player.Update: updating inventory for player " + playerSnapshot.PlayerName);

		// create set of unique material type ids in the inventory snapshot
		var uniqueMaterialTypeIds = new HashSet<short>();
		foreach (var slot in playerSnapshot.InventorySlots)
		{
			// Only ids that resolve to a base material enter the lookup table, so unknown ids are
			// skipped rather than mapped.
			if (slot.MaterialTypeId != -1 && Materials.TryGetBaseMaterial(slot.MaterialTypeId) != null)
				uniqueMaterialTypeIds.Add(slot.MaterialTypeId);
		}

		GD.Print("SaveData_Player.Update: creating BaseMaterialIdLookupTable");
		BaseMaterialIdLookupTable = new Dictionary<short, string>();
		foreach (var materialTypeId in uniqueMaterialTypeIds)
		{
			var baseMaterial = Materials.TryGetBaseMaterial(materialTypeId);
			if (baseMaterial != null)
				BaseMaterialIdLookupTable[materialTypeId] = (baseMaterial as BaseMaterial).Name;
		}

		GD.Print("SaveData_Player.Update: updating InventorySlots");
		// Inventory size follows the snapshot, unlike the fixed-size slot arrays below.
		InventorySlots = new SaveData_InventorySlot[playerSnapshot.InventorySlots.Count];
		for (int i = 0; i < playerSnapshot.InventorySlots.Count; i++)
		{
			InventorySlots[i] = new SaveData_InventorySlot(playerSnapshot.InventorySlots[i]);
		}

		// update material hud slots
		GD.Print("SaveData_Player.Update: updating InventorySlotMaterialNames");
		InventorySlotMaterialNames = new string[90];
		// The array is always 90 long; a snapshot array longer than 90 would overflow it.
		for (int i = 0; i < playerSnapshot.InventorySlotMaterialNames.Length; i++)
		{
			InventorySlotMaterialNames[i] = playerSnapshot.InventorySlotMaterialNames[i];
		}

		// update material hud slot lock statuses
		GD.Print("SaveData_Player.Update: updating InventorySlotLockStatuses");
		InventorySlotLockStatuses = new bool[90];
		for (int i = 0; i < playerSnapshot.InventorySlotLockStatuses.Length; i++)
		{
			InventorySlotLockStatuses[i] = playerSnapshot.InventorySlotLockStatuses[i];
		}


		// update pinned reactions
		PinnedReactionTypeNames = new List<string>();
		// Pinned reactions and tracked materials come from the global PinnedReactions state, not
		// from the snapshot.
		foreach (var reactionType in PinnedReactions.PinnedReactionTypes)
			PinnedReactionTypeNames.Add(reactionType.Name);

		// update tracked materials
		TrackedMaterialTypeNames = new List<string>();
		foreach (var materialTypeId in PinnedReactions.TrackedMaterialTypeIds)
		{
			var materialType = Materials.TryGetBaseMaterial(materialTypeId);
			if (materialType != null)
				TrackedMaterialTypeNames.Add(materialType.Name);
			else
				GD.PrintErr($"SaveData_Player.Update: failed to find material for tracked materialTypeId {materialTypeId}");
		}

		// update element discovery
		GD.Print("SaveData_Player.Update: updating ElementDiscovery");
		ElementDiscovery = new HashSet<int>();
		if (playerSnapshot.ElementDiscovery != null)
		{
			foreach (var element in playerSnapshot.ElementDiscovery)
			{
				ElementDiscovery.Add(element);
			}
		}
		
		// create set of unique tool ids in slots
		GD.Print("SaveData_Player.Update: gathering unique equipment type IDs for lookup table");
		var uniqueEquipmentTypeIds = new HashSet<int>();

		GD.Print("SaveData_Player.Update: gathering unique equipment type IDs from tool slots");
		foreach (var slot in playerSnapshot.ToolSlots)
		{
			if (slot.ToolTypeId != -1)
				uniqueEquipmentTypeIds.Add(slot.ToolTypeId);
		}
		GD.Print("SaveData_Player.Update: gathering unique equipment type IDs from gear slots");
		foreach (var slot in playerSnapshot.GearSlots)
		{
			if (slot.ToolTypeId != -1)
				uniqueEquipmentTypeIds.Add(slot.ToolTypeId);
		}
		GD.Print("SaveData_Player.Update: gathering unique equipment type IDs from equipment slots");
		foreach (var slot in playerSnapshot.EquipmentSlots)
		{
			if (slot.ToolTypeId != -1)
				uniqueEquipmentTypeIds.Add(slot.ToolTypeId);
		}

		GD.Print("SaveData_Player.Update: creating EquipmentTypeIdLookupTable");
		EquipmentTypeIdLookupTable = new Dictionary<int, string>();
		foreach (var typeId in uniqueEquipmentTypeIds)
		{
			var toolType = Data.ToolTypes.Get(typeId);
			if (toolType != null)
				EquipmentTypeIdLookupTable[typeId] = toolType.Name;
		}

		// update tool slots
		GD.Print("SaveData_Player.Update: updating ToolSlots");
		ToolSlots = new SaveData_ToolSlot[8];
		for (int i = 0; i < ToolSlots.Length; i++)
		{
			// Missing snapshot slots become empty (-1) slots, so the saved arrays always have 8, 3
			// and 32 entries.
			var simSlot = i < playerSnapshot.ToolSlots.Length ? playerSnapshot.ToolSlots[i] : null;
			ToolSlots[i] = new SaveData_ToolSlot(simSlot);
		}

		// update gear slots
		GD.Print("SaveData_Player.Update: updating GearSlots");
		GearSlots = new SaveData_ToolSlot[3];
		for (int i = 0; i < GearSlots.Length; i++)
		{
			var simSlot = i < playerSnapshot.GearSlots.Length ? playerSnapshot.GearSlots[i] : null;
			GearSlots[i] = new SaveData_ToolSlot(simSlot);
		}
		// update equipment slots
		GD.Print("SaveData_Player.Update: updating EquipmentSlots");
		EquipmentSlots = new SaveData_ToolSlot[32];
		for (int i = 0; i < EquipmentSlots.Length; i++)
		{
			var simSlot = i < playerSnapshot.EquipmentSlots.Length ? playerSnapshot.EquipmentSlots[i] : null;
			EquipmentSlots[i] = new SaveData_ToolSlot(simSlot);
		}

		// These on/off states come from the local avatar and input state; without a local avatar
		// the previous values are kept.
		if (Avatars.LocalAvatar != null)
		{
			IsJetpackOn = Avatars.LocalAvatar.CurrentJetpackMode == JetpackMode.Hover;
			IsHelmetOn = Avatars.LocalAvatar.IsHelmetOn;
			IsRadResistOn = Avatars.LocalAvatar.IsWearingRadSuit;
			IsFlashlightOn = InputManager.IsFlashlightOn;
			IsCompassOn = InputManager.IsCompassOn;
			CurrentVisionMode = Gameplay.CurrentVisionMode;
		}
		Version = Consts.VersionName;
	}

	/// <summary>
	/// Builds a fresh record from a snapshot; unlike Update it does not save pinned reactions or
	/// tracked materials.
	/// </summary>
	public SaveData_Player(SimPlayerSnapshot playerSnapshot)
	{
		PlayerName = playerSnapshot.PlayerName;

		InventorySlots = new SaveData_InventorySlot[playerSnapshot.InventorySlots.Count];

		// create set of unique material type ids in the inventory snapshot
		var uniqueMaterialTypeIds = new HashSet<short>();
		foreach (var slot in playerSnapshot.InventorySlots)
		{
			if (slot.MaterialTypeId != -1 && Materials.TryGetBaseMaterial(slot.MaterialTypeId) != null)
				uniqueMaterialTypeIds.Add(slot.MaterialTypeId);
		}
		BaseMaterialIdLookupTable = new Dictionary<short, string>();
		foreach (var materialTypeId in uniqueMaterialTypeIds)
		{
			var baseMaterial = Materials.TryGetBaseMaterial(materialTypeId);
			if (baseMaterial != null)
				BaseMaterialIdLookupTable[materialTypeId] = (baseMaterial as BaseMaterial).Name;
		}

		for (int i = 0; i < playerSnapshot.InventorySlots.Count; i++)
		{
			InventorySlots[i] = new SaveData_InventorySlot(playerSnapshot.InventorySlots[i]);
		}
		
		InventorySlotMaterialNames = new string[90];
		for (int i = 0; i < playerSnapshot.InventorySlotMaterialNames.Length; i++)
		{
			InventorySlotMaterialNames[i] = playerSnapshot.InventorySlotMaterialNames[i];
		}

		InventorySlotLockStatuses = new bool[90];
		for (int i = 0; i < playerSnapshot.InventorySlotLockStatuses.Length; i++)
		{
			InventorySlotLockStatuses[i] = playerSnapshot.InventorySlotLockStatuses[i];
		}
		
		ElementDiscovery = new HashSet<int>();
		if (playerSnapshot.ElementDiscovery != null)
		{
			foreach (var element in playerSnapshot.ElementDiscovery)
			{
				ElementDiscovery.Add(element);
			}
		}

		// create set of unique tool ids in slots
		var uniqueEquipmentTypeIds = new HashSet<int>();
		foreach (var slot in playerSnapshot.ToolSlots)
		{
			if (slot.ToolTypeId != -1)
				uniqueEquipmentTypeIds.Add(slot.ToolTypeId);
		}
        foreach (var slot in playerSnapshot.GearSlots)
        {
            if (slot.ToolTypeId != -1)
                uniqueEquipmentTypeIds.Add(slot.ToolTypeId);
        }
        foreach (var slot in playerSnapshot.EquipmentSlots)
        {
            if (slot.ToolTypeId != -1)
                uniqueEquipmentTypeIds.Add(slot.ToolTypeId);
        }
		EquipmentTypeIdLookupTable = new Dictionary<int, string>();
		foreach (var toolTypeId in uniqueEquipmentTypeIds)
		{
			var toolType = Data.ToolTypes.Get(toolTypeId);
			if (toolType != null)
				EquipmentTypeIdLookupTable[toolTypeId] = (toolType as ToolType).Name;
		}

        ToolSlots = new SaveData_ToolSlot[8];
		for (int i = 0; i < ToolSlots.Length; i++)
		{
			if (i >= playerSnapshot.ToolSlots.Length)
				ToolSlots[i] = new SaveData_ToolSlot();
			else
				ToolSlots[i] = new SaveData_ToolSlot(playerSnapshot.ToolSlots[i]);
		}

		GearSlots = new SaveData_ToolSlot[3];
		for (int i = 0; i < GearSlots.Length; i++)
		{
			if (i >= playerSnapshot.GearSlots.Length)
				GearSlots[i] = new SaveData_ToolSlot();
			else
				GearSlots[i] = new SaveData_ToolSlot(playerSnapshot.GearSlots[i]);
		}
		EquipmentSlots = new SaveData_ToolSlot[32];
		for (int i = 0; i < EquipmentSlots.Length; i++)
		{
			if (i >= playerSnapshot.EquipmentSlots.Length)
				EquipmentSlots[i] = new SaveData_ToolSlot();
			else
				EquipmentSlots[i] = new SaveData_ToolSlot(playerSnapshot.EquipmentSlots[i]);
		}
		// Field initializers do not create these, so they are null here and get every known
		// upgrade at level 0 and undiscovered.
		if (UpgradeLevels == null)
		{
			UpgradeLevels = new Dictionary<string, int>();
			// for consistent behavior, add all upgrades, 0 level
			foreach (var upgradeName in Upgrades.AllUpgradeNames)
				UpgradeLevels.Add(upgradeName, 0);
		}
		if (UpgradeDiscovery == null)
		{
			UpgradeDiscovery = new Dictionary<string, bool>();
			// for consistent behavior, add all upgrades, false discovered
			foreach (var upgradeName in Upgrades.AllUpgradeNames)
				UpgradeDiscovery.Add(upgradeName, false);
		}
		if (Achievements == null)
			Achievements = new List<string>();
		if (UnlockedMusicTracks == null)
			UnlockedMusicTracks = new List<string>();
		if (DiscoveredRecipes == null)
			DiscoveredRecipes = new List<string>();


		if (Avatars.LocalAvatar != null)
		{
			IsJetpackOn = Avatars.LocalAvatar.CurrentJetpackMode == JetpackMode.Hover;
			IsHelmetOn = Avatars.LocalAvatar.IsHelmetOn;
			IsRadResistOn = Avatars.LocalAvatar.IsWearingRadSuit;
			IsFlashlightOn = InputManager.IsFlashlightOn;
			IsCompassOn = InputManager.IsCompassOn;
			CurrentVisionMode = Gameplay.CurrentVisionMode;
		}
		Version = Consts.VersionName;
	}
}
