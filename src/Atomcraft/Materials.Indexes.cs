/*
 * Declares the numeric ids the simulation uses to name materials, the per-material lookup tables,
 * and a few helpers built on those ids. The negative constants are fixed. The other ids are
 * mutable static shorts, and InitializeMaterialReferences in Materials.cs assigns the ones it
 * resolves by name. Until then a field holds 0, or -3 for the neon trio. The private arrays are
 * indexed by the same ids; SaturateReferences allocates and fills them, and the getters in
 * Materials.cs read them. The helper methods compare an incoming id against the resolved fields,
 * so their answers only mean something after Init has run.
 */
using Godot;
using System.Runtime.CompilerServices;
namespace Atomcraft{
   public static partial class Materials{
      /// <summary>
      /// Cell ids that are not materials. Material ids are handed out from 0 in load order (Sand
      /// first), so these are negative. An empty cell holds -1 (new fields are filled with it, and
      /// it is the "None" id), and SimField.Get returns -2 for a position outside the field, which
      /// is also the border that heat does not flow into. UNKNOWN is an id that is neither.
      /// </summary>
      public const short EMPTY = -1;
      /// <summary>
      /// AIR and VOID are aliases of EMPTY, so comparing against any of the three matches the same
      /// cell value. A field whose name lookup failed also ends up as -1, because GetBaseMaterialId
      /// returns -1 for an unknown name, so it compares equal to these as well.
      /// </summary>
      public const short AIR = -1;
      public const short VOID = -1;
      /// <summary>
      /// NO_SIMULATE has the same value as OUT_OF_BOUNDS. Both lie below EMPTY and outside every
      /// table's range, so the range-checked getters in Materials.cs return their fallback for
      /// them.
      /// </summary>
      public const short OUT_OF_BOUNDS = -2;
      public const short NO_SIMULATE = -2;
      /// <summary>
      /// This is also the starting value of NEON, NEON_GLOWING and NEON_FADING, so those three read
      /// as UNKNOWN until InitializeMaterialReferences resolves them.
      /// </summary>
      public const short UNKNOWN = -3;
      /// <summary>
      /// Non-constant ids start at the default 0, which is also the id Init gives the first
      /// registered material, Sand. An id is a position in registration order. The built-in
      /// subclasses come first, then every other loaded type, user-directory ones included. Adding
      /// or removing a loaded type can therefore shift the ids that follow it.
      /// </summary>
      public static short SAND;
      public static short DIRT;
      public static short GRANITE;
      public static short ICE;
      public static short WATER;
      public static short STEAM;
      public static short SULFURIC_ACID;
      public static short SULFUR;
      public static short LOX;
      public static short SILICON;
      public static short HYDROGEN_GAS;
      public static short PLANT;
      public static short OXYGEN_GAS;
      public static short ALLOW_SOLIDS;
      public static short GOLD;
      public static short CARBON;
      public static short RUBBER_UP;
      public static short RUBBER_DOWN;
      public static short RUBBER_LEFT;
      public static short RUBBER_RIGHT;
      public static short GUN_UP;
      public static short GUN_DOWN;
      public static short GUN_LEFT;
      public static short GUN_RIGHT;
      public static short GUN_UP_ON;
      public static short GUN_DOWN_ON;
      public static short GUN_LEFT_ON;
      public static short GUN_RIGHT_ON;
      public static short GUN_LOADED_UP;
      public static short GUN_LOADED_DOWN;
      public static short GUN_LOADED_LEFT;
      public static short GUN_LOADED_RIGHT;
      public static short GUN_LOADED_UP_ON;
      public static short GUN_LOADED_DOWN_ON;
      public static short GUN_LOADED_LEFT_ON;
      public static short GUN_LOADED_RIGHT_ON;
      public static short BULLET_UP;
      public static short BULLET_DOWN;
      public static short BULLET_LEFT;
      public static short BULLET_RIGHT;
      public static short CARBON_DIOXIDE;
      public static short OIL;
      public static short CRUDE_OIL;
      public static short POTASSIUM;
      public static short CARBON_MONOXIDE;
      public static short FERRIC_OXIDE;
      public static short HYDROCHLORIC_ACID;
      public static short ZINC;
      public static short COPPER;
      public static short IRON;
      public static short MOLTEN_IRON;
      public static short STEEL;
      /// <summary>
      /// Only these three fields start at UNKNOWN rather than 0. InitializeMaterialReferences
      /// replaces all three; NEON comes from the material named Neon.
      /// </summary>
      public static short NEON =              -3;
      public static short NEON_GLOWING =      -3;
      public static short NEON_FADING =       -3;
      public static short GRASS_CUT;
      public static short GRASS;
      public static short GRASS2;
      public static short GRASS_SEED;
      public static short GRASS_ROOTS;
      public static short GRASS2_ROOTS;
      /// <summary>
      /// The trunk fields run from 25 down to 1, and InitializeCustomClasses registers Trunk25
      /// through Trunk1 in that order with nothing in between. The resolved ids are therefore
      /// consecutive: if TRUNK25 resolves to n, then TRUNK24 is n + 1 and TRUNK1 is n + 24.
      /// </summary>
      public static short TRUNK25;
      public static short TRUNK24;
      public static short TRUNK23;
      public static short TRUNK22;
      public static short TRUNK21;
      public static short TRUNK20;
      public static short TRUNK19;
      public static short TRUNK18;
      public static short TRUNK17;
      public static short TRUNK16;
      public static short TRUNK15;
      public static short TRUNK14;
      public static short TRUNK13;
      public static short TRUNK12;
      public static short TRUNK11;
      public static short TRUNK10;
      public static short TRUNK9;
      public static short TRUNK8;
      public static short TRUNK7;
      public static short TRUNK6;
      public static short TRUNK5;
      public static short TRUNK4;
      public static short TRUNK3;
      public static short TRUNK2;
      public static short TRUNK1;
      /// <summary>
      /// The branches are registered straight after Trunk1, left 5 to 1 and then right 5 to 1.
      /// LEFTBRANCH5 is therefore one more than TRUNK1, and RIGHTBRANCH5 is one more than
      /// LEFTBRANCH1.
      /// </summary>
      public static short LEFTBRANCH5;
      public static short LEFTBRANCH4;
      public static short LEFTBRANCH3;
      public static short LEFTBRANCH2;
      public static short LEFTBRANCH1;
      public static short RIGHTBRANCH5;
      public static short RIGHTBRANCH4;
      public static short RIGHTBRANCH3;
      public static short RIGHTBRANCH2;
      public static short RIGHTBRANCH1;
      public static short BASALTIC_LAVA;
      public static short BURNING_COAL;
      public static short WHEAT_GRAIN;
      public static short WHEAT_STALK_1;
      public static short WHEAT_STALK_LOW_1;
      public static short SUGAR_CANE;
      public static short SUGAR_CANE_STALK_1;
      public static short SUGAR_CANE_STALK_3;
      public static short ROSE_SEED;
      public static short MARIGOLD_SEED;
      public static short SUNFLOWER_SEED;
      public static short CORNFLOWER_SEED;
      public static short VIOLET_SEED;
      public static short ROSE_PETAL;
      public static short MARIGOLD_PETAL;
      public static short SUNFLOWER_PETAL;
      public static short CORNFLOWER_PETAL;
      public static short VIOLET_PETAL;
      public static short COPPER_WIRE;
      public static short COPPER_WIRE_ON;
      public static short COPPER_WIRE_TURNING_OFF;
      public static short COPPER_WIRE_OFF;
      public static short ZINC_WIRE;
      public static short ZINC_WIRE_ON;
      public static short ZINC_WIRE_TURNING_OFF;
      public static short ZINC_WIRE_OFF;
      public static short ALUMINUM_WIRE;
      public static short ALUMINUM_WIRE_ON;
      public static short ALUMINUM_WIRE_TURNING_OFF;
      public static short ALUMINUM_WIRE_OFF;
      public static short SILVER_WIRE;
      public static short SILVER_WIRE_ON;
      public static short SILVER_WIRE_TURNING_OFF;
      public static short SILVER_WIRE_OFF;
      public static short GOLD_WIRE;
      public static short GOLD_WIRE_ON;
      public static short GOLD_WIRE_TURNING_OFF;
      public static short GOLD_WIRE_OFF;
      public static short HEAT_RESISTANT_WIRE;
      public static short HEAT_RESISTANT_WIRE_ON;
      public static short HEAT_RESISTANT_WIRE_TURNING_OFF;
      public static short HEAT_RESISTANT_WIRE_OFF;
      public static short PULSAR_ON;
      public static short PULSAR_OFF;
      public static short BUTTON_OFF;
      public static short BUTTON_ON;
      public static short BUTTON_FADING;
      public static short SWITCH_OFF;
      public static short SWITCH_ON;
      public static short SENSOR;
      public static short HEAT_RESISTANT_SENSOR;
      public static short TRAPDOOR;
      public static short TRAPDOOR_OPEN;
      public static short TRAPDOOR_CLOSING;
      public static short AND_GATE_DOWN_OFF;
      public static short AND_GATE_DOWN_ON;
      public static short AND_GATE_UP_OFF;
      public static short AND_GATE_UP_ON;
      public static short AND_GATE_LEFT_OFF;
      public static short AND_GATE_LEFT_ON;
      public static short AND_GATE_RIGHT_OFF;
      public static short AND_GATE_RIGHT_ON;
      public static short XOR_GATE_DOWN_ON;
      public static short XOR_GATE_DOWN_OFF;
      public static short XOR_GATE_UP_ON;
      public static short XOR_GATE_UP_OFF;
      public static short XOR_GATE_LEFT_ON;
      public static short XOR_GATE_LEFT_OFF;
      public static short XOR_GATE_RIGHT_ON;
      public static short XOR_GATE_RIGHT_OFF;
      public static short OR_GATE_DOWN_ON;
      public static short OR_GATE_DOWN_OFF;
      public static short OR_GATE_UP_ON;
      public static short OR_GATE_UP_OFF;
      public static short OR_GATE_LEFT_ON;
      public static short OR_GATE_LEFT_OFF;
      public static short OR_GATE_RIGHT_ON;
      public static short OR_GATE_RIGHT_OFF;
      public static short NOT_GATE_DOWN_ON;
      public static short NOT_GATE_DOWN_OFF;
      public static short NOT_GATE_UP_ON;
      public static short NOT_GATE_UP_OFF;
      public static short NOT_GATE_LEFT_ON;
      public static short NOT_GATE_LEFT_OFF;
      public static short NOT_GATE_RIGHT_ON;
      public static short NOT_GATE_RIGHT_OFF;
      public static short LATCH_DOWN_ON;
      public static short LATCH_DOWN_OFF;
      public static short LATCH_UP_ON;
      public static short LATCH_UP_OFF;
      public static short LATCH_LEFT_ON;
      public static short LATCH_LEFT_OFF;
      public static short LATCH_RIGHT_ON;
      public static short LATCH_RIGHT_OFF;
      public static short LATCH_DOWN_ON_REST;
      public static short LATCH_DOWN_OFF_REST;
      public static short LATCH_UP_ON_REST;
      public static short LATCH_UP_OFF_REST;
      public static short LATCH_LEFT_ON_REST;
      public static short LATCH_LEFT_OFF_REST;
      public static short LATCH_RIGHT_ON_REST;
      public static short LATCH_RIGHT_OFF_REST;
      public static short LATCH;
      public static short ANTIMONY;
      public static short ARSENIC;
      public static short BERYLLIUM;
      public static short BISMUTH;
      public static short GALLIUM;
      public static short GERMANIUM;
      public static short HAFNIUM;
      public static short IRIDIUM;
      public static short NEODYMIUM;
      public static short OSMIUM;
      public static short PLATINUM;
      public static short RUBIDIUM;
      public static short SCANDIUM;
      public static short TITANIUM;
      public static short TUNGSTEN;
      public static short VANADIUM;
      public static short XENON;
      public static short YEAST;
      public static short HEATING_ELEMENT_500;
      public static short HEATING_ELEMENT_1000;
      public static short HEATING_ELEMENT_1500;
      public static short HEATING_ELEMENT_2000;
      public static short COOLING_ELEMENT;
      public static short COOLING_ELEMENT_150;
      public static short COOLING_ELEMENT_273;
      public static short BITS_OF_HEATING_ELEMENT;
      public static short BITS_OF_COOLING_ELEMENT;
      /// <summary>
      /// There are twelve notes for each state (off, on, fading). The GetMusicNote_ helpers below
      /// select one by a semitone number from 0 to 11.
      /// </summary>
      public static short MUSIC_NOTE_OFF_0;
      public static short MUSIC_NOTE_ON_0;
      public static short MUSIC_NOTE_FADING_0;
      public static short MUSIC_NOTE_OFF_1;
      public static short MUSIC_NOTE_ON_1;
      public static short MUSIC_NOTE_FADING_1;
      public static short MUSIC_NOTE_OFF_2;
      public static short MUSIC_NOTE_ON_2;
      public static short MUSIC_NOTE_FADING_2;
      public static short MUSIC_NOTE_OFF_3;
      public static short MUSIC_NOTE_ON_3;
      public static short MUSIC_NOTE_FADING_3;
      public static short MUSIC_NOTE_OFF_4;
      public static short MUSIC_NOTE_ON_4;
      public static short MUSIC_NOTE_FADING_4;
      public static short MUSIC_NOTE_OFF_5;
      public static short MUSIC_NOTE_ON_5;
      public static short MUSIC_NOTE_FADING_5;
      public static short MUSIC_NOTE_OFF_6;
      public static short MUSIC_NOTE_ON_6;
      public static short MUSIC_NOTE_FADING_6;
      public static short MUSIC_NOTE_OFF_7;
      public static short MUSIC_NOTE_ON_7;
      public static short MUSIC_NOTE_FADING_7;
      public static short MUSIC_NOTE_OFF_8;
      public static short MUSIC_NOTE_ON_8;
      public static short MUSIC_NOTE_FADING_8;
      public static short MUSIC_NOTE_OFF_9;
      public static short MUSIC_NOTE_ON_9;
      public static short MUSIC_NOTE_FADING_9;
      public static short MUSIC_NOTE_OFF_10;
      public static short MUSIC_NOTE_ON_10;
      public static short MUSIC_NOTE_FADING_10;
      public static short MUSIC_NOTE_OFF_11;
      public static short MUSIC_NOTE_ON_11;
      public static short MUSIC_NOTE_FADING_11;
      public static short ALLOW_GASES;
      public static short ALLOW_LIQUIDS;
      public static short BLOCK_GASES;
      public static short BLOCK_LIQUIDS;
      public static short BLOCK_SOLIDS;
      public static short BLOCK_WATER;
      public static short PROGRAMMABLE_FILTER;
      public static short MATCH_FILTER;
      public static short NON_MATCH_FILTER;
      public static short WATER_FILTER;
      public static short TURBINE;
      public static short HEAT_INSULATOR;
      public static short ELECTRODE_ON;
      public static short ELECTRODE_OFF;
      public static short LASER_RUBY_RIGHT_ON;
      public static short LASER_RUBY_LEFT_ON;
      public static short LASER_RUBY_UP_ON;
      public static short LASER_RUBY_DOWN_ON;
      public static short LASER_BERYL_RIGHT_ON;
      public static short LASER_BERYL_LEFT_ON;
      public static short LASER_BERYL_UP_ON;
      public static short LASER_BERYL_DOWN_ON;
      public static short LASER_TOPAZ_RIGHT_ON;
      public static short LASER_TOPAZ_LEFT_ON;
      public static short LASER_TOPAZ_UP_ON;
      public static short LASER_TOPAZ_DOWN_ON;
      public static short ROTATOR_CW;
      public static short CONVEYOR_LEFT;
      public static short CONVEYOR_RIGHT;
      public static short CONVEYOR_LEFT_TURNING_OFF;
      public static short CONVEYOR_RIGHT_TURNING_OFF;
      public static short CONVEYOR_LEFT_OFF;
      public static short CONVEYOR_RIGHT_OFF;
      public static short REVERSIBLE_CONVEYOR_LEFT;
      public static short REVERSIBLE_CONVEYOR_RIGHT;
      public static short REVERSIBLE_CONVEYOR_RIGHT_TURNING_LEFT;
      public static short REVERSIBLE_CONVEYOR_LEFT_TURNING_RIGHT;
      public static short LIFTER;
      public static short PUMP_UP;
      public static short PUMP_DOWN;
      public static short PUMP_LEFT;
      public static short PUMP_RIGHT;
      public static short BLENDER;
      public static short HEATING_ELEMENT_TURNING_OFF;
      public static short HEATING_ELEMENT_OFF;
      public static short HEATING_ELEMENT_MINOR;
      public static short HEATING_ELEMENT_MINOR_TURNING_OFF;
      public static short HEATING_ELEMENT_MINOR_OFF;
      public static short COOLING_ELEMENT_TURNING_OFF;
      public static short COOLING_ELEMENT_OFF;
      public static short IGNITER_ON;
      public static short IGNITER_OFF;
      public static short SOLAR_PANEL;
      public static short SEED;
      public static short ROOT;
      public static short LEAF;
      public static short WOOD;
      public static short FALLEN_LEAF;
      public static short NUTS;
      public static short FAT;
      public static short SUGAR;
      public static short FLOUR;
      public static short CREAM;
      public static short BUTTER;
      public static short BUTTERMILK;
      public static short CHARCOAL;
      public static short KELP;
      public static short KELP_SEED;
      public static short KELP_STALK;
      public static short KELP_STALK_END;
      public static short SILT;
      public static short PNEUMATOCYST;
      public static short BITTER_OYSTER_SPORE;
      public static short DEATH_MOSS_SPORE;
      public static short EMBER_CROWN_SPORE;
      public static short FOXFIRE_SPORE;
      public static short BITTER_OYSTER_STREAMER;
      public static short DEATH_MOSS_STREAMER;
      public static short EMBER_CROWN_STREAMER;
      public static short FOXFIRE_STREAMER;
      public static short BLOOD;
      public static short MOSS;
      public static short LIMESTONE;
      public static short CLAY;
      public static short LIMESTONE_GRAVEL;
      public static short APATITE_GRAVEL;
      public static short PLASMA_GUN_RIGHT_ON;
      public static short PLASMA_GUN_RIGHT_OFF;
      public static short PLASMA_BULLET_RIGHT;
      public static short PLASMA_GUN_UP_ON;
      public static short PLASMA_GUN_UP_OFF;
      public static short PLASMA_BULLET_UP;
      public static short PLASMA_GUN_DOWN_ON;
      public static short PLASMA_GUN_DOWN_OFF;
      public static short PLASMA_BULLET_DOWN;
      public static short PLASMA_GUN_LEFT_ON;
      public static short PLASMA_GUN_LEFT_OFF;
      public static short PLASMA_BULLET_LEFT;
      public static short SEAWATER_SOURCE;
      public static short SEAWATER;
      public static short NEUTRON_GUN_RIGHT_ON;
      public static short NEUTRON_GUN_RIGHT_OFF;
      public static short NEUTRON_MOVING_RIGHT;
      public static short NEUTRON_GUN_UP_ON;
      public static short NEUTRON_GUN_UP_OFF;
      public static short NEUTRON_MOVING_UP;
      public static short NEUTRON_GUN_DOWN_ON;
      public static short NEUTRON_GUN_DOWN_OFF;
      public static short NEUTRON_MOVING_DOWN;
      public static short NEUTRON_GUN_LEFT_ON;
      public static short NEUTRON_GUN_LEFT_OFF;
      public static short NEUTRON_MOVING_LEFT;
      public static short SHIP_INPUT;
      public static short SHIP_INPUT_ACTIVE;
      public static short SHIP_OUTPUT;
      public static short SHIP_OUTPUT_ACTIVE;
      public static short SLIME_GREEN;
      public static short SLIME_RED;
      public static short SLIME_BLUE;
      public static short SLIME_YELLOW;
      public static short SLIME_PURPLE;
      public static short SLIME_ORANGE;
      public static short SLIME_CYAN;
      public static short SLIME_MAGENTA;
      public static short SLIME_WHITE;
      public static short ECTOPLASM;
      public static short NITROGLYCERIN;
      public static short FIREFLY_HUNGRY;
      public static short FIREFLY_FED;
      public static short FIREFLY_PREGNANT;
      public static short FIREFLY_OLD;
      public static short FIREFLY_EGG;
      public static short MITE_HUNGRY;
      public static short MITE_FED;
      public static short WORM_HEAD;
      public static short WORM_THICK_SEGMENT;
      public static short WORM_SEGMENT;
      public static short WORM_DEAD;
      public static short LOAM;
      public static short OSCILLATOR_2_STEP_OFF;
      public static short OSCILLATOR_2_STEP_ON;
      public static short OSCILLATOR_3_STEP_OFF;
      public static short OSCILLATOR_3_STEP_ON;
      public static short OSCILLATOR_4_STEP_OFF;
      public static short OSCILLATOR_4_STEP_ON;
      public static short OSCILLATOR_5_STEP_OFF;
      public static short OSCILLATOR_5_STEP_ON;
      public static short LIQUID_XENON;
      public static short LIQUID_KRYPTON;
      public static short LIQUID_ARGON;
      public static short LIQUID_NITROGEN;
      public static short LIQUID_NEON;
      public static short LIQUID_HELIUM;
      public static short SNOW;
      public static short SNOW_FALLING;
      public static short MILK;
      public static short HAMBURGER_RAW;
      public static short CHICKEN_RAW;
      public static short CHICKEN_EGG;
      public static short EGG_YOLK;
      public static short EGG_SHELL;
      public static short METHANE;
      /// <summary>
      /// This is resolved from the same name as STEAM, so after InitializeMaterialReferences the
      /// two fields hold the same id.
      /// </summary>
      public static short H2OSTEAM;
      public static short ALUMINUM;
      public static short BARIUM;
      public static short BORON;
      public static short CESIUM;
      public static short CHROMIUM;
      public static short COAL;
      public static short COBALT;
      public static short CUPRITE_POWDER;
      public static short DRY_ICE;
      public static short DYSPROSIUM;
      public static short ETHANOL;
      public static short HEMATITE;
      public static short HYDROFLUORIC_ACID;
      public static short FLINT;
      public static short LITHIUM_COBALT_OXIDE;
      public static short MAGNESIUM;
      public static short MERCURY;
      public static short MOLYBDENUM;
      public static short NICKEL;
      public static short NIOBIUM;
      public static short PROMETHIUM;
      public static short PYRITE;
      public static short SELENIUM;
      public static short SILVER_IODIDE;
      public static short SOLID_IODINE;
      public static short STRONTIUM;
      public static short TANTALUM;
      public static short VINEGAR;
      public static short WINE;
      public static short ZIRCONIUM;
      /// <summary>
      /// This is resolved from the name Gold, the same lookup as GOLD, so currency checks and gold
      /// checks compare against one id.
      /// </summary>
      public static short CURRENCY;
      public static short SIM_LOADER;

      /// <summary>
      /// Gives the number of registered materials. Because AddBaseMaterial hands out ids densely
      /// from 0, this is also the next id it will assign. The cast keeps the count in the same
      /// short range the id fields use, 0 to 32767.
      /// </summary>
      public static short Count => (short)BaseMaterialsDict.Count;

      /// <summary>
      /// These lookup tables are indexed by material id and each has Count slots. They let the
      /// per-cell getters answer with one bounds check and one array read instead of a dictionary
      /// lookup. They are null until SaturateReferences allocates them, so calling a range-checked
      /// getter before then dereferences null. Each rebuild replaces the arrays rather than
      /// resizing them.
      /// </summary>
      private static BaseMaterial[] BaseMaterialsTable;
      private static bool[] IsStaticTable;
      /// <summary>
      /// At most one of IsStaticTable, IsSolidTable, IsLiquidTable and IsGasTable is true for an
      /// id, because each compares the material's State with a different value. A material in any
      /// other state has all four set to false.
      /// </summary>
      private static bool[] IsSolidTable;
      private static bool[] IsLiquidTable;
      private static bool[] IsGasTable;
      /// <summary>
      /// The nullable entries keep a real zero apart from no value. For an out-of-range id the
      /// getters for these tables return null, except DoActorsCollide, which returns false, and
      /// GetActorFriction, which returns 0.
      /// </summary>
      private static short?[] ThermalConductivity;
      /// <summary>
      /// This table is filled from the material type's state: 64 for solid or static, 32 for
      /// liquid, 16 for gas. GetHeatConductance still prefers a per-material ConductanceDivisor
      /// over this entry.
      /// </summary>
      private static short?[] HeatConductance;
      /// <summary>
      /// Each of the four named states stores 1. Only a material in some other state stores 16.
      /// </summary>
      private static short?[] ReturnToAmbientRate;
      private static bool?[] OverrideActorCollision;
      private static float?[] ActorFriction;
      private static int[] Weight;
      private static bool[] IsBuilt;
      /// <summary>
      /// This is the reverse of BuildsInto. The entry for a target holds the id of a material that
      /// builds into it. SaturateReferences first fills the whole array with -1, which then stands
      /// for no builder.
      /// </summary>
      private static short[] IsBuiltFrom;
      private static bool[] IsFogOfWar;
      private static bool[] HasLightColor;
      /// <summary>
      /// GetBaseColor reads this table with no range check, unlike the other getters.
      /// </summary>
      private static Godot.Color[] BaseColors;
      private static bool[] IsBurning;
      private static bool[] IsForeground;
      private static int[] Hardness;
      private static int[] LightRange;
      private static ColorSerializable[] FlameColors;
      /// <summary>
      /// The flame colour is split into byte channels so callers get RGB without float conversion.
      /// Each value is the float channel times 255, truncated by the byte cast.
      /// </summary>
      private static byte[] FlameColorReds;
      private static byte[] FlameColorGreens;
      private static byte[] FlameColorBlues;
      private static bool[] IsMineable;
      private static bool[] IsPickupable;
      private static OnImpactDelegate[] OnImpactDelegates;
      private static NuclearDecayMode?[] NuclearDecayModes;

      /// <summary>
      /// Maps a heating or cooling element id to its fixed temperature and returns null for every
      /// other id. The branches compare against the resolved static fields in order, so if two of
      /// these fields held the same id, the earlier branch would win. Before
      /// InitializeMaterialReferences has resolved the fields, the mapping does not describe real
      /// materials.
      /// </summary>
      public static Temperature? IfTemperatureRelatedPixelGetTemp(short materialTypeId) {
         if(materialTypeId == HEATING_ELEMENT_500) {
            return new Temperature(500);
         }
         else if(materialTypeId == HEATING_ELEMENT_1000) {
            return new Temperature(1000);
         }
         else if(materialTypeId == HEATING_ELEMENT_1500) {
            return new Temperature(1500);
         }
         else if(materialTypeId == HEATING_ELEMENT_2000) {
            return new Temperature(2000);
         }
         else if(materialTypeId == COOLING_ELEMENT) {
            // The plain cooling element targets 0, below the 150 and 273 of the numbered variants
            // that follow.
            return new Temperature(0);
         }
         else if(materialTypeId == COOLING_ELEMENT_150) {
            return new Temperature(150);
         }
         else if(materialTypeId == COOLING_ELEMENT_273) {
            return new Temperature(273);
         }
         else {
            return null;
         }
      }

      /// <summary>
      /// Picks the off-state note material for a semitone from 0 to 11 with a direct switch; for
      /// example, 4 gives MUSIC_NOTE_OFF_4. There is no wrapping: 12 or a negative value falls to
      /// the default branch.
      /// </summary>
      public static short GetMusicNote_Off(int semitone){
         switch(semitone) {
            case 0: return MUSIC_NOTE_OFF_0;
            case 1: return MUSIC_NOTE_OFF_1;
            case 2: return MUSIC_NOTE_OFF_2;
            case 3: return MUSIC_NOTE_OFF_3;
            case 4: return MUSIC_NOTE_OFF_4;
            case 5: return MUSIC_NOTE_OFF_5;
            case 6: return MUSIC_NOTE_OFF_6;
            case 7: return MUSIC_NOTE_OFF_7;
            case 8: return MUSIC_NOTE_OFF_8;
            case 9: return MUSIC_NOTE_OFF_9;
            case 10: return MUSIC_NOTE_OFF_10;
            case 11: return MUSIC_NOTE_OFF_11;
            // For an out-of-range semitone it returns -1, the same value as EMPTY, so callers
            // cannot tell it apart from an empty cell.
            default: return -1;
         }
      }
      /// <summary>
      /// Uses the same 0 to 11 mapping as GetMusicNote_Off, but for the on state; any other
      /// semitone gives -1.
      /// </summary>
      public static short GetMusicNote_On(int semitone){
         switch(semitone) {
            case 0: return MUSIC_NOTE_ON_0;
            case 1: return MUSIC_NOTE_ON_1;
            case 2: return MUSIC_NOTE_ON_2;
            case 3: return MUSIC_NOTE_ON_3;
            case 4: return MUSIC_NOTE_ON_4;
            case 5: return MUSIC_NOTE_ON_5;
            case 6: return MUSIC_NOTE_ON_6;
            case 7: return MUSIC_NOTE_ON_7;
            case 8: return MUSIC_NOTE_ON_8;
            case 9: return MUSIC_NOTE_ON_9;
            case 10: return MUSIC_NOTE_ON_10;
            case 11: return MUSIC_NOTE_ON_11;
            default: return -1;
         }
      }
      /// <summary>
      /// Uses the same 0 to 11 mapping for the fading state; any other semitone gives -1.
      /// </summary>
      public static short GetMusicNote_Fading(int semitone){
         switch(semitone) {
            case 0: return MUSIC_NOTE_FADING_0;
            case 1: return MUSIC_NOTE_FADING_1;
            case 2: return MUSIC_NOTE_FADING_2;
            case 3: return MUSIC_NOTE_FADING_3;
            case 4: return MUSIC_NOTE_FADING_4;
            case 5: return MUSIC_NOTE_FADING_5;
            case 6: return MUSIC_NOTE_FADING_6;
            case 7: return MUSIC_NOTE_FADING_7;
            case 8: return MUSIC_NOTE_FADING_8;
            case 9: return MUSIC_NOTE_FADING_9;
            case 10: return MUSIC_NOTE_FADING_10;
            case 11: return MUSIC_NOTE_FADING_11;
            default: return -1;
         }
      }
      /// <summary>
      /// Tests membership in the nine slime colours by direct comparison. The result is only
      /// meaningful after InitializeMaterialReferences has resolved the nine SLIME_ fields; before
      /// that they all hold 0.
      /// </summary>
      public static bool IsSlime(short materialTypeId){
         return materialTypeId == SLIME_GREEN || materialTypeId == SLIME_RED || materialTypeId == SLIME_BLUE || materialTypeId == SLIME_YELLOW || materialTypeId == SLIME_PURPLE ||  materialTypeId == SLIME_ORANGE || materialTypeId == SLIME_CYAN || materialTypeId == SLIME_MAGENTA || materialTypeId == SLIME_WHITE;
      }
      /// <summary>
      /// Looks up the material object through Utils.ToMaterial and returns its IsOn flag. An id
      /// that yields no material returns false instead of throwing. Nothing restricts the check to
      /// wire ids, so any material with IsOn set answers true.
      /// </summary>
      public static bool IsWireOn(short materialTypeId){
         BaseMaterial material = Utils.ToMaterial(materialTypeId);
         return material != null && material.IsOn;
      }
   }
}
