/*
 * Describes one tool or wearable item: its name, localization ids, toolbar icons, equipment slot,
 * targeting kind, and two delegates that check and perform its use. TryUse asks CanUse about the
 * avatar first. It calls Use only when the tool is allowed, and otherwise reports the refusal on
 * screen. GetUpgradedToolbarIcon and GetTooltipString choose an icon and a tooltip text from the
 * local player's saved level for UpgradeName, and fall back to the base icon or text when there is
 * no level.
 */
using Godot;

namespace Atomcraft;

public class ToolType
{
    /// <summary>
    /// Fixed item name strings. TELEPORTATION_BELT and WALK_THROUGH_WALLS_BOOTS are written without
    /// spaces, while the other multiword names have spaces, so anything compared against them must
    /// use the exact spelling.
    /// </summary>
    public const string ARTIFACT_DETECTOR = "Artifact Detector";
    public const string HAND = "Hand";
    public const string AXE = "Axe";
    public const string HAMMER = "Hammer";
    public const string CROWBAR = "Crowbar";
    public const string ELECTROLYZER = "Electrolyzer";
    public const string FIRESTARTER = "Firestarter";

    public const string DRILL = "Drill";
    public const string BLENDER_GUN = "Blender Gun";
    public const string FARMERS_GLOVE = "Farmer's Glove";
    public const string LASER = "Laser";
    public const string REMOTE_CONTROL = "Remote Control";
    public const string FREEZE_RAY = "Freeze Ray";
    public const string ROCKET_LAUNCHER = "Rocket Launcher";
    public const string STAMP = "Stamp";
    public const string BLUEPRINT = "Blueprint";
    public const string CHISEL = "Chisel";
    public const string PARTICLE_ACCELERATOR = "Particle Accelerator";
    public const string ANTIMATTER_BEAM = "Antimatter Beam";
    public const string BURROWER_KEY = "Burrower Key";
    public const string WRENCH = "Wrench";
    public const string NUKE_LAUNCHER = "Nuke Launcher";
    public const string GRAVITY_GLOVE = "Gravity Glove";
    public const string MORPH_HAMMER = "Morph Hammer";
    public const string TELEDRILL = "Teledrill";
    public const string MEGA_CROWBAR = "Mega Crowbar";
    public const string TELEPORTER = "Teleporter";
    public const string ROCKET = "Rocket";
    public const string NUKE = "Nuke";

    public const string CHICKEN = "Chicken";
    public const string COW = "Cow";
    public const string SLIME_RED = "Red Slime";
    public const string SLIME_ORANGE = "Orange Slime";
    public const string SLIME_YELLOW = "Yellow Slime";
    public const string SLIME_GREEN = "Green Slime";
    public const string SLIME_BLUE = "Blue Slime";
    public const string SLIME_PURPLE = "Purple Slime";
    public const string COWBOY_HAT = "Cowboy Hat";
    public const string CROWN = "Crown";
    public const string JESTER_CAP = "Jester Cap";
    public const string MINER_HAT = "Miner Hat";
    public const string SANTA_HAT = "Santa Hat";
    public const string SUNGLASSES = "Sunglasses";
    public const string TOP_HAT = "Top Hat";
    public const string WIZARD_HAT = "Wizard Hat";
    public const string BALLOON_HEAD = "Balloon Head";
    public const string BUBBLE_HELMET = "Bubble Helmet";
    public const string ANTISLOW_RING = "Anti-Slow Ring";
    public const string COLD_RING = "Cold Ring";
    public const string FIRE_BOOTS = "Fire Boots";
    public const string GROWTH_RING = "Growth Ring";
    public const string HAPPY_CLOUD = "Happy Cloud";
    public const string HEAT_RING = "Heat Ring";
    public const string HOME_STAR = "Home Star";
    public const string HOVERBOARD = "Hoverboard";
    public const string ICE_BOOTS = "Ice Boots";
    public const string LIGHT_RING = "Light Ring";
    public const string MUSICBOX = "Musicbox";
    public const string PEACE_RING = "Peace Ring";
    public const string MONSTER_RING = "Monster Ring";
    public const string SPIKE_SHOES = "Spike Shoes";
    public const string UMBRELLA = "Umbrella";
    public const string TELEPORTATION_BELT = "TeleportationBelt";
    public const string WALK_THROUGH_WALLS_BOOTS = "WalkThroughWallsBoots";
    public const string WARDING_HELMET = "Warding Helmet";
    public const string SUN_MOON_DISC = "Sun/Moon Disc";
    public const string WATCH = "Watch";
    public const string WATER_BALLOON = "Water Balloon";

    public string Name;
    public string LocId;
    /// <summary>
    /// GetTooltipString uses LocIds, indexed by upgrade level, when it is non-empty. Otherwise it
    /// falls back to the single LocId.
    /// </summary>
    public string[] LocIds;
    public string HelpString;
    public Texture2D ToolbarIcon;
    public SpriteFrames ToolbarAnimatedIcon;
    public EquipmentSlotType SlotType;
    public ToolTargetingType TargetingType;
    public bool CanThrowAway;

    /// <summary>
    /// A null CanUse means the tool has no restriction. A null Use makes TryUse always return
    /// false.
    /// </summary>
    public ToolCanUseDelegate CanUse;
    public ToolUseDelegate Use;

    public string UpgradeName;
    /// <summary>
    /// Indexed by upgrade level. For example, level 2 with three icons returns ToolbarIcons[2],
    /// while level 3 prints an error and uses ToolbarIcon.
    /// </summary>
    public Texture2D[] ToolbarIcons;

    /// <summary>
    /// Returns true only when Use actually ran. A refusal from CanUse returns false after showing
    /// its translated message, if it has one.
    /// </summary>
    public bool TryUse(Player player, Avatar avatar)
    {
        if (Use == null) { return false; }

        // check if the tool has a restriction on whether it can be used
        if (CanUse != null)
        {
            var canUseResponse = CanUse(avatar);
            if (!canUseResponse.CanUse)
            {
                // display the reason on the client
                if (!string.IsNullOrEmpty(canUseResponse.LocIdResponse))
                {
                    Gameplay.DisplayPlayerResponse(Game.Instance.Tr(canUseResponse.LocIdResponse), Godot.Colors.White);
                }

                // A refused food item eaten at full health (for example HP 100 of MaxHP 100) also
                // flashes the health bar, after any text message.
                if (canUseResponse.SpecialCase == CanUseSpecialCase.ConsumeFood && avatar.HP >= avatar.MaxHP)
                {
                    HealthHUD.Flash();
                }

                return false;
            }
        }

        // Use receives the player, while CanUse was checked against the avatar.
        Use(player);

        return true;
    }

    public Texture2D GetUpgradedToolbarIcon()
    {
        // Without an UpgradeName, loaded save data, or a saved level for that upgrade, the base
        // ToolbarIcon is returned.
        if (UpgradeName != null && Game.LocalPlayerSaveData != null && Game.LocalPlayerSaveData.UpgradeLevels.TryGetValue(UpgradeName, out var level))
        {
            if (level >= 0 && level < ToolbarIcons.Length)
            {
                return ToolbarIcons[level];
            }
            else
            {
                // this should never happen
                GD.PrintErr($"Invalid upgrade level {level} for tool {Name}");
                return ToolbarIcon;
            }
        }
        return ToolbarIcon;
    }

    public string GetTooltipString()
    {
        // Tools with no per-level ids translate LocId in upper case, so LocId must be non-null in
        // that case.
        if (LocIds == null || LocIds.Length == 0)
        {
            return Game.Instance.Tr(LocId.ToUpper());
        }

        var upgrade = Upgrades.GetUpgrade(UpgradeName);
        if (upgrade == null)
        {
            // When the upgrade cannot be found, the raw Name is returned without translation, or
            // an empty string if Name is null.
            return Name ?? "";
        }

        var level = Game.LocalPlayerSaveData.GetUpgradeLevel(UpgradeName);
        // LocIds is indexed directly by the saved level, so it needs an entry for every level
        // GetUpgradeLevel can return.
        return Game.Instance.Tr(LocIds[level]);
    }
}
