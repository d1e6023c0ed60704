using System.Collections.Generic;
using System.Linq;
using Godot;

namespace Atomcraft;

/// <summary>
/// Game balance values that are not part of a data table: trader prices, flashlight reach and the
/// amount of each element needed to restore it.
/// </summary>
public static class Tunables
{
	/// <summary>
	/// Gold a trader asks for any piece of equipment: the same as a trader's super deal, which
	/// takes three materials at 100 apiece for one ring or disc.
	/// </summary>
	const int EQUIPMENT_COST = 300;
	/// <summary>
	/// Gold a trader pays for any item it buys: the same as a deal that takes one item for 100 of a
	/// material.
	/// </summary>
	const int EQUIPMENT_VALUE = 100;

	/// <summary>
	/// Indexed by Flashlight upgrade level. Level 0 (no upgrade) matches level 1, as the
	/// flashlight's level icons do.
	/// </summary>
	static readonly float[] FlashlightArcs = { Mathf.Pi / 6f, Mathf.Pi / 6f, Mathf.Pi / 4f };
	/// <summary>
	/// In screen pixels at zoom 1, like the spotlight radii of the background strata (256 to
	/// 2048).
	/// </summary>
	static readonly float[] FlashlightDistances = { 1024f, 1024f, 1600f };

	/// <summary>
	/// Elements up to Plutonium (94) take 100 units to restore; the heavier ones, which only come
	/// as isotopes, take 10, as upgrades ask for them in tens.
	/// </summary>
	const int LAST_COMMON_ELEMENT = 94;
	const int COMMON_ELEMENT_REPAIR_REQUIREMENT = 100;
	const int HEAVY_ELEMENT_REPAIR_REQUIREMENT = 10;

	/// <summary>
	/// Units of each element needed to restore it, keyed by atomic number 1 to 118.
	/// </summary>
	public static Dictionary<int, int> RepairRequirements { get; } = Enumerable.Range(1, Consts.ELEMENT_COUNT)
		.ToDictionary(atomicNumber => atomicNumber, atomicNumber => atomicNumber <= LAST_COMMON_ELEMENT ? COMMON_ELEMENT_REPAIR_REQUIREMENT : HEAVY_ELEMENT_REPAIR_REQUIREMENT);

	public static int GetCostOfEquipment(string toolTypeName) => EQUIPMENT_COST;

	public static int GetValueOfEquipment(string toolTypeName) => EQUIPMENT_VALUE;

	/// <summary>
	/// Width of the flashlight beam in radians.
	/// </summary>
	public static float GetFlashlightArc(int level) => FlashlightArcs[level];

	public static float GetFlashlightDistance(int level) => FlashlightDistances[level];
}
