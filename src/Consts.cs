/*
 * Collects game-wide build flags, limits, slot counts, resolution lists and string identifiers for
 * systems, planets, actors and AI types as static members. Most are compile-time constants, but
 * the resolution lists, colours and laser colour count are mutable static fields.
 * IsAnimalThatCanBePickedUp compares an AI type string against a fixed subset of these
 * identifiers.
 */
using Atomcraft;
using Godot;
using System.Collections.Generic;
using System.Reflection.Metadata;

public static class Consts
{
    /// <summary>
    /// The currently released version of the game.
    /// </summary>
    public const GameVersion CURRENT_GAME_VERSION = GameVersion.SteamRelease;
    /// <summary>
    /// Rebuilt by concatenation on each read into two lines: a version tag with a release suffix,
    /// then a newline and a dotted version number.
    /// </summary>
    public static string VersionName
    {
        get
        {
            var ret = "v08.06.2026";
            ret += "-release";
            ret += "\n1.0.7";
            return ret;
        }
    }

    /// <summary>
    /// Because these flags are const, branches on them are fixed at compile time.
    /// </summary>
    public const bool IS_RELEASE = true;
    public const bool IS_DEMO = false;
    public const bool IS_BETA = false;
    public const bool IS_STEAM_BUILD = true;
    public const bool SUPPORTS_STEAM_WORKSHOP = true;

    public const string LOBBY_NAME_KEY = "Name";
    public const int MAX_PLAYERS = 4;

    public const bool PLAYER_REQUIRES_AIR = false;

    /// <summary>
    /// Cheats.FreeUpgrades does not read this value and uses Cheats.FreeMode instead.
    /// </summary>
    public const bool FREE_UPGRADES = false;

    public const int EQUIPMENT_SLOTS = 32;
    public const int GEAR_SLOTS = 3;
    public const int TOOL_SLOTS = 8;
    public const int TOOL_BELT_ROWS = 5;
    public const int MATERIAL_SLOTS = 9;
    public const int MATERIAL_BELT_ROWS = 10;
    /// <summary>
    /// Written as the product 3 * 30, which gives 90.
    /// </summary>
    public const int INVENTORY_SLOT_MATERIAL_NAME_COUNT = 3 * 30;

    public const int MinAvatarDamage = 200;

    public const float MIN_VOLUME_DB = -80.0f;
    public const float MAX_VOLUME_DB = 100.0f;

    public const int DEFAULT_TEMPERATURE = 290;

    /// <summary>
    /// Also listed in SUPPORTED_RESOLUTIONS, so it is a valid entry of that list.
    /// </summary>
    public static Vector2I DEFAULT_RESOLUTION = new Vector2I(1920, 1080);
    /// <summary>
    /// The list is not sorted by size and includes a portrait entry, 800 by 1280, so code choosing
    /// from it should not assume ascending width or landscape shape.
    /// </summary>
    public static List<Vector2I> SUPPORTED_RESOLUTIONS = new List<Vector2I>
    {
        new Vector2I(800, 1280),
        new Vector2I(1280, 800),
        new Vector2I(1280, 720),
        new Vector2I(1280, 1024),
        new Vector2I(1360, 768),
        new Vector2I(1366, 768),
        new Vector2I(1440, 900),
        new Vector2I(1470, 956),
        new Vector2I(1600, 900),
        new Vector2I(1680, 1050),
        new Vector2I(1920, 1080),
        new Vector2I(1920, 1200),
        new Vector2I(2560, 1440),
        new Vector2I(2560, 1600),
        new Vector2I(2560, 1080),
        new Vector2I(2880, 1800),
        new Vector2I(3000, 1920),
        new Vector2I(3440, 1440),
        new Vector2I(3840, 1080),
        new Vector2I(3840, 2160),
        new Vector2I(4480, 1440),
        new Vector2I(5120, 1440)
    };

    /// <summary>
    /// These are small integer pairs rather than pixel sizes, listed in ascending order of X and
    /// then Y.
    /// </summary>
    public static List<Vector2I> SUPPORTED_SIM_RESOLUTIONS = new List<Vector2I>()
    {
        new Vector2I(5, 3),
        new Vector2I(5, 4),
        new Vector2I(5, 5),
        new Vector2I(6, 4),
        new Vector2I(6, 5),
        new Vector2I(6, 6),
        new Vector2I(7, 5)
    };

    /// <summary>
    /// Both are fully transparent and differ only in RGB, which becomes visible when blending or
    /// interpolating toward them.
    /// </summary>
    public static Color TRANSPARENT_BLACK = new Color(0.0f, 0.0f, 0.0f, 0.0f);
    public static Color TRANSPARENT_WHITE = new Color(1.0f, 1.0f, 1.0f, 0.0f);

    public const int MAX_FILENAME_LENGTH = 26;

    public const int MAX_HARDNESS = 10;

    public const int DROP_TABLE_SIZE = 10000;
    /// <summary>
    /// Drop rates are whole numbers out of this, so 10000 = 100% and 1 = 0.01%; a drop table has one
    /// entry per unit.
    /// </summary>
    public const int ONE_HUNDRED_PERCENT = DROP_TABLE_SIZE;

    public const int ELEMENT_COUNT = 118;

    /// <summary>
    /// Unlike its neighbours this is static rather than const, so its value can change at runtime.
    /// </summary>
    public static int LASER_COLOR_COUNT = 7;

    public const string SYSTEM_NAVIGATION = "Navigation";
    public const string SYSTEM_ENGINE = "Engine";
    public const string SYSTEM_MATERIALS_SCIENCE = "MaterialsScience";
    public const string SYSTEM_GUN_UPGRADES = "GunUpgrades";
    public const string SYSTEM_SPACESUIT_UPGRADES = "SpacesuitUpgrades";

    public const string PLANET_BASENAME_PRIMORA = "primora";
    public const string PLANET_BASENAME_IGNIS = "ignis";
    public const string PLANET_BASENAME_ARBOROS = "arboros";
    public const string PLANET_BASENAME_CRYALUNE = "cryalune";
    public const string PLANET_BASENAME_WACKY = "wacky";
    public const string PLANET_BASENAME_ASTEROIDS = "asteroids";

    public const string ACTOR_TYPE_AVATAR = "Avatar";
    public const string ACTOR_TYPE_NPC_HUMAN = "Human NPC";
    public const string ACTOR_TYPE_NPC_SLUG = "Slug NPC";
    public const string ACTOR_TYPE_NPC_ROBOT = "Robot NPC";
    public const string ACTOR_TYPE_NPC_FIRE = "Fire NPC";
    public const string ACTOR_TYPE_NPC_MUSHROOM = "Mushroom NPC";
    public const string ACTOR_TYPE_NPC_SNOWMAN = "Snowman NPC";
    public const string ACTOR_TYPE_NPC_DOG = "Dog NPC";
    public const string ACTOR_TYPE_NPC_BEE = "Bee NPC";
    public const string ACTOR_TYPE_NPC_REAPER = "Reaper NPC";

    public const string AI_TYPE_BAT = "Bat";
    public const string AI_TYPE_COW = "Cow";
    public const string AI_TYPE_CHICKEN = "Chicken";
    public const string AI_TYPE_SLIME_RED = "Red Slime";
    public const string AI_TYPE_SLIME_ORANGE = "Orange Slime";
    public const string AI_TYPE_SLIME_YELLOW = "Yellow Slime";
    public const string AI_TYPE_SLIME_GREEN = "Green Slime";
    public const string AI_TYPE_SLIME_BLUE = "Blue Slime";
    public const string AI_TYPE_SLIME_PURPLE = "Purple Slime";
    public const string AI_TYPE_GHOST = "Ghost";
    public const string AI_TYPE_DRAGON_HEAD = "Dragon Head";
    public const string AI_TYPE_DRAGON_BODY = "Dragon Body";
    public const string AI_TYPE_BIG_SLIME_GREEN = "Big Green Slime";

    /// <summary>
    /// Uses exact, case-sensitive string comparison against the cow, chicken and six coloured slime
    /// types, so bat, ghost, dragon parts, Big Green Slime and null all return false.
    /// </summary>
    public static bool IsAnimalThatCanBePickedUp(string aiType)
    {
        return aiType == AI_TYPE_COW ||
               aiType == AI_TYPE_CHICKEN ||
               aiType == AI_TYPE_SLIME_RED ||
               aiType == AI_TYPE_SLIME_ORANGE ||
               aiType == AI_TYPE_SLIME_YELLOW ||
               aiType == AI_TYPE_SLIME_GREEN ||
               aiType == AI_TYPE_SLIME_BLUE ||
               aiType == AI_TYPE_SLIME_PURPLE;
    }
}
