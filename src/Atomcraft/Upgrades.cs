/*
 * Builds and serves a registry of purchasable upgrades keyed by name. Each upgrade holds an
 * ordered list of per-level entries, and each entry carries localisation keys, an icon, a table
 * from material id to amount, and a tool type id. Init must run before any lookup, because it
 * fills the private dictionary that GetUpgrade and AllUpgradeNames read; until then both see an
 * empty registry and GetUpgrade returns null for every name. Init also fills two parallel tables
 * that map an upgrade key to a tool, one by numeric id and one by tool name. Material and tool
 * names are turned into ids by Materials and Data.ToolTypes while Init runs, and those numbers are
 * stored rather than looked up again later.
 */
using System.Collections.Generic;
using Godot;

namespace Atomcraft;

/// <summary>
/// All members are static, so every caller shares one registry and one pair of restoration tables.
/// The string constants below are the only keys Init writes, and each of them receives exactly one
/// entry.
/// </summary>
public static class Upgrades
{
	/// <summary>
	/// The dictionary key is the string value, not the constant's name: this entry is stored under
	/// "PixelCraftingTab", so a key spelled from the constant name will not be found by GetUpgrade.
	/// </summary>
	public const string MATERIAL_CRAFTING_TAB = "PixelCraftingTab";
	public const string MATERIAL_CATEGORY_MOVEMENT = "MaterialCategoryMovement";
	public const string MATERIAL_CATEGORY_TEMPERATURE = "MaterialCategoryTemperature";
	public const string MATERIAL_CATEGORY_FILTERS = "MaterialCategoryFilters";
	public const string MATERIAL_CATEGORY_ELECTRONICS = "MaterialCategoryElectronics";
	public const string MATERIAL_CATEGORY_COMPUTERS = "MaterialCategoryComputers";
	public const string MATERIAL_CATEGORY_LASERS = "MaterialCategoryLasers";
	public const string MATERIAL_CATEGORY_EXPERIMENTAL = "MaterialCategoryExperimental";
	public const string MATERIAL_GUIDE = "MaterialGuide";
	public const string REACTION_PIN = "ReactionPin";
	/// <summary>
	/// This value contains a space and is also passed straight to Data.ToolTypes.GetIDFromName in
	/// Init, so it is both the registry key and the tool name. Renaming it changes both at once, as
	/// with the other keys Init reuses as tool names, such as Gravity Glove, Morph Hammer, Mega
	/// Crowbar and Particle Accelerator.
	/// </summary>
	public const string ARTIFACT_DETECTOR = "Artifact Detector";
	public const string HAMMER = "Hammer";
	/// <summary>
	/// Here the registry key "BlenderGun" and the tool name differ. Init looks the tool up with the
	/// separate literal "Blender Gun", and only the restoration tables link the two strings.
	/// </summary>
	public const string BLENDER_GUN = "BlenderGun";
	public const string CROWBAR = "Crowbar";
	public const string ELECTROLYZER = "Electrolyzer";
	public const string FIRESTARTER = "Firestarter";
	/// <summary>
	/// As with the blender gun, the key "FarmersGlove" differs from the tool name "Farmer's Glove"
	/// that Init passes to the tool lookup.
	/// </summary>
	public const string FARMERS_GLOVE = "FarmersGlove";
	public const string WRENCH = "Wrench";
	public const string COOKING_TAB = "Cooking";
	public const string DRILL = "Drill";
	/// <summary>
	/// This is a separate registry entry from DRILL, with its own three-level cost list, so
	/// progress in one list does not index into the other.
	/// </summary>
	public const string DRILL_SPEED = "DrillSpeed";
	public const string MAP = "Map";
	public const string REMOTE_CONTROL = "RemoteControl";
	public const string THERMOMETER = "Thermometer";
	public const string HEAT_VISION = "HeatVision";
	public const string GEIGER_COUNTER = "GeigerCounter";
	public const string FLASHLIGHT = "Flashlight";
	public const string COMPASS = "Compass";
	public const string TOOL_BELT = "ToolBelt";
	public const string MATERIAL_BELT = "MaterialBelt";
	public const string TELEPORTATION_BELT = "TeleportationBelt";
	public const string GRAVITY_GLOVE = "Gravity Glove";
	public const string MORPH_HAMMER = "Morph Hammer";
	public const string TELEDRILL = "Teledrill";
	public const string MEGA_CROWBAR = "Mega Crowbar";
	public const string TELEPORTER = "Teleporter";
	public const string HELMET = "Helmet";
	public const string GLOVES = "Gloves";
	public const string HEAT_RESIST = "HeatResist";
	public const string TOXIN_RESIST = "ToxinResist";
	public const string RADIATION_RESIST = "RadiationResist";
	public const string JETPACK = "Jetpack";
	public const string JETPACK_SPEED = "JetpackSpeed";
	public const string BACKPACK = "Backpack";
	public const string HEALTH_REGEN = "HealthRegen";
	public const string LASER_WIDTH = "LaserWidth";
	public const string LASER_STRENGTH = "LaserStrength";
	/// <summary>
	/// The stored key is "LaserRecharge", while the localisation keys Init gives this entry use the
	/// ELECTRIC_RECHARGE spelling. Code that builds the key from text must use this value.
	/// </summary>
	public const string ELECTRIC_RECHARGE = "LaserRecharge";
	public const string ROCKET_LAUNCHER = "RocketLauncher";
	public const string NUKE_LAUNCHER = "NukeLauncher";
	/// <summary>
	/// ROCKET and NUKE are upgrade lists of their own, separate from ROCKET_LAUNCHER and
	/// NUKE_LAUNCHER, and unlike the launchers they get no tool id and no restoration rows in Init.
	/// </summary>
	public const string ROCKET = "Rocket";
	public const string NUKE = "Nuke";
	public const string STAMP = "Stamp";
	public const string BLUEPRINT = "Blueprint";
	public const string CHISEL = "Chisel";
	public const string PARTICLE_ACCELERATOR = "Particle Accelerator";
	public const string ELECTRIC_CAPACITY = "ElectricCapacity";
	public const string MEASURING_TAPE = "MeasuringTape";
	public const string WALK_THROUGH_WALLS_BOOTS = "WalkThroughWallsBoots";
	public const string FREEZE_RAY = "FreezeRay";
	/// <summary>
	/// Every HELP_ constant gets a registry entry in Init, but only some of them are also listed in
	/// AllHelpUpgradeNames below.
	/// </summary>
	public const string HELP_BASICS = "Help_Basics";
	public const string HELP_FORGE_DESIGN = "Help_ForgeDesign";
	public const string HELP_SIMPLE_FOOD = "Help_SimpleFood";
	public const string HELP_SOURCE_ORES = "Help_SourceOres";
	public const string HELP_CROPS = "Help_Crops";
	public const string HELP_ANIMALS = "Help_Animals";
	public const string HELP_PIXEL_CRAFTING = "Help_PixelCrafting";
	public const string HELP_SIMPLE_WIRING = "Help_SimpleWiring";
	public const string HELP_BLENDING = "Help_Blending";
	public const string HELP_ADVANCED_SMELTING = "Help_AdvancedSmelting";
	public const string HELP_FUELS = "Help_Fuels";
	public const string HELP_NUCLEAR = "Help_Nuclear";
	public const string HELP_BREWING = "Help_Brewing";
	public const string HELP_BAKING = "Help_Baking";
	public const string HELP_CAKE = "Help_Cake";
	public const string HELP_COOKING = "Help_Cooking";
	public const string HELP_ADVANCED_WIRING = "Help_AdvancedWiring";
	public const string HELP_COMPUTING = "Help_Computing";
	public const string HELP_EXPLOSIVES = "Help_Explosives";
	public const string HELP_RECLAMATION = "Help_Reclamation";
	public const string HELP_PETROCHEMISTRY = "Help_Petrochemistry";
	public const string HELP_PARTICLEPHYSICS = "Help_ParticlePhysics";
	public const string HELP_MISC_ENDGAME = "Help_MiscEndgame";

	/// <summary>
	/// This list is filled by its static initializer, not by Init, so it holds names before Init
	/// has registered any upgrades. It holds 12 of the 23 HELP_ keys, in its own order (for
	/// example, advanced smelting comes third and reclamation fourth). The setter is private, but
	/// the List itself is mutable through the getter, so any caller can add or remove items and
	/// every other reader sees the change.
	/// </summary>
	public static List<string> AllHelpUpgradeNames { get; private set; } =
	[
		HELP_BASICS,
		HELP_FORGE_DESIGN,
		HELP_ADVANCED_SMELTING,
		HELP_RECLAMATION,
		HELP_SIMPLE_FOOD,
		HELP_SOURCE_ORES,
		HELP_CROPS,
		HELP_BREWING,
		HELP_BAKING,
		HELP_ANIMALS,
		HELP_NUCLEAR,
		HELP_PIXEL_CRAFTING
	];
	/// <summary>
	/// Each read copies the registry's current keys into a new List. A caller can therefore change
	/// the result without touching the registry, but each access allocates a new list, and a copy
	/// taken before Init stays empty.
	/// </summary>
	public static List<string> AllUpgradeNames => new(AllUpgrades.Keys);
	/// <summary>
	/// Only Init writes this store, through the indexer, so calling Init a second time replaces
	/// each entry with a new Upgrade instead of throwing on a duplicate key. Upgrade references
	/// that callers obtained earlier keep pointing at the old objects.
	/// </summary>
	private static Dictionary<string, Upgrade> AllUpgrades = [];
	/// <summary>
	/// Maps an upgrade key to the tool type id that GetIDFromName returned during Init; the int is
	/// stored, not looked up again. Rows exist only where Init writes them. DRILL has a row
	/// although its cost entries carry -1, while ARTIFACT_DETECTOR has a tool id on its cost entry
	/// but no row here. The field is public and writable by any caller.
	/// </summary>
	public static Dictionary<string, int> ToolRestorationLookupTable = [];
	/// <summary>
	/// Uses the same keys as the id table above but stores the tool name. For each key, the id
	/// above is GetIDFromName of the name here at Init time. For example, the key "BlenderGun" maps
	/// to "Blender Gun" here and to GetIDFromName("Blender Gun") above. A new tool upgrade needs
	/// both rows written under the same key.
	/// </summary>
	public static Dictionary<string, string> ToolRestorationLookupTable_V2 = [];

	/// <summary>
	/// Returns the stored Upgrade itself, so any change a caller makes to its fields is seen by
	/// every later lookup. When the key is not found it logs through GD.PrintErr and returns null,
	/// and callers must check for that. A null name makes TryGetValue throw ArgumentNullException
	/// before the log line is reached.
	/// </summary>
	public static Upgrade GetUpgrade(string name)
	{
		// The dictionary uses the default string comparer, which is case-sensitive and ordinal, so
		// "hammer" does not match the key "Hammer".
		if (AllUpgrades.TryGetValue(name, out Upgrade value))
		{
			return value;
		}
		// The message includes the requested name, so a misspelled key shows up in the Godot
		// output while execution goes on.
		GD.PrintErr("Upgrade not found: " + name);
		return null;
	}

	/// <summary>
	/// Registers every upgrade and, for tool upgrades, writes their restoration rows right after
	/// the registry entry. Nothing is cleared first: keys written again are overwritten, and rows
	/// that other code added under different keys in the public tables stay. Every texture load,
	/// material lookup and tool lookup happens here, so the Materials and Data.ToolTypes lookups
	/// must already recognise these names when Init runs.
	/// </summary>
	public static void Init()
	{
		// Every block sets Name to the same constant it uses as the dictionary key. Keeping the
		// two identical means GetUpgrade(upgrade.Name) always finds the upgrade again.
		AllUpgrades[MAP] = new Upgrade
		{
			Name = MAP,
			UpgradeCosts =
			[
				new()
				{
					// Costs maps a material type id to the amount one level needs. The collection
					// initializer calls Add, so listing the same material twice in one entry, or
					// two names that ToMaterialTypeId turns into the same id, throws
					// ArgumentException during Init. ToolTypeId here is -1, not an id from
					// Data.ToolTypes.
					TooltipLocId = "UPGRADE_MAP",
					LocIdDescription = "UPGRADE_MAP_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/material_category_movement.png"),
					Costs = new() { { Materials.ToMaterialTypeId("Silicon"), 64 } },
					ToolTypeId = -1
				}
			]
		};
		// This icon path is shared by MAP, MATERIAL_GUIDE, REACTION_PIN, MATERIAL_CRAFTING_TAB and
		// MATERIAL_CATEGORY_MOVEMENT, so replacing that file changes all five.
		AllUpgrades[MATERIAL_GUIDE] = new Upgrade
		{
			Name = MATERIAL_GUIDE,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_MATERIAL_GUIDE",
					LocIdDescription = "UPGRADE_MATERIAL_GUIDE_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/material_category_movement.png"),
					Costs = new() { { Materials.ToMaterialTypeId("Wood"), 16 }, { Materials.ToMaterialTypeId("Carbon"), 16 } },
					ToolTypeId = -1
				}
			]
		};
		// A single level with a single material: 64 Aluminum.
		AllUpgrades[REACTION_PIN] = new Upgrade
		{
			Name = REACTION_PIN,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_REACTION_PIN",
					LocIdDescription = "UPGRADE_REACTION_PIN_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/material_category_movement.png"),
					Costs = new() { { Materials.ToMaterialTypeId("Aluminum"), 64 } },
					ToolTypeId = -1
				}
			]
		};
		// Registered under "PixelCraftingTab"; three materials at 32 each, 96 units in all.
		AllUpgrades[MATERIAL_CRAFTING_TAB] = new Upgrade
		{
			Name = MATERIAL_CRAFTING_TAB,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_MATERIAL_CRAFTING_TAB",
					LocIdDescription = "UPGRADE_MATERIAL_CRAFTING_TAB_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/material_category_movement.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Steel"), 32 },
						{ Materials.ToMaterialTypeId("Wood"), 32 },
						{ Materials.ToMaterialTypeId("Carbon"), 32 }
					},
					ToolTypeId = -1
				}
			]
		};
		// The category blocks from here through MATERIAL_CATEGORY_EXPERIMENTAL mostly ask 64, 32
		// and 16 of three materials. Movement (64, 16, 8) and Lasers (16, 32, 16) are the
		// exceptions.
		AllUpgrades[MATERIAL_CATEGORY_MOVEMENT] = new Upgrade
		{
			Name = MATERIAL_CATEGORY_MOVEMENT,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_MATERIAL_CATEGORY_MOVEMENT",
					LocIdDescription = "UPGRADE_MATERIAL_CATEGORY_MOVEMENT_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/material_category_movement.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Iron"), 64 },
						{ Materials.ToMaterialTypeId("Lithium"), 16 },
						{ Materials.ToMaterialTypeId("Titanium"), 8 }
					},
					ToolTypeId = -1
				}
			]
		};
		// The first category with an icon of its own instead of the movement icon.
		AllUpgrades[MATERIAL_CATEGORY_TEMPERATURE] = new Upgrade
		{
			Name = MATERIAL_CATEGORY_TEMPERATURE,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_MATERIAL_CATEGORY_TEMPERATURE",
					LocIdDescription = "UPGRADE_MATERIAL_CATEGORY_TEMPERATURE_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/material_category_temperature.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Nickel"), 64 },
						{ Materials.ToMaterialTypeId("Bismuth"), 32 },
						{ Materials.ToMaterialTypeId("Chromium"), 16 }
					},
					ToolTypeId = -1
				}
			]
		};
		// Material names with spaces, such as "Hydrogen Gas" and "Sulfuric Acid", are passed to
		// ToMaterialTypeId exactly as written, so they must match the material table's names
		// character for character.
		AllUpgrades[MATERIAL_CATEGORY_FILTERS] = new Upgrade
		{
			Name = MATERIAL_CATEGORY_FILTERS,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_MATERIAL_CATEGORY_FILTERS",
					LocIdDescription = "UPGRADE_MATERIAL_CATEGORY_FILTERS_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/material_category_filters.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Carbon"), 64 },
						{ Materials.ToMaterialTypeId("Hydrogen Gas"), 32 },
						{ Materials.ToMaterialTypeId("Sulfuric Acid"), 16 }
					},
					ToolTypeId = -1
				}
			]
		};
		// The costs here are 64 Copper, 32 Zinc and 16 Silicon, 112 units in total.
		AllUpgrades[MATERIAL_CATEGORY_ELECTRONICS] = new Upgrade
		{
			Name = MATERIAL_CATEGORY_ELECTRONICS,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_MATERIAL_CATEGORY_ELECTRONICS",
					LocIdDescription = "UPGRADE_MATERIAL_CATEGORY_ELECTRONICS_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/material_category_electronics.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Copper"), 64 },
						{ Materials.ToMaterialTypeId("Zinc"), 32 },
						{ Materials.ToMaterialTypeId("Silicon"), 16 }
					},
					ToolTypeId = -1
				}
			]
		};
		// This cost table (64 Silicon, 32 Germanium, 16 Arsenic) is repeated for
		// ARTIFACT_DETECTOR, but the two are separate dictionaries, so editing one leaves the
		// other unchanged.
		AllUpgrades[MATERIAL_CATEGORY_COMPUTERS] = new Upgrade
		{
			Name = MATERIAL_CATEGORY_COMPUTERS,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_MATERIAL_CATEGORY_COMPUTERS",
					LocIdDescription = "UPGRADE_MATERIAL_CATEGORY_COMPUTERS_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/material_category_computers.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Silicon"), 64 },
						{ Materials.ToMaterialTypeId("Germanium"), 32 },
						{ Materials.ToMaterialTypeId("Arsenic"), 16 }
					},
					ToolTypeId = -1
				}
			]
		};
		// This entry reuses the computers icon rather than a lasers image, as
		// MATERIAL_CATEGORY_EXPERIMENTAL does below.
		AllUpgrades[MATERIAL_CATEGORY_LASERS] = new Upgrade
		{
			Name = MATERIAL_CATEGORY_LASERS,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_MATERIAL_CATEGORY_LASERS",
					LocIdDescription = "UPGRADE_MATERIAL_CATEGORY_LASERS_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/material_category_computers.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Ruby"), 16 },
						{ Materials.ToMaterialTypeId("Copper"), 32 },
						{ Materials.ToMaterialTypeId("Germanium"), 16 }
					},
					ToolTypeId = -1
				}
			]
		};
		// Its localisation keys use the CRAFTABLE_CATEGORY_EXTRA_ prefix instead of UPGRADE_, so a
		// search for UPGRADE_ keys will not find this entry's text.
		AllUpgrades[MATERIAL_CATEGORY_EXPERIMENTAL] = new Upgrade
		{
			Name = MATERIAL_CATEGORY_EXPERIMENTAL,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "CRAFTABLE_CATEGORY_EXTRA_TITLE",
					LocIdDescription = "CRAFTABLE_CATEGORY_EXTRA_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/material_category_computers.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Iridium"), 64 },
						{ Materials.ToMaterialTypeId("Carbon"), 32 },
						{ Materials.ToMaterialTypeId("Glass"), 16 }
					},
					ToolTypeId = -1
				}
			]
		};
		// The first entry whose ToolTypeId comes from the tool lookup; the spaced key string
		// itself is the tool name. Unlike the tool entries that follow, no restoration rows are
		// written after this block.
		AllUpgrades[ARTIFACT_DETECTOR] = new Upgrade
		{
			Name = ARTIFACT_DETECTOR,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_ARTIFACT_DETECTOR",
					LocIdDescription = "UPGRADE_ARTIFACT_DETECTOR_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_artifact_detector.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Silicon"), 64 },
						{ Materials.ToMaterialTypeId("Germanium"), 32 },
						{ Materials.ToMaterialTypeId("Arsenic"), 16 }
					},
					ToolTypeId = Data.ToolTypes.GetIDFromName(ARTIFACT_DETECTOR)
				}
			]
		};
		// The hammer's single level costs 64 Iron. The two rows after this block register it for
		// tool restoration.
		AllUpgrades[HAMMER] = new Upgrade
		{
			Name = HAMMER,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HAMMER_LEVEL_1",
					LocIdDescription = "UPGRADE_HAMMER_LEVEL_1_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_hammer_upgrade.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Iron"), 64 }
					},
					ToolTypeId = Data.ToolTypes.GetIDFromName(HAMMER)
				}
			]
		};
		// GetIDFromName is called again instead of reusing the cost entry's ToolTypeId. Both calls
		// pass the same name, so they agree as long as the tool table does not change while Init
		// runs.
		ToolRestorationLookupTable[HAMMER] = Data.ToolTypes.GetIDFromName(HAMMER);
		ToolRestorationLookupTable_V2[HAMMER] = HAMMER;
		// A single level costing 64 Platinum, followed by its pair of restoration rows.
		AllUpgrades[WRENCH] = new Upgrade
		{
			Name = WRENCH,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_WRENCH_LEVEL_1",
					LocIdDescription = "UPGRADE_WRENCH_LEVEL_1_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_wrench_upgrade.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Platinum"), 64 }
					},
					ToolTypeId = Data.ToolTypes.GetIDFromName(WRENCH)
				}
			]
		};
		ToolRestorationLookupTable[WRENCH] = Data.ToolTypes.GetIDFromName(WRENCH);
		ToolRestorationLookupTable_V2[WRENCH] = WRENCH;
		// The literal "Blender Gun" appears three times, in the cost entry and in both restoration
		// rows, and all three must change together to keep the id and the name table consistent.
		// The cost is 100 Strontium and 100 Steel.
		AllUpgrades[BLENDER_GUN] = new Upgrade
		{
			Name = BLENDER_GUN,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_BLENDER_GUN_LEVEL_1",
					LocIdDescription = "UPGRADE_BLENDER_GUN_LEVEL_1_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_blender_gun.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Strontium"), 100 },
						{ Materials.ToMaterialTypeId("Steel"), 100 }
					},
					ToolTypeId = Data.ToolTypes.GetIDFromName("Blender Gun")
				}
			]
		};
		ToolRestorationLookupTable[BLENDER_GUN] = Data.ToolTypes.GetIDFromName("Blender Gun");
		ToolRestorationLookupTable_V2[BLENDER_GUN] = "Blender Gun";
		// The tooltip key carries _LEVEL_1 but the description key does not, so the two key sets
		// for this entry follow different patterns.
		AllUpgrades[CROWBAR] = new Upgrade
		{
			Name = CROWBAR,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_CROWBAR_LEVEL_1",
					LocIdDescription = "UPGRADE_CROWBAR_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_crowbar_upgrade.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Iron"), 100 }
					},
					ToolTypeId = Data.ToolTypes.GetIDFromName(CROWBAR)
				}
			]
		};
		ToolRestorationLookupTable[CROWBAR] = Data.ToolTypes.GetIDFromName(CROWBAR);
		ToolRestorationLookupTable_V2[CROWBAR] = CROWBAR;
		// Its own key, tool and restoration rows, independent of CROWBAR. The cost is 100 Tungsten
		// and 50 Californium.
		AllUpgrades[MEGA_CROWBAR] = new Upgrade
		{
			Name = MEGA_CROWBAR,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_MEGA_CROWBAR",
					LocIdDescription = "UPGRADE_MEGA_CROWBAR_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_mega_crowbar.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Tungsten"), 100 },
						{ Materials.ToMaterialTypeId("Californium"), 50 }
					},
					ToolTypeId = Data.ToolTypes.GetIDFromName(MEGA_CROWBAR)
				}
			]
		};
		ToolRestorationLookupTable[MEGA_CROWBAR] = Data.ToolTypes.GetIDFromName(MEGA_CROWBAR);
		ToolRestorationLookupTable_V2[MEGA_CROWBAR] = MEGA_CROWBAR;
		// The cost is 50 Pyrite and 50 Flint, and the key doubles as the tool name.
		AllUpgrades[FIRESTARTER] = new Upgrade
		{
			Name = FIRESTARTER,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_FIRESTARTER_LEVEL_1",
					LocIdDescription = "UPGRADE_FIRESTARTER_LEVEL_1_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_firestarter_upgrade.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Pyrite"), 50 },
						{ Materials.ToMaterialTypeId("Flint"), 50 }
					},
					ToolTypeId = Data.ToolTypes.GetIDFromName(FIRESTARTER)
				}
			]
		};
		ToolRestorationLookupTable[FIRESTARTER] = Data.ToolTypes.GetIDFromName(FIRESTARTER);
		ToolRestorationLookupTable_V2[FIRESTARTER] = FIRESTARTER;
		// The tool name "Farmer's Glove", apostrophe included, is written out three times, in the
		// cost entry and in both restoration rows.
		AllUpgrades[FARMERS_GLOVE] = new Upgrade
		{
			Name = FARMERS_GLOVE,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_FARMERS_GLOVE_LEVEL_1",
					LocIdDescription = "UPGRADE_FARMERS_GLOVE_LEVEL_1_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_farmers_glove.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Fiber"), 100 }
					},
					ToolTypeId = Data.ToolTypes.GetIDFromName("Farmer's Glove")
				}
			]
		};
		ToolRestorationLookupTable[FARMERS_GLOVE] = Data.ToolTypes.GetIDFromName("Farmer's Glove");
		ToolRestorationLookupTable_V2[FARMERS_GLOVE] = "Farmer's Glove";
		// No tool id. The cost table of one Nuts and one Berry matches HELP_SIMPLE_FOOD, in a
		// separate dictionary.
		AllUpgrades[COOKING_TAB] = new Upgrade
		{
			Name = COOKING_TAB,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_COOKING_TAB",
					LocIdDescription = "UPGRADE_COOKING_TAB_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/UI/tab_icon_fork_and_knife.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Nuts"), 1 },
						{ Materials.ToMaterialTypeId("Berry"), 1 }
					},
					ToolTypeId = -1
				}
			]
		};
		// The cost is 100 Silver and 100 Gold, and the key "Electrolyzer" is also the tool name.
		AllUpgrades[ELECTROLYZER] = new Upgrade
		{
			Name = ELECTROLYZER,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_ELECTROLYZER_LEVEL_1",
					LocIdDescription = "UPGRADE_ELECTROLYZER_LEVEL_1_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_electrolyzer_upgrade.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Silver"), 100 },
						{ Materials.ToMaterialTypeId("Gold"), 100 }
					},
					ToolTypeId = Data.ToolTypes.GetIDFromName(ELECTROLYZER)
				}
			]
		};
		ToolRestorationLookupTable[ELECTROLYZER] = Data.ToolTypes.GetIDFromName(ELECTROLYZER);
		ToolRestorationLookupTable_V2[ELECTROLYZER] = ELECTROLYZER;
		// The key "RemoteControl" differs from the tool name "Remote Control", and the restoration
		// rows record that mapping.
		AllUpgrades[REMOTE_CONTROL] = new Upgrade
		{
			Name = REMOTE_CONTROL,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_REMOTE_CONTROL_LEVEL_1",
					LocIdDescription = "UPGRADE_REMOTE_CONTROL_LEVEL_1_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_remote_control_upgrade.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Silicon"), 100 },
						{ Materials.ToMaterialTypeId("Copper"), 100 }
					},
					ToolTypeId = Data.ToolTypes.GetIDFromName("Remote Control")
				}
			]
		};
		ToolRestorationLookupTable[REMOTE_CONTROL] = Data.ToolTypes.GetIDFromName("Remote Control");
		ToolRestorationLookupTable_V2[REMOTE_CONTROL] = "Remote Control";
		// Three materials at 100 each, 300 units for its single level.
		AllUpgrades[TELEPORTATION_BELT] = new Upgrade
		{
			Name = TELEPORTATION_BELT,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_TELEPORTATION_BELT_LEVEL_1",
					LocIdDescription = "UPGRADE_TELEPORTATION_BELT_LEVEL_1_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_teleportation_belt.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Titanium"), 100 },
						{ Materials.ToMaterialTypeId("Iridium"), 100 },
						{ Materials.ToMaterialTypeId("Osmium"), 100 }
					},
					ToolTypeId = Data.ToolTypes.GetIDFromName(TELEPORTATION_BELT)
				}
			]
		};
		ToolRestorationLookupTable[TELEPORTATION_BELT] = Data.ToolTypes.GetIDFromName(TELEPORTATION_BELT);
		ToolRestorationLookupTable_V2[TELEPORTATION_BELT] = TELEPORTATION_BELT;
		// The cost is 10 each of three materials, 30 units in total.
		AllUpgrades[TELEPORTER] = new Upgrade
		{
			Name = TELEPORTER,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_TELEPORTER",
					LocIdDescription = "UPGRADE_TELEPORTER_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_teleporter.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Livermorium"), 10 },
						{ Materials.ToMaterialTypeId("Tennessine"), 10 },
						{ Materials.ToMaterialTypeId("Oganesson"), 10 }
					},
					ToolTypeId = Data.ToolTypes.GetIDFromName(TELEPORTER)
				}
			]
		};
		ToolRestorationLookupTable[TELEPORTER] = Data.ToolTypes.GetIDFromName(TELEPORTER);
		ToolRestorationLookupTable_V2[TELEPORTER] = TELEPORTER;
		// The gravity glove, morph hammer and teledrill blocks each ask 100 of one material and 10
		// of another, and each writes restoration rows under its spaced or plain key.
		AllUpgrades[GRAVITY_GLOVE] = new Upgrade
		{
			Name = GRAVITY_GLOVE,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_GRAVITY_GLOVE",
					LocIdDescription = "UPGRADE_GRAVITY_GLOVE_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_gravity_glove.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Holmium"), 100 },
						{ Materials.ToMaterialTypeId("Americium"), 10 }
					},
					ToolTypeId = Data.ToolTypes.GetIDFromName(GRAVITY_GLOVE)
				}
			]
		};
		ToolRestorationLookupTable[GRAVITY_GLOVE] = Data.ToolTypes.GetIDFromName(GRAVITY_GLOVE);
		ToolRestorationLookupTable_V2[GRAVITY_GLOVE] = GRAVITY_GLOVE;
		AllUpgrades[MORPH_HAMMER] = new Upgrade
		{
			Name = MORPH_HAMMER,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_MORPH_HAMMER",
					LocIdDescription = "UPGRADE_MORPH_HAMMER_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_morph_hammer.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Zirconium"), 100 },
						{ Materials.ToMaterialTypeId("Curium"), 10 }
					},
					ToolTypeId = Data.ToolTypes.GetIDFromName(MORPH_HAMMER)
				}
			]
		};
		ToolRestorationLookupTable[MORPH_HAMMER] = Data.ToolTypes.GetIDFromName(MORPH_HAMMER);
		ToolRestorationLookupTable_V2[MORPH_HAMMER] = MORPH_HAMMER;
		// The cost is 100 Palladium and 10 Berkelium.
		AllUpgrades[TELEDRILL] = new Upgrade
		{
			Name = TELEDRILL,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_TELEDRILL",
					LocIdDescription = "UPGRADE_TELEDRILL_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_teledrill.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Palladium"), 100 },
						{ Materials.ToMaterialTypeId("Berkelium"), 10 }
					},
					ToolTypeId = Data.ToolTypes.GetIDFromName(TELEDRILL)
				}
			]
		};
		ToolRestorationLookupTable[TELEDRILL] = Data.ToolTypes.GetIDFromName(TELEDRILL);
		ToolRestorationLookupTable_V2[TELEDRILL] = TELEDRILL;
		// The icon file name does not follow the key, so the icon path cannot be built from the
		// upgrade name.
		AllUpgrades[WALK_THROUGH_WALLS_BOOTS] = new Upgrade
		{
			Name = WALK_THROUGH_WALLS_BOOTS,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_WALK_THROUGH_WALLS_BOOTS",
					LocIdDescription = "UPGRADE_WALK_THROUGH_WALLS_BOOTS_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_boots_basewalker.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Ectoplasm"), 100 },
						{ Materials.ToMaterialTypeId("Titanium"), 100 }
					},
					ToolTypeId = Data.ToolTypes.GetIDFromName(WALK_THROUGH_WALLS_BOOTS)
				}
			]
		};
		ToolRestorationLookupTable[WALK_THROUGH_WALLS_BOOTS] = Data.ToolTypes.GetIDFromName(WALK_THROUGH_WALLS_BOOTS);
		ToolRestorationLookupTable_V2[WALK_THROUGH_WALLS_BOOTS] = WALK_THROUGH_WALLS_BOOTS;
		// Eight level entries. Index i has tooltip key UPGRADE_DRILL_LEVEL_(i+3) and icon
		// icon_drill_level_(i+3): index 0 is level 3 and index 7 is level 10. Each entry costs 64
		// of one material, and every entry's ToolTypeId is -1.
		AllUpgrades[DRILL] = new Upgrade
		{
			Name = DRILL,
			UpgradeCosts =
			[
				new()
				{
					// IsFullGameOnly is set to true on the entries at indices 4 to 7 (LEVEL_7 to
					// LEVEL_10); the first four leave it at the type's default.
					TooltipLocId = "UPGRADE_DRILL_LEVEL_3",
					LocIdDescription = "UPGRADE_DRILL_LEVEL_3_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_drill_level_3.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Copper"), 64 }
					},
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_DRILL_LEVEL_4",
					LocIdDescription = "UPGRADE_DRILL_LEVEL_4_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_drill_level_4.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Iron"), 64 }
					},
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_DRILL_LEVEL_5",
					LocIdDescription = "UPGRADE_DRILL_LEVEL_5_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_drill_level_5.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Steel"), 64 }
					},
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_DRILL_LEVEL_6",
					LocIdDescription = "UPGRADE_DRILL_LEVEL_6_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_drill_level_6.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Cobalt Steel"), 64 }
					},
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_DRILL_LEVEL_7",
					LocIdDescription = "UPGRADE_DRILL_LEVEL_7_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_drill_level_7.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Vanadium Carbide Steel"), 64 }
					},
					IsFullGameOnly = true,
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_DRILL_LEVEL_8",
					LocIdDescription = "UPGRADE_DRILL_LEVEL_8_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_drill_level_8.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Tungsten Carbide"), 64 }
					},
					IsFullGameOnly = true,
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_DRILL_LEVEL_9",
					LocIdDescription = "UPGRADE_DRILL_LEVEL_9_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_drill_level_9.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Silicon Carbide"), 64 }
					},
					IsFullGameOnly = true,
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_DRILL_LEVEL_10",
					LocIdDescription = "UPGRADE_DRILL_LEVEL_10_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_drill_level_10.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Diamond"), 64 }
					},
					IsFullGameOnly = true,
					ToolTypeId = -1
				}
			]
		};
		// The drill gets restoration rows even though none of its cost entries carries a tool id,
		// so its tool id is recorded only in these two tables.
		ToolRestorationLookupTable[DRILL] = Data.ToolTypes.GetIDFromName(DRILL);
		ToolRestorationLookupTable_V2[DRILL] = DRILL;
		// Three levels, each asking 100 of two materials. The blank line inside the first Costs
		// initializer has no effect.
		AllUpgrades[DRILL_SPEED] = new Upgrade
		{
			Name = DRILL_SPEED,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_DRILL_SPEED_LEVEL_1",
					LocIdDescription = "UPGRADE_DRILL_SPEED_LEVEL_1_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_drill_speed_level_1.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Nickel"), 100 },
						{ Materials.ToMaterialTypeId("Bronze"), 100 }

					},
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_DRILL_SPEED_LEVEL_2",
					LocIdDescription = "UPGRADE_DRILL_SPEED_LEVEL_2_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_drill_speed_level_2.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Osmium"), 100 },
						{ Materials.ToMaterialTypeId("Palladium"), 100 }
					},
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_DRILL_SPEED_LEVEL_3",
					LocIdDescription = "UPGRADE_DRILL_SPEED_LEVEL_3_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_drill_speed_level_3.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Beryllium"), 100 },
						{ Materials.ToMaterialTypeId("Praseodymium"), 100 }
					},
					ToolTypeId = -1
				}
			]
		};
		// The cost is 32 Mercury and 32 Glass, for one level with no tool.
		AllUpgrades[THERMOMETER] = new Upgrade
		{
			Name = THERMOMETER,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_THERMOMETER",
					LocIdDescription = "UPGRADE_THERMOMETER_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_thermometer.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Mercury"), 32 },
						{ Materials.ToMaterialTypeId("Glass"), 32 }
					},
					ToolTypeId = -1
				}
			]
		};
		// The cost is 32 Germanium, 32 Vanadium Pentoxide and 64 Silicon, 128 units in total.
		AllUpgrades[HEAT_VISION] = new Upgrade
		{
			Name = HEAT_VISION,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HEAT_VISION",
					LocIdDescription = "UPGRADE_HEAT_VISION_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_heat_vision.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Germanium"), 32},
						{ Materials.ToMaterialTypeId("Vanadium Pentoxide"), 32},
						{ Materials.ToMaterialTypeId("Silicon"), 64 }
					},
					ToolTypeId = -1
				}
			]
		};
		// The cost is 16 each of Argon, Aluminum and Tungsten.
		AllUpgrades[GEIGER_COUNTER] = new Upgrade
		{
			Name = GEIGER_COUNTER,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_GEIGER_COUNTER",
					LocIdDescription = "UPGRADE_GEIGER_COUNTER_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_geiger_counter.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Argon"), 16},
						{ Materials.ToMaterialTypeId("Aluminum"), 16},
						{ Materials.ToMaterialTypeId("Tungsten"), 16}
					},
					ToolTypeId = -1
				}
			]
		};
		// Two levels with separate icons. Level 1 asks for "Firefly (Hungry)", whose parentheses
		// are part of the name string passed to ToMaterialTypeId.
		AllUpgrades[FLASHLIGHT] = new Upgrade
		{
			Name = FLASHLIGHT,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_FLASHLIGHT_LEVEL_1",
					LocIdDescription = "UPGRADE_FLASHLIGHT_LEVEL_1_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_flashlight.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Tin"), 32},
						{ Materials.ToMaterialTypeId("Glass"), 16},
						{ Materials.ToMaterialTypeId("Firefly (Hungry)"), 16}
					},
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_FLASHLIGHT_LEVEL_2",
					LocIdDescription = "UPGRADE_FLASHLIGHT_LEVEL_2_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_flashlight_2.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Scandium"), 32},
						{ Materials.ToMaterialTypeId("Tungsten"), 16},
						{ Materials.ToMaterialTypeId("Glass"), 16}
					},
					ToolTypeId = -1
				}
			]
		};
		// A single level costing 32 Iron and 16 Water; the trailing comma in the initializer is
		// allowed in C#.
		AllUpgrades[COMPASS] = new Upgrade
		{
			Name = COMPASS,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_COMPASS_LEVEL_1",
					LocIdDescription = "UPGRADE_COMPASS_LEVEL_1_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_compass.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Iron"), 32},
						{ Materials.ToMaterialTypeId("Water"), 16},
					},
					ToolTypeId = -1
				}
			]
		};
		// The tool belt and material belt each ask 100 Steel plus 100 of one other material,
		// Lithium here and Manganese below.
		AllUpgrades[TOOL_BELT] = new Upgrade
		{
			Name = TOOL_BELT,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_TOOLBELT",
					LocIdDescription = "UPGRADE_TOOLBELT_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_toolbelt.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Steel"), 100},
						{ Materials.ToMaterialTypeId("Lithium"), 100},
					},
					ToolTypeId = -1
				}
			]
		};
		AllUpgrades[MATERIAL_BELT] = new Upgrade
		{
			Name = MATERIAL_BELT,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_MATERIAL_BELT",
					LocIdDescription = "UPGRADE_MATERIAL_BELT_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_materialbelt.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Steel"), 100},
						{ Materials.ToMaterialTypeId("Manganese"), 100},
					},
					ToolTypeId = -1
				}
			]
		};
		// HELMET and GLOVES have identical costs (50 Iron, 25 Copper) but separate dictionaries.
		AllUpgrades[HELMET] = new Upgrade
		{
			Name = HELMET,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HELMET",
					LocIdDescription = "UPGRADE_HELMET_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_helmet.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Iron"), 50},
						{ Materials.ToMaterialTypeId("Copper"), 25},
					},
					ToolTypeId = -1
				}
			]
		};
		AllUpgrades[GLOVES] = new Upgrade
		{
			Name = GLOVES,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_GLOVES",
					LocIdDescription = "UPGRADE_GLOVES_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_gloves.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Iron"), 50},
						{ Materials.ToMaterialTypeId("Copper"), 25},
					},
					ToolTypeId = -1
				}
			]
		};
		// The cost is 100 each of Boron, Platinum and Rhodium, 300 units in total.
		AllUpgrades[HEAT_RESIST] = new Upgrade
		{
			Name = HEAT_RESIST,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HEAT_RESIST_LEVEL_1",
					LocIdDescription = "UPGRADE_HEAT_RESIST_LEVEL_1_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_heat_resist.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Boron"), 100},
						{ Materials.ToMaterialTypeId("Platinum"), 100},
						{ Materials.ToMaterialTypeId("Rhodium"), 100},
					},
					ToolTypeId = -1
				}
			]
		};
		// The same amounts as JETPACK (100 Iron, 50 Copper), in an independent dictionary.
		AllUpgrades[TOXIN_RESIST] = new Upgrade
		{
			Name = TOXIN_RESIST,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_TOXIN_RESIST_LEVEL_1",
					LocIdDescription = "UPGRADE_TOXIN_RESIST_LEVEL_1_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_toxin_resist.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Iron"), 100},
						{ Materials.ToMaterialTypeId("Copper"), 50},
					},
					ToolTypeId = -1
				}
			]
		};
		// The localisation keys use UPGRADE_RAD_SUIT and not a RADIATION_RESIST spelling.
		AllUpgrades[RADIATION_RESIST] = new Upgrade
		{
			Name = RADIATION_RESIST,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_RAD_SUIT",
					LocIdDescription = "UPGRADE_RAD_SUIT_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_rad_suit.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Lead"), 100},
						{ Materials.ToMaterialTypeId("Liquid Iodine"), 50},
					},
					ToolTypeId = -1
				}
			]
		};
		// A single level whose keys end in LEVEL_1. Its further levels are the separate
		// JETPACK_SPEED entry.
		AllUpgrades[JETPACK] = new Upgrade
		{
			Name = JETPACK,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_JETPACK_LEVEL_1",
					LocIdDescription = "UPGRADE_JETPACK_LEVEL_1_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_jetpack.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Iron"), 100},
						{ Materials.ToMaterialTypeId("Copper"), 50},
					},
					ToolTypeId = -1
				}
			]
		};
		// The tooltip keys continue JETPACK's numbering, so index i uses
		// UPGRADE_JETPACK_LEVEL_(i+2). The amounts double at each level: 32, 64 and 128 of each of
		// two materials.
		AllUpgrades[JETPACK_SPEED] = new Upgrade
		{
			Name = JETPACK_SPEED,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_JETPACK_LEVEL_2",
					LocIdDescription = "UPGRADE_JETPACK_LEVEL_2_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_jetpack_level_2.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Aluminum"), 32},
						{ Materials.ToMaterialTypeId("Vanadium"), 32},
					},
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_JETPACK_LEVEL_3",
					LocIdDescription = "UPGRADE_JETPACK_LEVEL_3_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_jetpack_level_3.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Nickel"), 64},
						{ Materials.ToMaterialTypeId("Titanium"), 64},
					},
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_JETPACK_LEVEL_4",
					LocIdDescription = "UPGRADE_JETPACK_LEVEL_4_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_jetpack_level_4.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Rhenium"), 128},
						{ Materials.ToMaterialTypeId("Cesium"), 128},
					},
					ToolTypeId = -1
				}
			]
		};
		// The cost is 100 Steel for one level.
		AllUpgrades[MEASURING_TAPE] = new Upgrade
		{
			Name = MEASURING_TAPE,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_MEASURING_TAPE_LEVEL_1",
					LocIdDescription = "UPGRADE_MEASURING_TAPE_LEVEL_1_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_measuring_tape.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Steel"), 100},
					},
					ToolTypeId = -1
				}
			]
		};
		// Four levels whose keys start at LEVEL_2 (index i is level i+2). Each level asks two
		// materials in equal amounts that double each time: 64, 128, 256 and 512, so the per-level
		// totals are 128, 256, 512 and 1024, and buying all four takes 1920 units.
		AllUpgrades[BACKPACK] = new Upgrade
		{
			Name = BACKPACK,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_BACKPACK_LEVEL_2",
					LocIdDescription = "UPGRADE_BACKPACK_LEVEL_2_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_backpack_level_2.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Aluminum"), 64},
						{ Materials.ToMaterialTypeId("Strontium"), 64},
					},
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_BACKPACK_LEVEL_3",
					LocIdDescription = "UPGRADE_BACKPACK_LEVEL_3_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_backpack_level_3.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Cobalt"), 128},
						{ Materials.ToMaterialTypeId("Chromium"), 128},
					},
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_BACKPACK_LEVEL_4",
					LocIdDescription = "UPGRADE_BACKPACK_LEVEL_4_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_backpack_level_4.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Zirconium"), 256},
						{ Materials.ToMaterialTypeId("Osmium"), 256},
					},
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_BACKPACK_LEVEL_5",
					LocIdDescription = "UPGRADE_BACKPACK_LEVEL_5_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_backpack_level_5.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Yttrium"), 512},
						{ Materials.ToMaterialTypeId("Thorium"), 512},
					},
					ToolTypeId = -1
				}
			]
		};
		// Three materials totalling 225 units. The tool name "Freeze Ray" differs from the key
		// "FreezeRay".
		AllUpgrades[FREEZE_RAY] = new Upgrade
		{
			Name = FREEZE_RAY,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_FREEZE_RAY_LEVEL_1",
					LocIdDescription = "UPGRADE_FREEZE_RAY_LEVEL_1_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_freeze_ray.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Lanthanum"), 100},
						{ Materials.ToMaterialTypeId("Gadolinium"), 75},
						{ Materials.ToMaterialTypeId("Radon"), 50},
					},
					ToolTypeId = Data.ToolTypes.GetIDFromName("Freeze Ray")
				}
			]
		};
		ToolRestorationLookupTable[FREEZE_RAY] = Data.ToolTypes.GetIDFromName("Freeze Ray");
		ToolRestorationLookupTable_V2[FREEZE_RAY] = "Freeze Ray";
		// The key "RocketLauncher" maps to the tool "Rocket Launcher" in both restoration tables.
		// The cost is 100 Copper and 50 Iron.
		AllUpgrades[ROCKET_LAUNCHER] = new Upgrade
		{
			Name = ROCKET_LAUNCHER,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_ROCKET_LAUNCHER_LEVEL_1",
					LocIdDescription = "UPGRADE_ROCKET_LAUNCHER_LEVEL_1_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_rocket_launcher.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Copper"), 100},
						{ Materials.ToMaterialTypeId("Iron"), 50},
					},
					ToolTypeId = Data.ToolTypes.GetIDFromName("Rocket Launcher")
				}
			]
		};
		ToolRestorationLookupTable[ROCKET_LAUNCHER] = Data.ToolTypes.GetIDFromName("Rocket Launcher");
		ToolRestorationLookupTable_V2[ROCKET_LAUNCHER] = "Rocket Launcher";
		// The key "NukeLauncher" maps to the tool "Nuke Launcher". The cost is 100 Steel and 50
		// Tungsten.
		AllUpgrades[NUKE_LAUNCHER] = new Upgrade
		{
			Name = NUKE_LAUNCHER,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_NUKE_LAUNCHER_LEVEL_1",
					LocIdDescription = "UPGRADE_NUKE_LAUNCHER_LEVEL_1_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_nuke_launcher.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Steel"), 100},
						{ Materials.ToMaterialTypeId("Tungsten"), 50},
					},
					ToolTypeId = Data.ToolTypes.GetIDFromName("Nuke Launcher")
				}
			]
		};
		ToolRestorationLookupTable[NUKE_LAUNCHER] = Data.ToolTypes.GetIDFromName("Nuke Launcher");
		ToolRestorationLookupTable_V2[NUKE_LAUNCHER] = "Nuke Launcher";
		// Ten identical entries, each asking 4 Nitroglycerin and 8 Iron with ForceShowCosts set,
		// so all ten together take 40 Nitroglycerin and 80 Iron. Only the tooltip key changes per
		// entry; the description key and icon are shared.
		AllUpgrades[ROCKET] = new Upgrade
		{
			Name = ROCKET,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_ROCKET_LEVEL_1",
					LocIdDescription = "UPGRADE_ROCKET_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_rocket.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Nitroglycerin"), 4},
						{ Materials.ToMaterialTypeId("Iron"), 8},
					},
					ForceShowCosts = true,
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_ROCKET_LEVEL_2",
					LocIdDescription = "UPGRADE_ROCKET_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_rocket.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Nitroglycerin"), 4},
						{ Materials.ToMaterialTypeId("Iron"), 8},
					},
					ForceShowCosts = true,
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_ROCKET_LEVEL_3",
					LocIdDescription = "UPGRADE_ROCKET_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_rocket.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Nitroglycerin"), 4},
						{ Materials.ToMaterialTypeId("Iron"), 8},
					},
					ForceShowCosts = true,
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_ROCKET_LEVEL_4",
					LocIdDescription = "UPGRADE_ROCKET_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_rocket.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Nitroglycerin"), 4},
						{ Materials.ToMaterialTypeId("Iron"), 8},
					},
					ForceShowCosts = true,
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_ROCKET_LEVEL_5",
					LocIdDescription = "UPGRADE_ROCKET_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_rocket.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Nitroglycerin"), 4},
						{ Materials.ToMaterialTypeId("Iron"), 8},
					},
					ForceShowCosts = true,
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_ROCKET_LEVEL_6",
					LocIdDescription = "UPGRADE_ROCKET_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_rocket.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Nitroglycerin"), 4},
						{ Materials.ToMaterialTypeId("Iron"), 8},
					},
					ForceShowCosts = true,
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_ROCKET_LEVEL_7",
					LocIdDescription = "UPGRADE_ROCKET_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_rocket.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Nitroglycerin"), 4},
						{ Materials.ToMaterialTypeId("Iron"), 8},
					},
					ForceShowCosts = true,
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_ROCKET_LEVEL_8",
					LocIdDescription = "UPGRADE_ROCKET_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_rocket.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Nitroglycerin"), 4},
						{ Materials.ToMaterialTypeId("Iron"), 8},
					},
					ForceShowCosts = true,
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_ROCKET_LEVEL_9",
					LocIdDescription = "UPGRADE_ROCKET_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_rocket.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Nitroglycerin"), 4},
						{ Materials.ToMaterialTypeId("Iron"), 8},
					},
					ForceShowCosts = true,
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_ROCKET_LEVEL_10",
					LocIdDescription = "UPGRADE_ROCKET_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_rocket.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Nitroglycerin"), 4},
						{ Materials.ToMaterialTypeId("Iron"), 8},
					},
					ForceShowCosts = true,
					ToolTypeId = -1
				}
			]
		};
		// Built like ROCKET: ten entries of 4 Plutonium and 8 Beryllium each, 40 and 80 over all
		// ten, all with ForceShowCosts set.
		AllUpgrades[NUKE] = new Upgrade
		{
			Name = NUKE,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_NUKE_LEVEL_1",
					LocIdDescription = "UPGRADE_NUKE_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_nuke.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Plutonium"), 4},
						{ Materials.ToMaterialTypeId("Beryllium"), 8},
					},
					ForceShowCosts = true,
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_NUKE_LEVEL_2",
					LocIdDescription = "UPGRADE_NUKE_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_nuke.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Plutonium"), 4},
						{ Materials.ToMaterialTypeId("Beryllium"), 8},
					},
					ForceShowCosts = true,
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_NUKE_LEVEL_3",
					LocIdDescription = "UPGRADE_NUKE_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_nuke.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Plutonium"), 4},
						{ Materials.ToMaterialTypeId("Beryllium"), 8},
					},
					ForceShowCosts = true,
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_NUKE_LEVEL_4",
					LocIdDescription = "UPGRADE_NUKE_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_nuke.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Plutonium"), 4},
						{ Materials.ToMaterialTypeId("Beryllium"), 8},
					},
					ForceShowCosts = true,
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_NUKE_LEVEL_5",
					LocIdDescription = "UPGRADE_NUKE_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_nuke.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Plutonium"), 4},
						{ Materials.ToMaterialTypeId("Beryllium"), 8},
					},
					ForceShowCosts = true,
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_NUKE_LEVEL_6",
					LocIdDescription = "UPGRADE_NUKE_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_nuke.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Plutonium"), 4},
						{ Materials.ToMaterialTypeId("Beryllium"), 8},
					},
					ForceShowCosts = true,
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_NUKE_LEVEL_7",
					LocIdDescription = "UPGRADE_NUKE_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_nuke.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Plutonium"), 4},
						{ Materials.ToMaterialTypeId("Beryllium"), 8},
					},
					ForceShowCosts = true,
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_NUKE_LEVEL_8",
					LocIdDescription = "UPGRADE_NUKE_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_nuke.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Plutonium"), 4},
						{ Materials.ToMaterialTypeId("Beryllium"), 8},
					},
					ForceShowCosts = true,
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_NUKE_LEVEL_9",
					LocIdDescription = "UPGRADE_NUKE_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_nuke.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Plutonium"), 4},
						{ Materials.ToMaterialTypeId("Beryllium"), 8},
					},
					ForceShowCosts = true,
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_NUKE_LEVEL_10",
					LocIdDescription = "UPGRADE_NUKE_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_nuke.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Plutonium"), 4},
						{ Materials.ToMaterialTypeId("Beryllium"), 8},
					},
					ForceShowCosts = true,
					ToolTypeId = -1
				}
			]
		};
		// Uses the blueprint icon and the same cost as BLUEPRINT (64 Cobalt), but it has its own
		// key, tool id and restoration rows.
		AllUpgrades[STAMP] = new Upgrade
		{
			Name = STAMP,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_STAMP",
					LocIdDescription = "UPGRADE_STAMP_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_blueprint.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Cobalt"), 64}
					},
					ToolTypeId = Data.ToolTypes.GetIDFromName(STAMP)
				}
			]
		};
		ToolRestorationLookupTable[STAMP] = Data.ToolTypes.GetIDFromName(STAMP);
		ToolRestorationLookupTable_V2[STAMP] = STAMP;
		// A single level costing 64 Cobalt; its key "Blueprint" is also the tool name.
		AllUpgrades[BLUEPRINT] = new Upgrade
		{
			Name = BLUEPRINT,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_BLUEPRINT_LEVEL_1",
					LocIdDescription = "UPGRADE_BLUEPRINT_LEVEL_1_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_blueprint.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Cobalt"), 64}
					},
					ToolTypeId = Data.ToolTypes.GetIDFromName(BLUEPRINT)
				}
			]
		};
		ToolRestorationLookupTable[BLUEPRINT] = Data.ToolTypes.GetIDFromName(BLUEPRINT);
		ToolRestorationLookupTable_V2[BLUEPRINT] = BLUEPRINT;
		// The smallest tool cost in this method: 16 Platinum.
		AllUpgrades[CHISEL] = new Upgrade
		{
			Name = CHISEL,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_CHISEL_LEVEL_1",
					LocIdDescription = "UPGRADE_CHISEL_LEVEL_1_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_chisel.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Platinum"), 16}
					},
					ToolTypeId = Data.ToolTypes.GetIDFromName(CHISEL)
				}
			]
		};
		ToolRestorationLookupTable[CHISEL] = Data.ToolTypes.GetIDFromName(CHISEL);
		ToolRestorationLookupTable_V2[CHISEL] = CHISEL;
		// The cost is 10 Helium, 50 Niobium and 100 Radium, 160 units, and the spaced key is also
		// the tool name.
		AllUpgrades[PARTICLE_ACCELERATOR] = new Upgrade
		{
			Name = PARTICLE_ACCELERATOR,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_PARTICLE_ACCELERATOR",
					LocIdDescription = "UPGRADE_PARTICLE_ACCELERATOR_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_particle_accelerator.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Helium"), 10},
						{ Materials.ToMaterialTypeId("Niobium"), 50},
						{ Materials.ToMaterialTypeId("Radium"), 100}
					},
					ToolTypeId = Data.ToolTypes.GetIDFromName(PARTICLE_ACCELERATOR)
				}
			]
		};
		ToolRestorationLookupTable[PARTICLE_ACCELERATOR] = Data.ToolTypes.GetIDFromName(PARTICLE_ACCELERATOR);
		ToolRestorationLookupTable_V2[PARTICLE_ACCELERATOR] = PARTICLE_ACCELERATOR;
		// Three levels that share one icon. The third asks 64 Manganese, 64 Lithium Cobalt Oxide
		// and 128 Cobalt, 256 units.
		AllUpgrades[ELECTRIC_CAPACITY] = new Upgrade
		{
			Name = ELECTRIC_CAPACITY,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_ELECTRIC_CAPACITY_LEVEL_1",
					LocIdDescription = "UPGRADE_ELECTRIC_CAPACITY_LEVEL_1_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_laser_capacity.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Lead"), 64},
						{ Materials.ToMaterialTypeId("Sulfuric Acid"), 64},
					},
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_ELECTRIC_CAPACITY_LEVEL_2",
					LocIdDescription = "UPGRADE_ELECTRIC_CAPACITY_LEVEL_2_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_laser_capacity.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Nickel"), 64},
						{ Materials.ToMaterialTypeId("Potassium Hydroxide"), 64},
						{ Materials.ToMaterialTypeId("Cadmium"), 64},
					},
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_ELECTRIC_CAPACITY_LEVEL_3",
					LocIdDescription = "UPGRADE_ELECTRIC_CAPACITY_LEVEL_3_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_laser_capacity.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Manganese"), 64},
						{ Materials.ToMaterialTypeId("Lithium Cobalt Oxide"), 64},
						{ Materials.ToMaterialTypeId("Cobalt"), 128},
					},
					ToolTypeId = -1
				}
			]
		};
		// Stored under "LaserRecharge". Each level has its own icon, and the third level asks for
		// only one material.
		AllUpgrades[ELECTRIC_RECHARGE] = new Upgrade
		{
			Name = ELECTRIC_RECHARGE,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_ELECTRIC_RECHARGE_LEVEL_1",
					LocIdDescription = "UPGRADE_ELECTRIC_RECHARGE_LEVEL_1_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_electric_recharge_1.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Lithium Manganese Oxide"), 64},
						{ Materials.ToMaterialTypeId("Zinc"), 128},
					},
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_ELECTRIC_RECHARGE_LEVEL_2",
					LocIdDescription = "UPGRADE_ELECTRIC_RECHARGE_LEVEL_2_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_electric_recharge_2.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Selenium"), 64},
						{ Materials.ToMaterialTypeId("Antimony"), 64},
					},
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_ELECTRIC_RECHARGE_LEVEL_3",
					LocIdDescription = "UPGRADE_ELECTRIC_RECHARGE_LEVEL_3_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_electric_recharge_3.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Lithium Titanate"), 64},
					},
					ToolTypeId = -1
				}
			]
		};
		// Two levels, each asking 50 of two materials.
		AllUpgrades[HEALTH_REGEN] = new Upgrade
		{
			Name = HEALTH_REGEN,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HEALTH_REGEN_LEVEL_1",
					LocIdDescription = "UPGRADE_HEALTH_REGEN_LEVEL_1_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_health_regen_1.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Solid Iodine"), 50},
						{ Materials.ToMaterialTypeId("Barium"), 50},
					},
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_HEALTH_REGEN_LEVEL_2",
					LocIdDescription = "UPGRADE_HEALTH_REGEN_LEVEL_2_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_health_regen_2.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Lutetium"), 50},
						{ Materials.ToMaterialTypeId("Thallium"), 50},
					},
					ToolTypeId = -1
				}
			]
		};
		// A single level costing 50 Rubidium and 50 Selenium.
		AllUpgrades[LASER_WIDTH] = new Upgrade
		{
			Name = LASER_WIDTH,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_LASER_WIDTH",
					LocIdDescription = "UPGRADE_LASER_WIDTH_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_laser_width.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Rubidium"), 50},
						{ Materials.ToMaterialTypeId("Selenium"), 50},
					},
					ToolTypeId = -1
				}
			]
		};
		// Seven levels, each asking one gem plus two or three other materials. Only the entry at
		// index 0 carries the "Laser" tool id; indices 1 to 6 use -1. The trailing comma after the
		// last entry is valid in a collection expression.
		AllUpgrades[LASER_STRENGTH] = new Upgrade
		{
			Name = LASER_STRENGTH,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_LASER_LEVEL_1",
					LocIdDescription = "UPGRADE_LASER_LEVEL_1_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_laser_upgrade_1.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Ruby"), 1},
						{ Materials.ToMaterialTypeId("Copper"), 100},
					},
					ToolTypeId = Data.ToolTypes.GetIDFromName("Laser")
				},
				new()
				{
					TooltipLocId = "UPGRADE_LASER_LEVEL_2",
					LocIdDescription = "UPGRADE_LASER_LEVEL_2_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_laser_upgrade_2.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Beryl"), 1},
						{ Materials.ToMaterialTypeId("Xenon"), 50},
						{ Materials.ToMaterialTypeId("Zinc"), 100},
					},
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_LASER_LEVEL_3",
					LocIdDescription = "UPGRADE_LASER_LEVEL_3_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_laser_upgrade_3.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Topaz"), 1},
						{ Materials.ToMaterialTypeId("Krypton"), 50},
						{ Materials.ToMaterialTypeId("Aluminum"), 100},
					},
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_LASER_LEVEL_4",
					LocIdDescription = "UPGRADE_LASER_LEVEL_4_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_laser_upgrade_4.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Emerald"), 1},
						{ Materials.ToMaterialTypeId("Neodymium"), 25},
						{ Materials.ToMaterialTypeId("Hafnium"), 50},
					},
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_LASER_LEVEL_5",
					LocIdDescription = "UPGRADE_LASER_LEVEL_5_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_laser_upgrade_5.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Sapphire"), 1},
						{ Materials.ToMaterialTypeId("Erbium"), 25},
						{ Materials.ToMaterialTypeId("Ruthenium"), 50},
					},
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_LASER_LEVEL_6",
					LocIdDescription = "UPGRADE_LASER_LEVEL_6_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_laser_upgrade_6.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Amethyst"), 1},
						{ Materials.ToMaterialTypeId("Thulium"), 25},
						{ Materials.ToMaterialTypeId("Yttrium"), 50},
					},
					ToolTypeId = -1
				},
				new()
				{
					TooltipLocId = "UPGRADE_LASER_LEVEL_7",
					LocIdDescription = "UPGRADE_LASER_LEVEL_7_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_laser_upgrade_7.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Diamond"), 1},
						{ Materials.ToMaterialTypeId("Ytterbium"), 25},
						{ Materials.ToMaterialTypeId("Dysprosium"), 50},
					},
					ToolTypeId = -1
				},
			]
		};
		// These rows link the key "LaserStrength" to the tool named "Laser", a name that differs
		// from the key.
		ToolRestorationLookupTable[LASER_STRENGTH] = Data.ToolTypes.GetIDFromName("Laser");
		ToolRestorationLookupTable_V2[LASER_STRENGTH] = "Laser";
		// The help entries from here to the end each have one level costing a single unit, with
		// ToolTypeId -1. This one and HELP_FORGE_DESIGN have icons of their own; every later help
		// entry reuses the forge-design icon.
		AllUpgrades[HELP_BASICS] = new Upgrade
		{
			Name = HELP_BASICS,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HELP_BASICS",
					LocIdDescription = "UPGRADE_HELP_BASICS_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_help_basics.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Iron"), 1 }
					},
					ToolTypeId = -1
				}
			]
		};
		// One Charcoal, with its own forge-design icon, which the following help entries also use.
		AllUpgrades[HELP_FORGE_DESIGN] = new Upgrade
		{
			Name = HELP_FORGE_DESIGN,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HELP_FORGE_DESIGN",
					LocIdDescription = "UPGRADE_HELP_FORGE_DESIGN_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_help_forge_design.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Charcoal"), 1 }
					},
					ToolTypeId = -1
				}
			]
		};
		// The only help entry that asks for two materials, one Nuts and one Berry, the same cost
		// as COOKING_TAB.
		AllUpgrades[HELP_SIMPLE_FOOD] = new Upgrade
		{
			Name = HELP_SIMPLE_FOOD,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HELP_SIMPLE_FOOD",
					LocIdDescription = "UPGRADE_HELP_SIMPLE_FOOD_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_help_forge_design.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Nuts"), 1 },
						{ Materials.ToMaterialTypeId("Berry"), 1 }
					},
					ToolTypeId = -1
				}
			]
		};
		AllUpgrades[HELP_SOURCE_ORES] = new Upgrade
		{
			Name = HELP_SOURCE_ORES,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HELP_SOURCE_ORES",
					LocIdDescription = "UPGRADE_HELP_SOURCE_ORES_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_help_forge_design.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Cuprite Powder"), 1 }
					},
					ToolTypeId = -1
				}
			]
		};
		AllUpgrades[HELP_CROPS] = new Upgrade
		{
			Name = HELP_CROPS,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HELP_CROPS",
					LocIdDescription = "UPGRADE_HELP_CROPS_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_help_forge_design.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Loam"), 1 }
					},
					ToolTypeId = -1
				}
			]
		};
		AllUpgrades[HELP_ANIMALS] = new Upgrade
		{
			Name = HELP_ANIMALS,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HELP_ANIMALS",
					LocIdDescription = "UPGRADE_HELP_ANIMALS_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_help_forge_design.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Fiber"), 1 }
					},
					ToolTypeId = -1
				}
			]
		};
		AllUpgrades[HELP_PIXEL_CRAFTING] = new Upgrade
		{
			Name = HELP_PIXEL_CRAFTING,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HELP_PIXEL_CRAFTING",
					LocIdDescription = "UPGRADE_HELP_PIXEL_CRAFTING_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_help_forge_design.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Iron"), 1 }
					},
					ToolTypeId = -1
				}
			]
		};
		// The first help key here that is not in AllHelpUpgradeNames; it is still registered, and
		// GetUpgrade finds it.
		AllUpgrades[HELP_SIMPLE_WIRING] = new Upgrade
		{
			Name = HELP_SIMPLE_WIRING,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HELP_SIMPLE_WIRING",
					LocIdDescription = "UPGRADE_HELP_SIMPLE_WIRING_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_help_forge_design.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Copper"), 1 }
					},
					ToolTypeId = -1
				}
			]
		};
		// The cost material "Blender" is passed to ToMaterialTypeId like any other material name.
		AllUpgrades[HELP_BLENDING] = new Upgrade
		{
			Name = HELP_BLENDING,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HELP_BLENDING",
					LocIdDescription = "UPGRADE_HELP_BLENDING_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_help_forge_design.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Blender"), 1 }
					},
					ToolTypeId = -1
				}
			]
		};
		AllUpgrades[HELP_ADVANCED_SMELTING] = new Upgrade
		{
			Name = HELP_ADVANCED_SMELTING,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HELP_ADVANCED_SMELTING",
					LocIdDescription = "UPGRADE_HELP_ADVANCED_SMELTING_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_help_forge_design.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Coal"), 1 }
					},
					ToolTypeId = -1
				}
			]
		};
		// Registered here but, like HELP_CAKE, HELP_COOKING and the other later help keys, not
		// listed in AllHelpUpgradeNames.
		AllUpgrades[HELP_FUELS] = new Upgrade
		{
			Name = HELP_FUELS,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HELP_FUELS",
					LocIdDescription = "UPGRADE_HELP_FUELS_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_help_forge_design.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Methane"), 1 }
					},
					ToolTypeId = -1
				}
			]
		};
		AllUpgrades[HELP_NUCLEAR] = new Upgrade
		{
			Name = HELP_NUCLEAR,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HELP_NUCLEAR",
					LocIdDescription = "UPGRADE_HELP_NUCLEAR_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_help_forge_design.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Uranium"), 1 }
					},
					ToolTypeId = -1
				}
			]
		};
		AllUpgrades[HELP_BREWING] = new Upgrade
		{
			Name = HELP_BREWING,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HELP_BREWING",
					LocIdDescription = "UPGRADE_HELP_BREWING_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_help_forge_design.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Yeast"), 1 }
					},
					ToolTypeId = -1
				}
			]
		};
		AllUpgrades[HELP_BAKING] = new Upgrade
		{
			Name = HELP_BAKING,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HELP_BAKING",
					LocIdDescription = "UPGRADE_HELP_BAKING_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_help_forge_design.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Flour"), 1 }
					},
					ToolTypeId = -1
				}
			]
		};
		// One Sugar. This key is registered but is not in AllHelpUpgradeNames.
		AllUpgrades[HELP_CAKE] = new Upgrade
		{
			Name = HELP_CAKE,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HELP_CAKE",
					LocIdDescription = "UPGRADE_HELP_CAKE_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_help_forge_design.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Sugar"), 1 }
					},
					ToolTypeId = -1
				}
			]
		};
		AllUpgrades[HELP_COOKING] = new Upgrade
		{
			Name = HELP_COOKING,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HELP_COOKING",
					LocIdDescription = "UPGRADE_HELP_COOKING_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_help_forge_design.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Heating Element"), 1 }
					},
					ToolTypeId = -1
				}
			]
		};
		AllUpgrades[HELP_ADVANCED_WIRING] = new Upgrade
		{
			Name = HELP_ADVANCED_WIRING,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HELP_ADVANCED_WIRING",
					LocIdDescription = "UPGRADE_HELP_ADVANCED_WIRING_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_help_forge_design.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Silver"), 1 }
					},
					ToolTypeId = -1
				}
			]
		};
		AllUpgrades[HELP_COMPUTING] = new Upgrade
		{
			Name = HELP_COMPUTING,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HELP_COMPUTING",
					LocIdDescription = "UPGRADE_HELP_COMPUTING_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_help_forge_design.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Silicon"), 1 }
					},
					ToolTypeId = -1
				}
			]
		};
		AllUpgrades[HELP_EXPLOSIVES] = new Upgrade
		{
			Name = HELP_EXPLOSIVES,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HELP_EXPLOSIVES",
					LocIdDescription = "UPGRADE_HELP_EXPLOSIVES_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_help_forge_design.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Nitroglycerin"), 1 }
					},
					ToolTypeId = -1
				}
			]
		};
		AllUpgrades[HELP_RECLAMATION] = new Upgrade
		{
			Name = HELP_RECLAMATION,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HELP_RECLAMATION",
					LocIdDescription = "UPGRADE_HELP_RECLAMATION_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_help_forge_design.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Carbon"), 1 }
					},
					ToolTypeId = -1
				}
			]
		};
		AllUpgrades[HELP_PETROCHEMISTRY] = new Upgrade
		{
			Name = HELP_PETROCHEMISTRY,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HELP_PETROCHEMISTRY",
					LocIdDescription = "UPGRADE_HELP_PETROCHEMISTRY_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_help_forge_design.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Oil"), 1 }
					},
					ToolTypeId = -1
				}
			]
		};
		AllUpgrades[HELP_PARTICLEPHYSICS] = new Upgrade
		{
			Name = HELP_PARTICLEPHYSICS,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HELP_PARTICLEPHYSICS",
					LocIdDescription = "UPGRADE_HELP_PARTICLEPHYSICS_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_help_forge_design.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Radium"), 1 }
					},
					ToolTypeId = -1
				}
			]
		};
		// The last entry. Init returns nothing; after this point, GetUpgrade and AllUpgradeNames
		// reflect the full registry.
		AllUpgrades[HELP_MISC_ENDGAME] = new Upgrade
		{
			Name = HELP_MISC_ENDGAME,
			UpgradeCosts =
			[
				new()
				{
					TooltipLocId = "UPGRADE_HELP_MISC_ENDGAME",
					LocIdDescription = "UPGRADE_HELP_MISC_ENDGAME_DESCRIPTION",
					Icon = GD.Load<Texture2D>("res://Art/icon_help_forge_design.png"),
					Costs = new()
					{
						{ Materials.ToMaterialTypeId("Iridium"), 1 }
					},
					ToolTypeId = -1
				}
			]
		};
	}
}
