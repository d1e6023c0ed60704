using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft;

/// <summary>
/// Grants achievements to the local player. A grant is recorded in the local player's save
/// (SaveData_Player.Achievements, which the Achievements tab reads), shows the achievement pop-up
/// and unlocks the Steam achievement of the same id. A grant made while Steam is not signed in
/// stays recorded in the save only; SyncPendingSteamAchievements sends it once Steam is there.
/// </summary>
public static class Achievements
{
	// Achievement ids: the Steam achievement id, the key and Name of Data.AchievementTypes and the
	// loc id of the medal's description.
	public const string DEMO_CRAFTING = "DEMO_CRAFTING";
	public const string DEMO_DRILL_1 = "DEMO_DRILL_1";
	public const string DEMO_DRILL_2 = "DEMO_DRILL_2";
	public const string DEMO_LASER = "DEMO_LASER";
	public const string DEMO_SLUG = "DEMO_SLUG";
	public const string DEMO_ROBOT = "DEMO_ROBOT";
	public const string DEMO_FIREGUY = "DEMO_FIREGUY";
	public const string DEMO_SNOWMAN = "DEMO_SNOWMAN";
	public const string DEMO_BEE = "DEMO_BEE";
	public const string DEMO_DOG = "DEMO_DOG";
	public const string DEMO_STAR = "DEMO_STAR";

	public const string ALKALI_METALS = "ALKALI_METALS";
	public const string ALKALINE_EARTH_METALS = "ALKALINE_EARTH_METALS";
	public const string TRANSITION_METALS = "TRANSITION_METALS";
	public const string POST_TRANSITION_METALS = "POST_TRANSITION_METALS";
	public const string METALLOIDS = "METALLOIDS";
	public const string REACTIVE_NONMETALS = "REACTIVE_NONMETALS";
	public const string NOBLE_GASES = "NOBLE_GASES";
	public const string LANTHANIDES = "LANTHANIDES";
	public const string ACTINIDES = "ACTINIDES";
	public const string SYNTHETIC = "SYNTHETIC";

	public const string BACKPACK_2 = "BACKPACK_2";
	public const string BACKPACK_3 = "BACKPACK_3";
	public const string BACKPACK_4 = "BACKPACK_4";
	public const string BACKPACK_5 = "BACKPACK_5";
	public const string BLENDER = "BLENDER";
	public const string CROWBAR = "CROWBAR";
	public const string ELECTROLYZER = "ELECTROLYZER";
	public const string FIRESTARTER = "FIRESTARTER";
	public const string HAMMER = "HAMMER";
	public const string ROCKET_LAUNCHER = "ROCKET_LAUNCHER";
	public const string PARTICLE_ACCELERATOR = "PARTICLE_ACCELERATOR";

	public const string DRILL_COPPER = "DRILL_COPPER";
	public const string DRILL_IRON = "DRILL_IRON";
	public const string DRILL_STEEL = "DRILL_STEEL";
	public const string DRILL_COBALT = "DRILL_COBALT";
	public const string DRILL_VANADIUM = "DRILL_VANADIUM";
	public const string DRILL_TUNGSTEN = "DRILL_TUNGSTEN";
	public const string DRILL_SILICON = "DRILL_SILICON";
	public const string DRILL_DIAMOND = "DRILL_DIAMOND";

	public const string LASER_RUBY = "LASER_RUBY";
	public const string LASER_BERYL = "LASER_BERYL";
	public const string LASER_TOPAZ = "LASER_TOPAZ";
	public const string LASER_EMERALD = "LASER_EMERALD";
	public const string LASER_SAPPHIRE = "LASER_SAPPHIRE";
	public const string LASER_AMETHYST = "LASER_AMETHYST";
	public const string LASER_DIAMOND = "LASER_DIAMOND";

	public const string HELP_ALL = "HELP_ALL";
	public const string HELP_SINGLE = "HELP_SINGLE";
	public const string COOKING = "COOKING";
	public const string MATERIAL_GUIDE = "MATERIAL_GUIDE";
	public const string PIXEL_CRAFTING = "PIXEL_CRAFTING";
	public const string FRIEND_ALL = "FRIEND_ALL";
	public const string ELECTRICITY_1 = "ELECTRICITY_1";
	public const string ELECTRICITY_2 = "ELECTRICITY_2";
	public const string ELECTRICITY_3 = "ELECTRICITY_3";

	public const string RECIPE_CAKE = "RECIPE_CAKE";
	public const string RECIPE_PANCAKES = "RECIPE_PANCAKES";
	public const string RECIPE_HAMBURGER = "RECIPE_HAMBURGER";
	public const string RECIPE_ICE_CREAM = "RECIPE_ICE_CREAM";
	public const string RECIPE_FRIED_CHICKEN = "RECIPE_FRIED_CHICKEN";

	public const string FRIEND_SLUG = "FRIEND_SLUG";
	public const string FRIEND_BEE = "FRIEND_BEE";
	public const string FRIEND_FIRE = "FRIEND_FIRE";
	public const string FRIEND_SNOWMAN = "FRIEND_SNOWMAN";
	public const string FRIEND_MUSHROOM = "FRIEND_MUSHROOM";
	public const string FRIEND_ROBOT = "FRIEND_ROBOT";
	public const string FRIEND_DOG = "FRIEND_DOG";
	public const string FRIEND_REAPER = "FRIEND_REAPER";

	public const string ROW_1 = "ROW_1";
	public const string ROW_2 = "ROW_2";
	public const string ROW_3 = "ROW_3";
	public const string ROW_4 = "ROW_4";
	public const string ROW_5 = "ROW_5";
	public const string ROW_6 = "ROW_6";
	public const string ROW_7 = "ROW_7";

	public const string ENDING_BLAST_OFF = "ENDING_BLAST_OFF";
	public const string ENDING_1 = "ENDING_1";
	public const string ENDING_2 = "ENDING_2";
	public const string ENDING_3 = "ENDING_3";

	/// <summary>
	/// The last atomic number of each row (period) of the periodic table, rows 1 to 7. Row 6 holds
	/// the lanthanides and row 7 the actinides.
	/// </summary>
	private static readonly int[] LAST_ATOMIC_NUMBER_OF_ROW = { 2, 10, 18, 36, 54, 86, 118 };

	/// <summary>
	/// Americium: the elements from here to the end of the table do not occur in nature and are
	/// only made (the same elements Atoms lists isotope materials for).
	/// </summary>
	private const int FIRST_SYNTHETIC_ATOMIC_NUMBER = 95;

	/// <summary>
	/// Guards the local player's achievement list: SyncPendingSteamAchievements reads it from the
	/// background task Client.OnLocalPlayerJoined starts, while grants add to it on the main thread.
	/// </summary>
	private static readonly object AchievementsLock = new object();

	public static void Init()
	{
		GD.Print($"Achievements: Init - {Data.AchievementTypes.Count} achievement types");
	}

	/// <summary>
	/// Records the achievement in the local player's save, shows the pop-up and unlocks it on Steam
	/// when Steam is signed in. An id the save already holds is not granted again.
	/// </summary>
	public static void Grant(string id)
	{
		SaveData_Player player = Game.LocalPlayerSaveData;
		if (player == null)
		{
			GD.PrintErr($"Achievements: Grant - no save data for the local player, cannot grant {id}");
			return;
		}

		lock (AchievementsLock)
		{
			if (player.Achievements.Contains(id))
			{
				return;
			}
			player.Achievements.Add(id);
		}
		GD.Print($"Achievements: Grant - {id}");

		Gameplay.AchievementPopUp.ShowPopUp(Data.AchievementTypes.Get(id));

		if (Game.SteamClientIsInitialized())
		{
			bool triggered = new Steamworks.Data.Achievement(id).Trigger();
			GD.Print($"Achievements: Grant - Steam achievement {id} triggered: {triggered}");
		}
		else
		{
			GD.Print($"Achievements: Grant - Steam is not signed in, {id} is pending until the next sync");
		}
	}

	/// <summary>
	/// Unlocks on Steam every achievement the local player's save holds that Steam does not show as
	/// unlocked in Client.CachedAchievements (the grants made while Steam was not signed in).
	/// </summary>
	public static void SyncPendingSteamAchievements()
	{
		if (!Game.SteamClientIsInitialized())
		{
			GD.Print("Achievements: SyncPendingSteamAchievements - Steam is not signed in, nothing to sync");
			return;
		}

		// Looked up in the world save by profile name, as Client.EnsureProperAchievements does, since
		// this runs on a background task.
		if (!Game.SaveData_World.GetPlayer(Game.LocalProfile.PlayerName, out SaveData_Player player))
		{
			GD.Print("Achievements: SyncPendingSteamAchievements - no save data for the local player, nothing to sync");
			return;
		}

		List<string> pending;
		lock (AchievementsLock)
		{
			pending = player.Achievements.FindAll(id =>
				Client.CachedAchievements == null || !Client.CachedAchievements.Exists(achievement => achievement.Identifier == id && achievement.State));
		}

		foreach (string id in pending)
		{
			bool triggered = new Steamworks.Data.Achievement(id).Trigger();
			GD.Print($"Achievements: SyncPendingSteamAchievements - Steam achievement {id} triggered: {triggered}");
		}
		GD.Print($"Achievements: SyncPendingSteamAchievements - {pending.Count} pending achievements sent to Steam");
	}

	public static bool HasDiscoveredAllAlkaliMetals() => HasDiscoveredAllInSeries(PeriodicTableSeries.AlkaliMetals);
	public static bool HasDiscoveredAllAlkalineEarthMetals() => HasDiscoveredAllInSeries(PeriodicTableSeries.AlkalineEarthMetals);
	public static bool HasDiscoveredAllTransitionMetals() => HasDiscoveredAllInSeries(PeriodicTableSeries.TransitionMetals);
	public static bool HasDiscoveredAllPostTransitionMetals() => HasDiscoveredAllInSeries(PeriodicTableSeries.PostTransitionMetals);
	public static bool HasDiscoveredAllMetalloids() => HasDiscoveredAllInSeries(PeriodicTableSeries.Metalloids);
	public static bool HasDiscoveredAllReactiveNonmetals() => HasDiscoveredAllInSeries(PeriodicTableSeries.ReactiveNonmetals);
	public static bool HasDiscoveredAllNobleGases() => HasDiscoveredAllInSeries(PeriodicTableSeries.NobleGases);
	public static bool HasDiscoveredAllLanthanides() => HasDiscoveredAllInSeries(PeriodicTableSeries.Lanthanides);
	public static bool HasDiscoveredAllActinides() => HasDiscoveredAllInSeries(PeriodicTableSeries.Actinides);

	public static bool HasDiscoveredAllSynthetics()
	{
		return HasDiscoveredAll(atomicNumber => atomicNumber >= FIRST_SYNTHETIC_ATOMIC_NUMBER);
	}

	/// <summary>
	/// Row is the periodic table's period, 1 to 7.
	/// </summary>
	public static bool HasDiscoveredAllInRow(int row)
	{
		int firstAtomicNumber = row == 1 ? 1 : LAST_ATOMIC_NUMBER_OF_ROW[row - 2] + 1;
		int lastAtomicNumber = LAST_ATOMIC_NUMBER_OF_ROW[row - 1];
		return HasDiscoveredAll(atomicNumber => atomicNumber >= firstAtomicNumber && atomicNumber <= lastAtomicNumber);
	}

	/// <summary>
	/// True once the local player owns at least one of the help guide's upgrades besides
	/// Help_Basics, which HelpGuideSystem.Refresh gives every player.
	/// </summary>
	public static bool HasUnlockedAnyHelpUpgrade()
	{
		SaveData_Player player = Game.LocalPlayerSaveData;
		if (player == null)
		{
			return false;
		}
		return Upgrades.AllHelpUpgradeNames.Exists(name => name != Upgrades.HELP_BASICS && player.HasUpgrade(name));
	}

	/// <summary>
	/// True once the local player owns every upgrade in Upgrades.AllHelpUpgradeNames.
	/// </summary>
	public static bool HasUnlockedAllHelpUgrades()
	{
		SaveData_Player player = Game.LocalPlayerSaveData;
		if (player == null)
		{
			return false;
		}
		return Upgrades.AllHelpUpgradeNames.TrueForAll(player.HasUpgrade);
	}

	private static bool HasDiscoveredAllInSeries(PeriodicTableSeries series)
	{
		return HasDiscoveredAll(atomicNumber => Elements.SeriesByAtomicNumber[atomicNumber] == series);
	}

	/// <summary>
	/// True when the local player has discovered every element (SaveData_Player.ElementDiscovery,
	/// the discovery the periodic table shows) whose atomic number matches.
	/// </summary>
	private static bool HasDiscoveredAll(Func<int, bool> isInGroup)
	{
		SaveData_Player player = Game.LocalPlayerSaveData;
		if (player == null)
		{
			return false;
		}
		foreach (int atomicNumber in Atoms.AtomicNumberToElementName.Keys)
		{
			if (isInGroup(atomicNumber) && !player.ElementDiscovery.Contains(atomicNumber))
			{
				return false;
			}
		}
		return true;
	}
}
