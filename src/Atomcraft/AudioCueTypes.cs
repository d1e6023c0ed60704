/*
 * Builds a registry that turns loaded Godot audio streams into numbered cue types, and exposes the
 * numbers through static int fields so the rest of the game can ask for a sound by ID. Init must
 * run before anything else. It creates the CueTypes dictionary, loads each resource with GD.Load
 * and hands it to AddAudioCueType or AddNPCAudioCueType, which use the dictionary's current size
 * as the new ID, so IDs follow call order from 0 upward. After registering the music cues, Init
 * fills the track name map from their IDs, and at the end it builds the ordered sound test list.
 * Lookups by ID log through GD.PrintErr and return null when the ID is absent, and
 * UpdateAudioCueType swaps the stream of an existing ID while keeping its other settings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Godot;

namespace Atomcraft;

/// <summary>
///     Manages the different audio cue types and their associated audio streams.
/// </summary>
public static class AudioCueTypes
{
    /// <summary>
    /// Marker for no cue, returned by GetPickupSound when the material can't be resolved. The add
    /// methods never produce it because a dictionary count is never negative, so it can't collide
    /// with a registered ID.
    /// </summary>
    public const int NONE = -1;
    /// <summary>
    /// ID fields without an initializer hold 0 until Init sets them, so reading one earlier gives a
    /// value that only means something once Init has run. Values come from the order of calls in
    /// Init: GAS_PICKUP is registered first and gets 0, LIQUID_PICKUP gets 1 and SOLID_PICKUP gets
    /// 2.
    /// </summary>
    public static int GAS_PICKUP;
    public static int LIQUID_PICKUP;
    public static int SOLID_PICKUP;
    public static int METAL_PICKUP;
    public static int ROCK_PICKUP;

    /// <summary>
    /// The inventory slot cues are registered right after SOLID_LOOP, so after Init DIRT is 4,
    /// METAL 5, ROCK 6, LIQUID 7 and GAS 8. These are the values GetPickupSound hands back.
    /// </summary>
    public static int INVENTORY_SLOT_DIRT;
    public static int INVENTORY_SLOT_METAL;
    public static int INVENTORY_SLOT_ROCK;
    public static int INVENTORY_SLOT_LIQUID;
    public static int INVENTORY_SLOT_GAS;

    public static int SOLID_LOOP;

    public static int ACHIEVEMENT;
    public static int ACHIEVEMENT_GET;
    public static int AIR_WARNING_LOW;
    public static int AIR_WARNING_MID;
    public static int ALIEN_CALL;
    public static int ALIEN_CALL_5;
    public static int COMMUNICATION;
    public static int CHIME_SUCCESS;
    public static int CLICK_OFF;
    public static int CLICK_ON;
    public static int DISPLAY_LIGHT_UP;
    public static int DISSOLVE;
    public static int BLENDER_START;
    public static int BLENDER_LOOP;
    public static int BLENDER_STOP;
    public static int DRILL_LOOP_1;
    public static int DRILL_WIND_DOWN;
    public static int EAT;
    public static int EXPLOSION;
    public static int FIRE_LOOP;
    public static int FRONT_END_BEEP;
    public static int GAS_ESCAPE;
    public static int GEIGER_CLICK;
    public static int HAMMER;
    public static int HEAL;
    public static int HUB_INVENTORY_PICKUP;
    public static int HUB_INVENTORY_DROP;
    public static int HUB_WINDOW_TICK;
    public static int HURT;
    public static int IMPACT_RUBBER;
    public static int INSERT_CREDIT;
    public static int JUMP_GRASS;
    public static int MENU_CLICK;
    public static int MUSIC_NOTE;
    public static int LASER;
    public static int ELECTROLYZER;
    public static int ELECTROLYZER_2;
    public static int PICKAXE_SUCCESS;
    public static int PICKAXE_FAIL;
    public static int PICKUP_SAND;
    public static int READ_OUT_LINE;
    public static int ROBOT_SHOUT;
    public static int SELECTION;
    public static int SHOOT;
    public static int SHUTDOWN_MINOR;
    public static int SLIME_DAMAGED;
    public static int SLIME_JUMP;
    public static int SWITCH;
    public static int TAKEOFF;
    public static int UI_CHIME;
    public static int UI_DENY;
    public static int UPGRADE_APPLIED;
    public static int VENT;
    public static int TELEPORT;
    public static int WATER_IN;
    public static int WATER_OUT;

    // Music
    public static int MUSIC_ATOMCRAFT_INTRO;
    /// <summary>
    /// Only some music cues get a name in MusicTrackNameToCueTypeId. Init registers the title intro
    /// and loop and the end theme parts but leaves them out of that map.
    /// </summary>
    public static int MUSIC_ATOMCRAFT_LOOP;
    public static int MUSIC_FACINGTHEDARK;
    public static int MUSIC_FROSTYSUMMER;
    public static int MUSIC_PILLARSOFTHEUNDERGROUND;
    public static int MUSIC_SNAPPYDUST;
    public static int MUSIC_STARTINGADVENTURES;
    public static int MUSIC_UNDERGROUNDDYSTOPIA;
    public static int MUSIC_SUNKENCITY;
    public static int MUSIC_GLOWINGCAVE;
    public static int MUSIC_HEATWAVE;
    public static int MUSIC_STARVALLEY;
    public static int MUSIC_ENDTHEME_PART1;
    public static int MUSIC_ENDTHEME_PART2_CRASH;
    public static int MUSIC_ENDTHEME_PART2_ESCAPE;
    public static int MUSIC_ENDTHEME_PART3_CRASH;
    public static int MUSIC_ENDTHEME_PART3_ESCAPE;
    public static int MUSIC_ENDTHEME_PART3_PARTY;

    // Falling By Intensity
    public static int SOLID_FALL_LOOP_BIG;
    public static int SOLID_FALL_LOOP_SMALL;
    public static int SOLID_FALL_SINGLE;

    public static int METAL_FALL_LOOP_BIG;
    public static int METAL_FALL_LOOP_SMALL;
    public static int METAL_FALL_SINGLE;

    public static int ROCK_FALL_LOOP_BIG;
    public static int ROCK_FALL_LOOP_SMALL;
    public static int ROCK_FALL_SINGLE;

    public static int LIQUID_FALL_LOOP_BIG;
    public static int LIQUID_FALL_LOOP_SMALL;
    public static int LIQUID_FALL_SINGLE;

    /// <summary>
    /// These five carry fixed values from their initializers. Init neither registers streams for
    /// them nor reassigns them.
    /// </summary>
    public static int LIQUID_FALL = 100;
    public static int LIQUID_FLOW = 101;
    public static int LIQUID_SPREAD = 102;
    public static int SOLID_IMPACT = 103;
    public static int GAS_MOVEMENT = 104;

    /// <summary>
    /// The ambience cues are registered last in Init, after the end theme, so they take the highest
    /// IDs that Init hands out.
    /// </summary>
    public static int AMBIENCE_DAY;
    public static int AMBIENCE_NIGHT;
    public static int AMBIENCE_RAIN;
    public static int AMBIENCE_SNOW;
    public static int AMBIENCE_LIMESTONE_CAVES;
    public static int AMBIENCE_BURIED_CITY;
    // MUSHROOM_CAVES
    public static int AMBIENCE_MUSHROOM_CAVES;
    // LAVA_CAVES
    public static int AMBIENCE_LAVA_CAVES;

    // Atomcraft tracks:
    public static string TRACKNAME_FACINGTHEDARK { get; } = "FacingTheDark";
    /// <summary>
    /// Each track name here matches the base file name of the music resource it is paired with in
    /// Init, and serves as a key in MusicTrackNameToCueTypeId.
    /// </summary>
    public static string TRACKNAME_FROSTYSUMMER { get; } = "FrostySummer";
    public static string TRACKNAME_PILLARSOFTHEUNDERGROUND { get; } = "PillarsOfTheUnderground";
    public static string TRACKNAME_SNAPPYDUST { get; } = "SnappyDust";
    public static string TRACKNAME_STARTINGADVENTURES { get; } = "StartingAdventures";
    public static string TRACKNAME_UNDERGROUNDDYSTOPIA { get; } = "UndergroundDystopia";
    public static string TRACKNAME_SUNKENCITY { get; } = "SunkenCity";
    public static string TRACKNAME_GLOWINGCAVE { get; } = "GlowingCave";
    public static string TRACKNAME_HEATWAVE { get; } = "Heatwave";
    public static string TRACKNAME_STARVALLEY { get; } = "StarValley";

    /// <summary>
    /// Created once with the class rather than in Init, then filled by Init with the ten TRACKNAME
    /// keys, each mapped to its music cue ID.
    /// </summary>
    public static BidirectionalDictionary<string, int> MusicTrackNameToCueTypeId = new();
    /// <summary>
    /// Null until Init creates it, so any lookup or add before Init throws NullReferenceException.
    /// Keys run from 0 to Count - 1 without gaps as long as entries only enter through the add
    /// methods, because each new key is the count before insertion.
    /// </summary>
    public static Dictionary<int, AudioCueType> CueTypes;
    
    /// <summary>
    /// Ordered list of music cues paired with localization keys, rebuilt by each Init call. An
    /// entry's index is its position in insertion order, starting with the title intro at 0.
    /// </summary>
    public static AudioCueList SoundTestTracks { get; private set; }

    /// <summary>
    /// Pairs a cue ID with a localization key. As a record it compares by value, so two entries
    /// with the same ID and key are equal.
    /// </summary>
    public record AudioCueEntry(int AudioCueTypeId, string LocalizedStringId);

    /// <summary>
    /// Thin wrapper over a list that keeps entries in insertion order and allows duplicates. The
    /// public GetEnumerator method makes foreach work even though the class implements no
    /// enumerable interface, but LINQ methods do not apply to it.
    /// </summary>
    public class AudioCueList
    {
        private readonly List<AudioCueEntry> _entries = new();

        public int Count => _entries.Count;

        // Access by array-like syntax
        public AudioCueEntry this[int index] => _entries[index];

        // Add a new entry
        public void Add(int audioCueTypeId, string localizedStringId)
        {
            _entries.Add(new AudioCueEntry(audioCueTypeId, localizedStringId));
        }

        // Define methods to get localized string ID for an audio cue type
        public int GetAudioCueTypeId(int index)
        {
            // Like the indexer, an index outside 0 to Count - 1 throws ArgumentOutOfRangeException
            // from the underlying list.
            return _entries[index].AudioCueTypeId;
        }

        public string GetLocalizedStringId(int index)
        {
            return _entries[index].LocalizedStringId;
        }

        /// <summary>
        /// Because this returns the list's own enumerator, adding an entry while a foreach is
        /// running makes the next step throw InvalidOperationException.
        /// </summary>
        public IEnumerator<AudioCueEntry> GetEnumerator()
        {
            return _entries.GetEnumerator();
        }
    }

    /// <summary>
    ///     Gets the AudioStream associated with a specific AudioCueType ID.
    /// </summary>
    /// <param name="id">The ID of the AudioCueType.</param>
    /// <returns>The AudioStream associated with the specified AudioCueType ID.</returns>
    public static AudioStream GetAudioStreamForCueType(int id)
    {
        // TryGetValue avoids the KeyNotFoundException that the indexer would throw for an unknown
        // ID such as NONE. The miss is logged instead and null is returned, so callers must check
        // the result.
        if (CueTypes.TryGetValue(id, out AudioCueType? value))
            return value.Stream;
        GD.PrintErr($"AudioCueTypes->GetAudioStreamForCueType: No AudioCueType found for ID {id}");
        return null;
    }

    /// <summary>
    /// Same lookup as GetAudioStreamForCueType, but returns the whole entry, giving callers its
    /// cooldown, looping, volume, cutoff and category settings along with the stream.
    /// </summary>
    public static AudioCueType GetAudioCueType(int id)
    {
        if (CueTypes.TryGetValue(id, out AudioCueType? value))
            return value;
        GD.PrintErr($"AudioCueTypes->GetAudioCueType: No AudioCueType found for ID {id}");
        return null;
    }

    /// <summary>
    ///     Returns the audio cue for the material pickup sound based off of the material's state.
    ///     Handles Gas State materials and Liquid State materials by hardcoded cue,
    ///     all others materials are handled by BaseMaterial.MaterialAudioTypeId.
    /// </summary>
    /// <param name="materialTypeId">The material type identifier.</param>
    /// <returns>The audio cue for the given material.</returns>
    public static int GetPickupSound(short materialTypeId)
    {
        // An unknown material ID, or a lookup that yields null, falls through to NONE, so callers
        // must handle -1.
        if (Materials.TryGetBaseMaterial(materialTypeId, out BaseMaterial? material))
        {
            if (material != null)
            {
                // State wins over the audio type: a gas or liquid material gets the gas or liquid
                // slot cue whatever its MaterialAudioTypeId is.
                if (material.State == MaterialState.Gas)
                    return INVENTORY_SLOT_GAS;
                if (material.State == MaterialState.Liquid)
                    return INVENTORY_SLOT_LIQUID;

                // Only audio type values 2 and 3 pick a dedicated cue, and every other value falls
                // to the dirt cue. For example, a solid material with audio type 3 returns
                // INVENTORY_SLOT_ROCK, which is 6 after Init.
                return material.MaterialAudioTypeId switch
                {
                    2 => INVENTORY_SLOT_METAL,
                    3 => INVENTORY_SLOT_ROCK,
                    _ => INVENTORY_SLOT_DIRT
                };
            }
        }

        return NONE;
    }

    /// <summary>
    ///     Initializes the AudioCueTypes by loading audio streams and assigning them to specific AudioCueType IDs.
    /// </summary>
    public static void Init()
    {
        // Creating a new dictionary resets the ID counter. A second call to Init therefore
        // registers everything again from 0 and, with the same call order, gives each field the
        // same ID as before.
        CueTypes = new Dictionary<int, AudioCueType>();

        // Registration order is the ID order. Inserting, removing or moving any call shifts the
        // IDs of every cue registered after it.
        GAS_PICKUP = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/Wind-024.wav"), 0f, true);
        LIQUID_PICKUP = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/Water-034.wav"), 0f, true);
        SOLID_PICKUP = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/Earth-022.wav"), 0f, true);

        SOLID_LOOP = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/EarthLoop.wav"), 0f, true);

        // InventorySlot ones:
        INVENTORY_SLOT_DIRT = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Dirt_Pour_OneShot_03.wav"), 0f);
        INVENTORY_SLOT_METAL = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Metal_Pour_Small_04.wav"), 0f);
        INVENTORY_SLOT_ROCK = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Rock_Loop_Small_03.wav"), 0f);
        INVENTORY_SLOT_LIQUID = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Liquid_Pickup.wav"), 0f);
        INVENTORY_SLOT_GAS = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/whoosh_1.wav"), 0f);

        // The second argument is the cooldown in seconds. The looping flag defaults to false, so
        // only calls that pass true register looping cues.
        ACHIEVEMENT = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/achievement.wav"), 0.5f);
        ACHIEVEMENT_GET = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/achievement_get.wav"), 0.5f);
        AIR_WARNING_LOW = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/magnetic_stab.wav"), 0.25f);
        AIR_WARNING_MID = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/ambient_beep.wav"), 0.25f);
        // NPC cues go through AddNPCAudioCueType, which shares the same counter, so they
        // interleave with sound effects: ALIEN_CALL gets 13 right after AIR_WARNING_MID's 12.
        ALIEN_CALL = AddNPCAudioCueType(GD.Load<AudioStream>("res://Sounds/alien_call.wav"), 0.25f);
        ALIEN_CALL_5 = AddNPCAudioCueType(GD.Load<AudioStream>("res://Sounds/alien_call_5.wav"), 0.25f);
        CHIME_SUCCESS = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/chime_success.wav"), 0.25f);
        CLICK_OFF = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/click_off.wav"), 0f);
        CLICK_ON = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/click_on.wav"), 0f);
        COMMUNICATION = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/communication.wav"), 0.25f);
        DISPLAY_LIGHT_UP = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/display_light_up.wav"), 0.25f);
        DISSOLVE = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/drop_liquid_heavy.wav"), 0.25f);
        BLENDER_START = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Blender_Start_Trimmed.wav"), 0.25f);
        BLENDER_LOOP = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Blender_Loop.wav"), 0f, true);
        BLENDER_STOP = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Blender_Stop.wav"), 0.25f);
        DRILL_LOOP_1 = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/MotorE2.wav"), 0, true);
        DRILL_WIND_DOWN = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/MotorE2WindDown.wav"), 0.25f);
        EAT = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/eat.wav"), 0.25f);
        EXPLOSION = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/explosion_big_1.wav"), 0.25f);
        // FIRE_LOOP is the only cue given a numberOfInstancesForMaxVolume above 1, here 100. Every
        // other call either leaves the default of 1 or passes 1 explicitly.
        FIRE_LOOP = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/Fire-015.wav"), 0, true, 100);
        // FRONT_END_BEEP loads the same file as AIR_WARNING_MID but is a separate entry with its
        // own ID and settings.
        FRONT_END_BEEP = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/ambient_beep.wav"), 0.25f);
        GAS_ESCAPE = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/gas_escape.wav"), 0.25f);
        GEIGER_CLICK = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/geiger_click.wav"), 0f);
        HAMMER = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/Hammer - 1 (Single 1).wav"), 0.01f);
        HEAL = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/heal.wav"), 0.25f);
        HUB_INVENTORY_PICKUP = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/hub_inventory_pickup.wav"), 0.25f);
        HUB_INVENTORY_DROP = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/hub_inventory_drop.wav"), 0.25f);
        HUB_WINDOW_TICK = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/hub_window_tick.wav"), 0.25f);
        HURT = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/Player Grunt - 3.wav"), 0.25f);
        IMPACT_RUBBER = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/impact_rubber.wav"), 0.25f);
        INSERT_CREDIT = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/insert_credit.wav"), 0.25f);
        JUMP_GRASS = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/Grass Footstep 6.wav"), 0f);
        MENU_CLICK = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/menu_click_1.wav"), 0f);
        MUSIC_NOTE = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/ting.wav"), 0f);

        // The positional arguments here are a cooldown of 1.57 seconds, looping set to true and
        // one instance for full volume.
        ELECTROLYZER = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/electricity_1.wav"), 1.57f, true, 1);
        ELECTROLYZER_2 = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/electricity_2.wav"), 1.57f, true, 1);
        // LASER is the only cue registered with instantCutoffWhenStopped set to true, and it loops
        // with no cooldown.
        LASER = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/laser_beam_14_loop.wav"), 0, true, 1, true);
        PICKAXE_FAIL = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/pickaxe_fail.wav"), 0.25f);
        PICKAXE_SUCCESS = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/pickaxe_success.wav"), 0.25f);
        PICKUP_SAND = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/pickup_liquid.wav"), 0.25f);
        READ_OUT_LINE = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/read_out_line.wav"), 0.25f);
        ROBOT_SHOUT = AddNPCAudioCueType(GD.Load<AudioStream>("res://Sounds/robot_shout.wav"), 0.25f);
        SELECTION = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/selection.wav"), 0.1f);
        SHOOT = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/shoot.wav"), 0.25f);
        SHUTDOWN_MINOR = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/shutdown_minor.wav"), 0.25f);
        // SLIME_DAMAGED and SLIME_JUMP load alien call files but still get their own IDs and,
        // because they go through the NPC method, the NPC category.
        SLIME_DAMAGED = AddNPCAudioCueType(GD.Load<AudioStream>("res://Sounds/alien_call_6.wav"), 0.25f);
        SLIME_JUMP = AddNPCAudioCueType(GD.Load<AudioStream>("res://Sounds/alien_call_10.wav"), 0.1f);
        SWITCH = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/switch.wav"), 0.25f);
        TAKEOFF = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/takeoff.wav"), 0.25f);
        TELEPORT = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/teleport.wav"), 0f);
        UI_CHIME = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/ui_chime.wav"), 0.01f);
        UI_DENY = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/ui_deny.wav"), 0.25f);
        UPGRADE_APPLIED = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/upgrade_applied.wav"), 0.25f);
        VENT = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/vent.wav"), 0.25f);
        WATER_IN = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/water - in.wav"), 0.25f);
        WATER_OUT = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/water - out.wav"), 0.25f);

        // For Falling Intensities
        SOLID_FALL_LOOP_BIG = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Dirt_Pour_Loop_02.wav"), 0, true);
        SOLID_FALL_LOOP_SMALL = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Dirt_Pour_Loop_01.wav"), 0, true);
        SOLID_FALL_SINGLE = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Dirt_03.wav"), 0.25f);

        LIQUID_FALL_LOOP_BIG =
            AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Liquid_Pour_Loop_02.wav"), 0, true);
        LIQUID_FALL_LOOP_SMALL =
            AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Liquid_Pour_Loop_01.wav"), 0, true);
        LIQUID_FALL_SINGLE = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Liquid_02.wav"), 0.5f);

        // The big and small metal loops load one file, so they differ only by ID. The rock pair
        // below does the same.
        METAL_FALL_LOOP_BIG = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Metal_Pour_Small_Loop_1.wav"), 0, true);
        METAL_FALL_LOOP_SMALL = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Metal_Pour_Small_Loop_1.wav"), 0, true);
        METAL_FALL_SINGLE = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Metal_01.wav"), 0.5f);

        ROCK_FALL_LOOP_BIG = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Rock_Pour_Small_Loop_1.wav"), 0, true);
        ROCK_FALL_LOOP_SMALL = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Rock_Pour_Small_Loop_1.wav"), 0, true);
        ROCK_FALL_SINGLE = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Rock_04.wav"), 0.5f);
        
        // Atomcraft Music
        MUSIC_ATOMCRAFT_INTRO = AddAudioCueType(GD.Load<AudioStream>("res://Music/Atomcraft_TitleTheme.ogg"), 0f);
        MUSIC_ATOMCRAFT_LOOP = AddAudioCueType(GD.Load<AudioStream>("res://Music/Atomcraft_Title_Loop.ogg"), 0f);
        // Each music cue from here through StarValley gets a TRACKNAME key in
        // MusicTrackNameToCueTypeId right after this block, so these fields must be assigned
        // before the map is filled.
        MUSIC_FACINGTHEDARK = AddAudioCueType(GD.Load<AudioStream>("res://Music/FacingTheDark.ogg"), 0f);
        MUSIC_FROSTYSUMMER = AddAudioCueType(GD.Load<AudioStream>("res://Music/FrostySummer.ogg"), 0f);
        MUSIC_PILLARSOFTHEUNDERGROUND = AddAudioCueType(GD.Load<AudioStream>("res://Music/PillarsOfTheUnderground.ogg"), 0f);
        MUSIC_SNAPPYDUST = AddAudioCueType(GD.Load<AudioStream>("res://Music/SnappyDust.ogg"), 0f);
        MUSIC_STARTINGADVENTURES = AddAudioCueType(GD.Load<AudioStream>("res://Music/StartingAdventures.ogg"), 0f);
        MUSIC_UNDERGROUNDDYSTOPIA = AddAudioCueType(GD.Load<AudioStream>("res://Music/UndergroundDystopia.ogg"), 0f);
        MUSIC_SUNKENCITY = AddAudioCueType(GD.Load<AudioStream>("res://Music/SunkenCity.ogg"), 0f);
        MUSIC_GLOWINGCAVE = AddAudioCueType(GD.Load<AudioStream>("res://Music/GlowingCave.ogg"), 0f);
        MUSIC_HEATWAVE = AddAudioCueType(GD.Load<AudioStream>("res://Music/Heatwave.ogg"), 0f);
        MUSIC_STARVALLEY = AddAudioCueType(GD.Load<AudioStream>("res://Music/StarValley.ogg"), 0f);
        
        // Add all Godot AudioStream track names to dictionary
        MusicTrackNameToCueTypeId[TRACKNAME_FACINGTHEDARK] = MUSIC_FACINGTHEDARK;
        // The map is filled after the music cues are registered because it stores their IDs. On
        // the first Init, filling it before registration would store 0 for every track.
        MusicTrackNameToCueTypeId[TRACKNAME_FROSTYSUMMER] = MUSIC_FROSTYSUMMER;
        MusicTrackNameToCueTypeId[TRACKNAME_PILLARSOFTHEUNDERGROUND] = MUSIC_PILLARSOFTHEUNDERGROUND;
        MusicTrackNameToCueTypeId[TRACKNAME_SNAPPYDUST] = MUSIC_SNAPPYDUST;
        MusicTrackNameToCueTypeId[TRACKNAME_STARTINGADVENTURES] = MUSIC_STARTINGADVENTURES;
        MusicTrackNameToCueTypeId[TRACKNAME_UNDERGROUNDDYSTOPIA] = MUSIC_UNDERGROUNDDYSTOPIA;
        MusicTrackNameToCueTypeId[TRACKNAME_SUNKENCITY] = MUSIC_SUNKENCITY;
        MusicTrackNameToCueTypeId[TRACKNAME_GLOWINGCAVE] = MUSIC_GLOWINGCAVE;
        MusicTrackNameToCueTypeId[TRACKNAME_HEATWAVE] = MUSIC_HEATWAVE;
        MusicTrackNameToCueTypeId[TRACKNAME_STARVALLEY] = MUSIC_STARVALLEY;
        
        // Game Over Theme
        MUSIC_ENDTHEME_PART1 = AddAudioCueType(GD.Load<AudioStream>("res://Music/Mus_EndTheme_Planet_Asteroids.wav"), 0f);
        MUSIC_ENDTHEME_PART2_CRASH = AddAudioCueType(GD.Load<AudioStream>("res://Music/Mus_EndTheme_Asteroid_Crash.wav"), 0f);
        MUSIC_ENDTHEME_PART2_ESCAPE = AddAudioCueType(GD.Load<AudioStream>("res://Music/Mus_EndTheme_Asteroid_Credits.wav"), 0f);
        MUSIC_ENDTHEME_PART3_CRASH = AddAudioCueType(GD.Load<AudioStream>("res://Music/Mus_EndTheme_Coda_Crash.wav"), 0f);
        MUSIC_ENDTHEME_PART3_ESCAPE =
            AddAudioCueType(GD.Load<AudioStream>("res://Music/Mus_EndTheme_Coda_FlyingHome.wav"), 0f);
        MUSIC_ENDTHEME_PART3_PARTY = AddAudioCueType(GD.Load<AudioStream>("res://Music/Mus_EndTheme_Coda_SpaceDiner.wav"), 0f);

        AMBIENCE_DAY = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Ambience_Day.wav"), 0f);
        AMBIENCE_NIGHT = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Ambience_Night.wav"), 0f);
        AMBIENCE_RAIN = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Ambience_Rain.wav"), 0f);
        AMBIENCE_SNOW = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Ambience_Snow_Base.wav"), 0f);
        AMBIENCE_LIMESTONE_CAVES =
            AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Ambience_LimestoneCaves (1).wav"), 0f);
        AMBIENCE_BURIED_CITY = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Ambience_BuriedCity.wav"), 0f);
        AMBIENCE_MUSHROOM_CAVES = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Ambience_MushroomForest.wav"), 0f);
        AMBIENCE_LAVA_CAVES = AddAudioCueType(GD.Load<AudioStream>("res://Sounds/SFX_Ambience_Lava.wav"), 0f);

        // A new list is made on every Init, so repeated calls do not double its entries. Insertion
        // order sets each entry's index, with the title intro at 0 and StarValley at 10.
        SoundTestTracks = new AudioCueList();
        SoundTestTracks.Add(MUSIC_ATOMCRAFT_INTRO, "MUSIC_TRACK_NAME_TITLE_THEME");
        SoundTestTracks.Add(MUSIC_FACINGTHEDARK, "MUSIC_TRACK_NAME_FACING_THE_DARK");
        SoundTestTracks.Add(MUSIC_FROSTYSUMMER, "MUSIC_TRACK_NAME_FROSTY_SUMMER");
        SoundTestTracks.Add(MUSIC_PILLARSOFTHEUNDERGROUND, "MUSIC_TRACK_NAME_PILLARS_OF_THE_UNDERGROUND");
        SoundTestTracks.Add(MUSIC_SNAPPYDUST, "MUSIC_TRACK_NAME_SNAPPY_DUST");
        SoundTestTracks.Add(MUSIC_STARTINGADVENTURES, "MUSIC_TRACK_NAME_STARTING_ADVENTURES");
        SoundTestTracks.Add(MUSIC_UNDERGROUNDDYSTOPIA, "MUSIC_TRACK_NAME_UNDERGROUND_DYSTOPIA");
        SoundTestTracks.Add(MUSIC_SUNKENCITY, "MUSIC_TRACK_NAME_SUNKEN_CITY");
        SoundTestTracks.Add(MUSIC_GLOWINGCAVE, "MUSIC_TRACK_NAME_GLOWING_CAVE");
        SoundTestTracks.Add(MUSIC_HEATWAVE, "MUSIC_TRACK_NAME_HEATWAVE");
        SoundTestTracks.Add(MUSIC_STARVALLEY, "MUSIC_TRACK_NAME_STARVALLEY");
    }

    /// <summary>
    ///     Adds a new AudioCueType with the specified AudioStream.
    /// </summary>
    /// <param name="audioStream">The AudioStream to associate with the AudioCueType.</param>
    /// <param name="cooldownTime">
    ///     The cooldown (in seconds) before an audio cue can be replayed after it has finished
    ///     playing. 0 for no cooldown time.
    /// </param>
    /// <param name="isLooping">If true, the sound is to loop infinitely.</param>
    /// <param name="numberOfInstancesForMaxVolume">
    ///     The number of instances for this cue to increase the volume. Default 1 -
    ///     not softened.
    /// </param>
    /// <param name="instantCutoffWhenStopped">
    ///     Whether or not the sound should instantly stop when a stop signal is given. Should
    ///     only be used with short enough sounds that are expected to loop when held.
    /// </param>
    /// <returns>The ID of the newly added AudioCueType.</returns>
    public static int AddAudioCueType(AudioStream audioStream, float cooldownTime, bool isLooping = false,
        float numberOfInstancesForMaxVolume = 1, bool instantCutoffWhenStopped = false)
    {
        // The count works as the next ID only because nothing in this class removes entries. For
        // example, after removing key 0 from entries 0, 1 and 2, Count would be 2 and the next add
        // would overwrite ID 2.
        int id = CueTypes.Count; // Using count as the next available ID
        // Every cue from this method gets the SoundEffect category. Assigning through the indexer
        // rather than calling Add means an existing key would be replaced silently instead of
        // throwing.
        CueTypes[id] = new AudioCueType(id, audioStream, cooldownTime, isLooping, numberOfInstancesForMaxVolume,
            instantCutoffWhenStopped, AudioCueCategory.SoundEffect);
        return id;
    }

    /// <summary>
    /// Private twin of AddAudioCueType that differs only in tagging the entry with the NPC
    /// category, so only code inside this class can register NPC cues.
    /// </summary>
    private static int AddNPCAudioCueType(AudioStream audioStream, float cooldownTime, bool isLooping = false,
        float numberOfInstancesForMaxVolume = 1, bool instantCutoffWhenStopped = false)
    {
        // Shares CueTypes and its count with AddAudioCueType, so NPC and sound effect IDs come
        // from one sequence.
        int id = CueTypes.Count; // Using count as the next available ID
        CueTypes[id] = new AudioCueType(id, audioStream, cooldownTime, isLooping, numberOfInstancesForMaxVolume,
            instantCutoffWhenStopped, AudioCueCategory.NPC);
        return id;
    }

    /// <summary>
    ///     Updates the AudioStream associated with a specific AudioCueType ID.
    /// </summary>
    /// <param name="id">The ID of the AudioCueType.</param>
    /// <param name="newAudioStream">The new AudioStream to associate with the AudioCueType.</param>
    public static void UpdateAudioCueType(int id, AudioStream newAudioStream)
    {
        // A new AudioCueType replaces the old one, copying the ID, cooldown, looping, volume,
        // cutoff and category so that only the stream changes. An object fetched earlier through
        // GetAudioCueType keeps the old stream. An unknown ID is only logged, and nothing is
        // added.
        if (CueTypes.TryGetValue(id, out AudioCueType? existingCueType))
            CueTypes[id] = new AudioCueType(id, newAudioStream, existingCueType.CooldownTime, existingCueType.IsLooping,
                existingCueType.NumberOfInstancesForMaxVolume, existingCueType.InstantCutoffWhenStopped,
                existingCueType.Category);
        else
            GD.PrintErr($"AudioCueTypes->UpdateAudioCueType: No AudioCueType found for ID {id}");
    }
}
