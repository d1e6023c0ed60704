/*
 * Holds shared game data as static state: equipment ID numbers as plain writable fields, and
 * collections of types and settings behind properties with private setters. Any code can read
 * these properties, but only members of Data can assign new ones.
 */
using System.Collections.Generic;

namespace Atomcraft;

public static partial class Data
{
	/// <summary>
	/// These are public and writable from anywhere, and each reads as 0 until some code assigns it.
	/// </summary>
	public static int PEACE_RING_EQUIPMENT_ID;
	public static int GROWTH_RING_EQUIPMENT_ID;
	public static int LIGHT_RING_EQUIPMENT_ID;
	public static int MONSTER_RING_EQUIPMENT_ID;
	public static int HEAT_RING_EQUIPMENT_ID;
	public static int COLD_RING_EQUIPMENT_ID;
	public static int ANTISLOW_RING_EQUIPMENT_ID;
	public static int WALK_THROUGH_WALLS_BOOTS_EQUIPMENT_ID;
	public static int CAKE_EQUIPMENT_ID;
	public static int NUT_CAKE_EQUIPMENT_ID;
	public static int SLIME_CAKE_EQUIPMENT_ID;
	public static int HAMBURGER_EQUIPMENT_ID;
	public static int FRIED_CHICKEN_EQUIPMENT_ID;
	public static int ICE_CREAM_EQUIPMENT_ID;
	public static int PANCAKES_EQUIPMENT_ID;
	
	public static Wad<AchievementType> AchievementTypes { get; private set; }
	
	public static Wad<ActorType> ActorTypes { get; private set; }
	
	public static Wad<ArtifactType> ArtifactTypes { get; private set; }
	
	public static Wad<CharacterTypeSettings> CharacterTypeSettings { get; private set; }
	
	public static Wad<HatType> HatTypes { get; private set; }
	
	public static Wad<NPCSpaceshipType> NPCSpaceshipTypes { get; private set; }
	
	public static Wad<ToolType> ToolTypes { get; private set; }
	
	public static Wad<ToggleableTool> ToggleableTools { get; private set; }
	
	/// <summary>
	/// This is a list of id and settings pairs, so entries keep their insertion order and duplicate
	/// ids are allowed.
	/// </summary>
	public static List<(string id, TutorialGoalSettings settings)> TutorialGoals { get; private set; }

	public static Dictionary<string, SpaceshipSystemData> SpaceshipSystems { get; private set; }

	/// <summary>
	/// Indexing with a CharacterTypeIndex that has no entry throws KeyNotFoundException, so use
	/// TryGetValue when the key may be absent.
	/// </summary>
	public static Dictionary<CharacterTypeIndex, NPCType> NPCTypes { get; private set; }
}
