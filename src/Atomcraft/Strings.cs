/*
 * Supplies fixed display text for materials, devices and creatures as constants, plus helpers that
 * turn numbers into display strings. Init must run before GetNumberString or either
 * GetPercentageString overload, because those read the Numbers and Percentages arrays that Init
 * builds. The float GetPercentageString rounds its input and hands it to the int overload, and
 * GetElectricChargeString calls GetKiloJouleString once for each side.
 * GetBaseMaterialIdFromAtomicNumber takes the English name from GetNonLocalizedElementName and
 * passes it to Materials. GetLocalizedElementName skips the constants and asks the translation
 * system for a fixed key instead.
 */
using Godot;
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace Atomcraft;

/// <summary>
/// A class to manage and retrieve string constants for elements, compounds, and game objects.
/// Provides both basic string constants and functions to generate formatted strings with dynamic values.
/// </summary>
public static class Strings
{
    /// <summary>
    /// Created by Init and null until then; each Init call replaces it with a new, empty builder,
    /// so anything held in the previous one is dropped.
    /// </summary>
    private static StringBuilder DisplayStringBuilder;
    /// <summary>
    /// After Init this holds the decimal text of 0 through 100 at the matching index, so
    /// Numbers[42] is "42"; GetNumberString indexes it directly, and the field stays null until
    /// Init runs.
    /// </summary>
    private static string[] Numbers;
    /// <summary>
    /// Same layout as Numbers with a percent sign appended, so Percentages[7] is "7%"; both
    /// GetPercentageString overloads end up reading from here.
    /// </summary>
    private static string[] Percentages;

    #region Basic String Constants
    /// <summary>
    /// const values are copied into every piece of code that uses them when that code is compiled,
    /// so a change to any text in this block only reaches callers once they are rebuilt against it.
    /// </summary>
    public const string ICE = "Ice";

    /// <summary>
    /// Holds the same text as LIQUID_OXYGEN further down, so a comparison on the string alone
    /// cannot tell which of the two constants produced it.
    /// </summary>
    public const string LOX = "Liquid Oxygen";
    #region Elements
    /// <summary>
    /// The element entries run in atomic-number order from 1 to 118, the same order as the cases in
    /// GetNonLocalizedElementName. Their text is what that method returns and what
    /// GetBaseMaterialIdFromAtomicNumber hands to Materials.GetBaseMaterialId. Changing the
    /// spelling of an element here therefore changes which base material that lookup asks for.
    /// </summary>
    public const string HYDROGEN = "Hydrogen";
    public const string HELIUM = "Helium";
    public const string LITHIUM = "Lithium";
    public const string BERYLLIUM = "Beryllium";
    public const string BORON = "Boron";
    public const string CARBON = "Carbon";
    public const string NITROGEN = "Nitrogen";
    public const string OXYGEN = "Oxygen";
    public const string FLUORINE = "Fluorine";
    public const string NEON = "Neon";
    public const string SODIUM = "Sodium";
    public const string MAGNESIUM = "Magnesium";
    public const string ALUMINUM = "Aluminum";
    public const string SILICON = "Silicon";
    public const string PHOSPHORUS = "Phosphorus";
    public const string SULFUR = "Sulfur";
    public const string CHLORINE = "Chlorine";
    public const string ARGON = "Argon";
    public const string POTASSIUM = "Potassium";
    public const string CALCIUM = "Calcium";
    public const string SCANDIUM = "Scandium";
    public const string TITANIUM = "Titanium";
    public const string VANADIUM = "Vanadium";
    public const string CHROMIUM = "Chromium";
    public const string MANGANESE = "Manganese";
    public const string IRON = "Iron";
    /// <summary>
    /// STEEL through SILICON_CARBIDE sit between IRON and COBALT but have no atomic number, and no
    /// case in either atomic-number switch returns them.
    /// </summary>
    public const string STEEL = "Steel";
    public const string COBALT_STEEL = "Cobalt Steel";
    public const string VANADIUM_CARBIDE_STEEL = "Vanadium Carbide Steel";
    public const string TUNGSTEN_CARBIDE = "Tungsten Carbide";
    public const string SILICON_CARBIDE = "Silicon Carbide";
    public const string COBALT = "Cobalt";
    public const string NICKEL = "Nickel";
    public const string COPPER = "Copper";
    public const string BRONZE = "Bronze";
    public const string ZINC = "Zinc";
    public const string GALLIUM = "Gallium";
    public const string GERMANIUM = "Germanium";
    public const string ARSENIC = "Arsenic";
    public const string SELENIUM = "Selenium";
    public const string BROMINE = "Bromine";
    public const string KRYPTON = "Krypton";
    public const string RUBIDIUM = "Rubidium";
    public const string STRONTIUM = "Strontium";
    public const string YTTRIUM = "Yttrium";
    public const string ZIRCONIUM = "Zirconium";
    public const string NIOBIUM = "Niobium";
    public const string MOLYBDENUM = "Molybdenum";
    public const string TECHNETIUM = "Technetium";
    public const string RUTHENIUM = "Ruthenium";
    public const string RHODIUM = "Rhodium";
    public const string PALLADIUM = "Palladium";
    public const string SILVER = "Silver";
    public const string CADMIUM = "Cadmium";
    public const string INDIUM = "Indium";
    public const string TIN = "Tin";
    public const string ANTIMONY = "Antimony";
    public const string TELLURIUM = "Tellurium";
    public const string IODINE = "Iodine";
    public const string XENON = "Xenon";
    public const string CESIUM = "Cesium";
    public const string BARIUM = "Barium";
    public const string LANTHANUM = "Lanthanum";
    public const string CERIUM = "Cerium";
    public const string PRASEODYMIUM = "Praseodymium";
    public const string NEODYMIUM = "Neodymium";
    public const string PROMETHIUM = "Promethium";
    public const string SAMARIUM = "Samarium";
    public const string EUROPIUM = "Europium";
    public const string GADOLINIUM = "Gadolinium";
    public const string TERBIUM = "Terbium";
    public const string DYSPROSIUM = "Dysprosium";
    public const string HOLMIUM = "Holmium";
    public const string ERBIUM = "Erbium";
    public const string THULIUM = "Thulium";
    public const string YTTERBIUM = "Ytterbium";
    public const string LUTETIUM = "Lutetium";
    public const string HAFNIUM = "Hafnium";
    public const string TANTALUM = "Tantalum";

    /// <summary>
    /// Atomic number 74, between TANTALUM at 73 and RHENIUM at 75, which matches the order of the
    /// switch cases below.
    /// </summary>
    public const string TUNGSTEN = "Tungsten";

    public const string RHENIUM = "Rhenium";
    public const string OSMIUM = "Osmium";
    public const string IRIDIUM = "Iridium";
    public const string PLATINUM = "Platinum";
    public const string GOLD = "Gold";
    public const string MERCURY = "Mercury";
    public const string THALLIUM = "Thallium";
    public const string LEAD = "Lead";
    public const string BISMUTH = "Bismuth";
    public const string POLONIUM = "Polonium";
    public const string ASTATINE = "Astatine";
    public const string RADON = "Radon";
    public const string FRANCIUM = "Francium";
    public const string RADIUM = "Radium";
    public const string ACTINIUM = "Actinium";
    public const string THORIUM = "Thorium";
    public const string PROTACTINIUM = "Protactinium";
    public const string URANIUM = "Uranium";
    public const string NEPTUNIUM = "Neptunium";
    public const string PLUTONIUM = "Plutonium";
    public const string AMERICIUM = "Americium";
    public const string CURIUM = "Curium";
    public const string BERKELIUM = "Berkelium";
    public const string CALIFORNIUM = "Californium";
    public const string EINSTEINIUM = "Einsteinium";
    public const string FERMIUM = "Fermium";
    public const string MENDELEVIUM = "Mendelevium";
    public const string NOBELIUM = "Nobelium";
    public const string LAWRENCIUM = "Lawrencium";
    public const string RUTHERFORDIUM = "Rutherfordium";
    public const string DUBNIUM = "Dubnium";
    public const string SEABORGIUM = "Seaborgium";
    public const string BOHRIUM = "Bohrium";
    public const string HASSIUM = "Hassium";
    public const string MEITNERIUM = "Meitnerium";
    public const string DARMSTADTIUM = "Darmstadtium";
    public const string ROENTGENIUM = "Roentgenium";
    public const string COPERNICIUM = "Copernicium";
    public const string NIHONIUM = "Nihonium";
    public const string FLEROVIUM = "Flerovium";
    public const string MOSCOVIUM = "Moscovium";
    public const string LIVERMORIUM = "Livermorium";
    public const string TENNESSINE = "Tennessine";
    /// <summary>
    /// 118 is the highest value either atomic-number switch accepts; any larger number falls
    /// through to the default branches.
    /// </summary>
    public const string OGANESSON = "Oganesson";
    #endregion

    #region Compounds & Mixtures
    /// <summary>
    /// No method in this class maps a number to any of the strings from here on; they are used only
    /// through their identifiers.
    /// </summary>
    public const string WATER = "Water";
    public const string STEAM = "Steam";
    public const string SAND = "Sand";
    /// <summary>
    /// The three carbon oxides differ only in their last word, so a prefix test such as "starts
    /// with Carbon" matches all of them as well as CARBON itself.
    /// </summary>
    public const string CARBON_MONOXIDE = "Carbon Monoxide";
    public const string CARBON_DIOXIDE = "Carbon Dioxide";
    public const string CARBON_TRIOXIDE = "Carbon Trioxide";
    public const string AMMONIA = "Ammonia";
    public const string VANADIUM_PENTOXIDE = "Vanadium Pentoxide";
    public const string HYDROXIDE = "Hydroxide";
    #endregion

    #region Minerals
    /// <summary>
    /// Most mineral texts repeat the identifier in title case, but a few carry different text, so
    /// anything that matches on the string has to use the text value rather than the identifier.
    /// </summary>
    public const string BAUXITE = "Bauxite";
    public const string BISMUTHINITE = "Bismuthinite";
    public const string BRAGGITE = "Braggite";
    public const string CASSITERITE = "Cassiterite";
    public const string CHROMITE = "Chromite";
    public const string COBALTITE = "Cobaltite";
    public const string COLUMBITE = "Columbite";
    public const string COOPERITE = "Cooperite";
    public const string CORUNDUM = "Corundum";
    public const string DOLOMITE = "Dolomite";
    public const string GRANITE = "Granite";
    public const string LAURITE = "Laurite";
    public const string LIMESTONE = "Limestone";
    public const string MAGNESITE = "Magnesite";
    public const string MAGNESIUM_OXIDE = "Magnesium Oxide";
    public const string MAGNETITE = "Magnetite";
    public const string MALACHITE = "Malachite";
    public const string MONAZITE = "Monazite";
    public const string OSMIRIDIUM = "Osmiridium";
    public const string PENTLANDITE = "Pentlandite";
    public const string PITCHBLENDE = "Pitchblende";
    public const string PYROCHLORE = "Pyrochlore";
    public const string RUTILE = "Rutile";
    public const string SPERRYLITE = "Sperrylite";
    public const string STANNITE = "Stannite";
    public const string TANTALITE = "Tantalite";
    public const string TEALLITE = "Teallite";
    public const string THORTVEITITE = "Thortveitite";
    public const string VANADINITE = "Vanadinite";
    public const string ARGENITE = "Argentite";
    public const string ARGYRODITE = "Argyrodite";
    public const string CINNABAR = "Cinnabar";
    public const string CHALCOPYRITE = "Chalcopyrite";
    public const string ELECTRUM = "Electrum";
    public const string FERRIC_OXIDE = "Ferric Oxide";
    /// <summary>
    /// The text uses the "Iron(II)" form with no space before the parenthesis, as IRON_II_HYDROXIDE
    /// does below, so any text built by pattern must follow that spelling exactly.
    /// </summary>
    public const string FERROUS_CHLORIDE = "Iron(II) Chloride";
    public const string IRON_II_HYDROXIDE = "Iron(II) Hydroxide";
    public const string GALENA = "Galena";
    public const string GERMANITE = "Germanite";
    public const string GREENOCKITE = "Greenockite";
    public const string ILMENITE = "Ilmenite";
    public const string MANGANITE = "Manganite";
    public const string MOLYBDENITE = "Molybdenite";
    public const string OLIVINE = "Olivine";
    /// <summary>
    /// The text does not repeat the identifier: it is "Manganese Dioxide", and that is what any
    /// comparison on the string sees.
    /// </summary>
    public const string PYROLUSITE = "Manganese Dioxide";
    public const string SCHEELITE = "Scheelite";
    public const string SPHALERITE = "Sphalerite";
    public const string SPODUMENE = "Spodumene";
    public const string STIBNITE = "Stibnite";
    public const string SYLVITE = "Sylvite";
    public const string TELLURIDE = "Telluride";
    public const string TUNGSTENITE = "Tungstenite";
    public const string WOLFRAMITE = "Wolframite";
    public const string APATITE = "Apatite";
    public const string CALCITE = "Calcite";
    public const string GYPSUM = "Gypsum";
    public const string LEPIDOLITE = "Lepidolite";
    public const string POTASSIUM_NITRATE = "Potassium Nitrate";
    public const string POTASH = "Potash";
    public const string PYRITE = "Pyrite";
    /// <summary>
    /// SODA_ASH and SODIUM_CARBONATE further down hold different texts, so the two count as
    /// separate strings.
    /// </summary>
    public const string SODA_ASH = "Soda Ash";
    public const string SALT = "Salt";
    /// <summary>
    /// The brines are written as a material name plus " Brine", as are POTASSIUM_BRINE,
    /// MAGNESIUM_BRINE and RUBIDIUM_BRINE later on, while SEAWATER stands alone.
    /// </summary>
    public const string SEAWATER = "Seawater";
    public const string POTASSIUM_BRINE = "Potassium Brine";
    public const string MAGNESIUM_BRINE = "Magnesium Brine";
    public const string AQUAMARINE = "Aquamarine";
    public const string BERYL = "Beryl";
    public const string BORAX = "Borax";
    public const string CELESTINE = "Celestine";
    public const string CRYOLITE = "Cryolite";
    public const string FLUORITE = "Fluorite";
    public const string MAGNESIUM_BROMIDE = "Magnesium Bromide";
    public const string POLLUCITE = "Pollucite";
    public const string SODIUM_BROMIDE = "Sodium Bromide";
    public const string SODIUM_BISULFATE = "Sodium Bisulfate";
    public const string XENOTIME = "Xenotime";
    public const string ZIRCON = "Zircon";
    public const string SODIUM_CARBONATE = "Sodium Carbonate";
    public const string ALUMINOSILICATE = "Aluminosilicate";
    public const string CALCIUM_SILICATE = "Calcium Silicate";
    public const string DICALCIUM_SILICATE = "Dicalcium Silicate";
    /// <summary>
    /// Each rock comes with a lava text that turns its name into an adjective: "Basalt" pairs with
    /// "Basaltic Lava", "Andesite" with "Andesitic Lava" and "Rhyolite" with "Rhyolitic Lava".
    /// </summary>
    public const string BASALT = "Basalt";
    public const string BASALTIC_LAVA = "Basaltic Lava";
    public const string ANDESITE = "Andesite";
    public const string ANDESITIC_LAVA = "Andesitic Lava";
    public const string RHYOLITE = "Rhyolite";
    public const string RHYOLITIC_LAVA = "Rhyolitic Lava";
    /// <summary>
    /// The burning state is a parenthesised suffix after the material name, the same form
    /// WOOD_BURNING, METHANE_BURNING and PROPANE_BURNING use.
    /// </summary>
    public const string BURNING_COAL = "Coal (Burning)";
    /// <summary>
    /// Seven acids each have three texts in the same order: Crystals, plain, then Gas, with the
    /// suffix always after the acid name. For example, HYDROCHLORIC_ACID is "Hydrochloric Acid",
    /// and its neighbours are "Hydrochloric Acid Crystals" and "Hydrochloric Acid Gas".
    /// </summary>
    public const string FROZEN_HYDROCHLORIC_ACID = "Hydrochloric Acid Crystals";
    public const string HYDROCHLORIC_ACID = "Hydrochloric Acid";
    public const string GASEOUS_HYDROCHLORIC_ACID = "Hydrochloric Acid Gas";
    public const string FROZEN_HYDROFLUORIC_ACID = "Hydrofluoric Acid Crystals";
    public const string HYDROFLUORIC_ACID = "Hydrofluoric Acid";
    public const string GASEOUS_HYDROFLUORIC_ACID = "Hydrofluoric Acid Gas";
    public const string FROZEN_HYDROBROMIC_ACID = "Hydrobromic Acid Crystals";
    public const string HYDROBROMIC_ACID = "Hydrobromic Acid";
    public const string GASEOUS_HYDROBROMIC_ACID = "Hydrobromic Acid Gas";
    public const string FROZEN_SULFURIC_ACID = "Sulfuric Acid Crystals";
    public const string SULFURIC_ACID = "Sulfuric Acid";
    public const string GASEOUS_SULFURIC_ACID = "Sulfuric Acid Gas";
    public const string FROZEN_NITRIC_ACID = "Nitric Acid Crystals";
    public const string NITRIC_ACID = "Nitric Acid";
    public const string GASEOUS_NITRIC_ACID = "Nitric Acid Gas";
    public const string FROZEN_PHOSPHORIC_ACID = "Phosphoric Acid Crystals";
    public const string PHOSPHORIC_ACID = "Phosphoric Acid";
    public const string GASEOUS_PHOSPHORIC_ACID = "Phosphoric Acid Gas";
    public const string FROZEN_CARBONIC_ACID = "Carbonic Acid Crystals";
    public const string CARBONIC_ACID = "Carbonic Acid";
    public const string GASEOUS_CARBONIC_ACID = "Carbonic Acid Gas";
    public const string CHLORINE_TRIFLUORIDE = "Chlorine Trifluoride";
    public const string CHLORINE_DIOXIDE = "Chlorine Dioxide";
    /// <summary>
    /// The text splits the word as "Quick Lime", while SLAKED_LIME keeps the usual two-word form.
    /// </summary>
    public const string QUICKLIME = "Quick Lime";
    public const string SLAKED_LIME = "Slaked Lime";
    public const string ORTHOSILICIC_ACID = "Orthosilicic Acid";
    public const string LEAD_NITRATE = "Lead Nitrate";
    public const string POTASSIUM_IODIDE = "Potassium Iodide";
    public const string CALCIUM_SULFIDE = "Calcium Sulfide";
    public const string COPPER_SULFIDE = "Copper(I) Sulfide";
    public const string HYDROGEN_SULFIDE = "Hydrogen Sulfide";
    public const string IRON_SULFIDE = "Iron Sulfide";
    public const string LEAD_SULFIDE = "Lead Sulfide";
    public const string ZINC_SULFIDE = "Zinc Sulfide";
    /// <summary>
    /// The molten sulfides are "Molten " plus the solid sulfide text, so "Molten Copper(I) Sulfide"
    /// keeps the same Copper(I) spelling as COPPER_SULFIDE.
    /// </summary>
    public const string MOLTEN_COPPER_SULFIDE = "Molten Copper(I) Sulfide";
    public const string MOLTEN_IRON_SULFIDE = "Molten Iron Sulfide";
    public const string ALUMINUM_SULFATE = "Aluminum Sulfate";
    public const string CALCIUM_SULFATE = "Calcium Sulfate";
    public const string MAGNESIUM_SULFATE = "Magnesium Sulfate";
    public const string POTASSIUM_SULFATE = "Potassium Sulfate";
    public const string SODIUM_SULFATE = "Sodium Sulfate";
    public const string STRONTIUM_SULFATE = "Strontium Sulfate";
    public const string BARIUM_SULFATE = "Barium Sulfate";
    public const string LITHIUM_SULFATE = "Lithium Sulfate";
    public const string ZINC_SULFATE = "Zinc Sulfate";
    public const string AMMONIUM_CHLORIDE = "Ammonium Chloride";
    public const string NITROGEN_TRICHLORIDE = "Nitrogen Trichloride";
    public const string LIQUID_OXYGEN = "Liquid Oxygen";
    public const string LIQUID_HYDROGEN = "Liquid Hydrogen";
    public const string CALCIUM_CHLORIDE = "Calcium Chloride";
    public const string RUBIDIUM_BRINE = "Rubidium Brine";
    public const string MAGNESIUM_CHLORIDE = "Magnesium Chloride";
    public const string TITANIUM_TETRACHLORIDE = "Titanium Tetrachloride";
    /// <summary>
    /// These texts append " Gas" to a name that often also exists on its own, as with HYDROGEN_GAS
    /// "Hydrogen Gas" beside HYDROGEN "Hydrogen". Each such pair is two distinct strings.
    /// </summary>
    public const string HYDROGEN_GAS = "Hydrogen Gas";
    public const string OXYGEN_GAS = "Oxygen Gas";
    public const string CHLORINE_GAS = "Chlorine Gas";
    public const string AMMONIA_GAS = "Ammonia Gas";
    public const string SULFUR_DIOXIDE_GAS = "Sulfur Dioxide Gas";
    public const string HYDROGEN_SULFIDE_GAS = "Hydrogen Sulfide Gas";
    public const string MAGNESIUM_GAS = "Magnesium Gas";
    #endregion

    #region Elements & Devices
    /// <summary>
    /// Device states are separate strings. There is a base text, variants with a number in
    /// parentheses, a "(Turning Off)" variant and an "(Off)" variant. The parenthesised part
    /// belongs to the text, so "Cooling Element (Off)" is not equal to COOLING_ELEMENT.
    /// </summary>
    public const string COOLING_ELEMENT = "Cooling Element";
    public const string COOLING_ELEMENT_150 = "Cooling Element (150)";
    public const string COOLING_ELEMENT_273 = "Cooling Element (273)";
    public const string COOLING_ELEMENT_TURNING_OFF = "Cooling Element (Turning Off)";
    public const string COOLING_ELEMENT_OFF = "Cooling Element (Off)";

    /// <summary>
    /// Same base, Turning Off and Off pattern as the cooling element; the numbered heating variants
    /// follow after the Minor group.
    /// </summary>
    public const string HEATING_ELEMENT = "Heating Element";
    public const string HEATING_ELEMENT_TURNING_OFF = "Heating Element (Turning Off)";
    public const string HEATING_ELEMENT_OFF = "Heating Element (Off)";

    /// <summary>
    /// "Minor" follows the base name with no parentheses, so "Heating Element Minor" starts with
    /// the HEATING_ELEMENT text and a prefix test matches both.
    /// </summary>
    public const string HEATING_ELEMENT_MINOR = "Heating Element Minor";
    public const string HEATING_ELEMENT_MINOR_TURNING_OFF = "Heating Element Minor (Turning Off)";
    public const string HEATING_ELEMENT_MINOR_OFF = "Heating Element Minor (Off)";
    public const string HEATING_ELEMENT_500 = "Heating Element (500)";
    public const string HEATING_ELEMENT_1000 = "Heating Element (1000)";
    public const string HEATING_ELEMENT_1500 = "Heating Element (1500)";
    public const string HEATING_ELEMENT_2000 = "Heating Element (2000)";

    /// <summary>
    /// The power state is in parentheses here; IGNITER further down holds the plain "Igniter" with
    /// no state.
    /// </summary>
    public const string IGNITER_ON = "Igniter (On)";
    public const string IGNITER_OFF = "Igniter (Off)";

    public const string SOLAR_PANEL = "Solar Panel";
    /// <summary>
    /// HEAT_RESISTANT_SENSOR and HEAT_RESISTANT_WIRE use the same "Heat Resistant" prefix spelling,
    /// with no hyphen.
    /// </summary>
    public const string HEAT_INSULATOR = "Heat Insulator";
    public const string HEAT_RESISTANT_GLASS = "Heat Resistant Glass";

    /// <summary>
    /// Most of these texts are "Bits of " followed by a device name, for example "Bits of Door"
    /// beside DOOR's "Door". The device part keeps that device's spelling, such as "Nonmatch" in
    /// BITS_OF_NON_MATCH_FILTER.
    /// </summary>
    public const string BITS_OF_ALLOW_GASES = "Bits of Allow Gases";
    public const string BITS_OF_ALLOW_LIQUIDS = "Bits of Allow Liquids";
    public const string BITS_OF_ALLOW_PLAYERS = "Bits of Allow Players";
    public const string BITS_OF_ALLOW_SOLIDS = "Bits of Allow Solids";

    public const string BITS_OF_BLENDER = "Bits of Blender";
    public const string BITS_OF_BLOCK_GASES = "Bits of Block Gases";
    public const string BITS_OF_BLOCK_LIQUIDS = "Bits of Block Liquids";
    public const string BITS_OF_BLOCK_SOLIDS = "Bits of Block Solids";
    public const string BITS_OF_BLOCK_WATER = "Bits of Block Water";
    public const string BITS_OF_BUTTON = "Bits of Button";

    public const string BITS_OF_CONVEYOR_LEFT = "Bits of Conveyor Left";
    public const string BITS_OF_CONVEYOR_RIGHT = "Bits of Conveyor Right";

    public const string BITS_OF_COOLING_ELEMENT = "Bits of Cooling Element";
    public const string BITS_OF_DOOR = "Bits of Door";
    public const string BITS_OF_ELECTRODE = "Bits of Electrode";
    public const string BITS_OF_LASER_RUBY = "Bits of Laser Ruby";
    public const string BITS_OF_LASER_BERYL = "Bits of Laser Beryl";
    public const string BITS_OF_LASER_TOPAZ = "Bits of Laser Topaz";
    public const string BITS_OF_SOLAR_PANEL = "Bits of Solar Panel";
    public const string BITS_OF_HEAT_INSULATOR = "Bits of Heat Insulator";
    public const string BITS_OF_HEAT_RESISTANT_SENSOR = "Bits of Heat Resistant Sensor";
    public const string BITS_OF_HEATING_ELEMENT = "Bits of Heating Element";
    public const string BITS_OF_HEATING_ELEMENT_MINOR = "Bits of Heating Element Minor";
    public const string BITS_OF_LIFTER = "Bits of Lifter";
    public const string BITS_OF_PLASMA_GUN = "Bits of Plasma Gun";
    public const string BITS_OF_PROGRAMMABLE_FILTER = "Bits of Programmable Filter";
    public const string BITS_OF_PUMP = "Bits of Pump";
    public const string BITS_OF_MATCH_FILTER = "Bits of Match Filter";
    public const string BITS_OF_NON_MATCH_FILTER = "Bits of Nonmatch Filter";
    public const string BITS_OF_REVERSIBLE_CONVEYOR = "Reversible Conveyor";
    public const string BITS_OF_SENSOR = "Bits of Sensor";
    public const string BITS_OF_SWITCH = "Bits of Switch";
    public const string BITS_OF_TURBINE = "Bits of Turbine";
    public const string BITS_OF_WATER_FILTER = "Bits of Water Filter";
    public const string BITS_OF_AND_GATE = "Bits of And Gate";
    public const string BITS_OF_OR_GATE = "Bits of Or Gate";
    public const string BITS_OF_XOR_GATE = "Bits of Xor Gate";
    public const string BITS_OF_NOT_GATE = "Bits of Not Gate";
    public const string BITS_OF_GUN = "Bits of Gun";
    public const string BITS_OF_GUN_LOADED = "Bits of Gun Loaded";
    /// <summary>
    /// There are sixteen gun texts: Gun or Gun Loaded, times four directions, times Off or On. The
    /// direction comes before the power state, as in "Gun Loaded (Up) (On)". The constants without
    /// _ON still end in "(Off)" even though their identifiers do not say so.
    /// </summary>
    public const string GUN_LEFT = "Gun (Left) (Off)";
    public const string GUN_RIGHT = "Gun (Right) (Off)";
    public const string GUN_UP = "Gun (Up) (Off)";
    public const string GUN_DOWN = "Gun (Down) (Off)";
    public const string GUN_LOADED_LEFT = "Gun Loaded (Left) (Off)";
    public const string GUN_LOADED_RIGHT = "Gun Loaded (Right) (Off)";
    public const string GUN_LOADED_UP = "Gun Loaded (Up) (Off)";
    public const string GUN_LOADED_DOWN = "Gun Loaded (Down) (Off)";
    public const string GUN_LEFT_ON = "Gun (Left) (On)";
    public const string GUN_RIGHT_ON = "Gun (Right) (On)";
    public const string GUN_UP_ON = "Gun (Up) (On)";
    public const string GUN_DOWN_ON = "Gun (Down) (On)";
    public const string GUN_LOADED_LEFT_ON = "Gun Loaded (Left) (On)";
    public const string GUN_LOADED_RIGHT_ON = "Gun Loaded (Right) (On)";
    public const string GUN_LOADED_UP_ON = "Gun Loaded (Up) (On)";
    public const string GUN_LOADED_DOWN_ON = "Gun Loaded (Down) (On)";

    /// <summary>
    /// Bullet texts put the direction as a plain trailing word with no parentheses, unlike the gun
    /// texts just above.
    /// </summary>
    public const string BULLET_LEFT = "Bullet Left";
    public const string BULLET_RIGHT = "Bullet Right";
    public const string BULLET_UP = "Bullet Up";
    public const string BULLET_DOWN = "Bullet Down";

    /// <summary>
    /// There are four allow texts and four block texts. ALLOW_PLAYERS has no block counterpart, and
    /// BLOCK_WATER has no allow counterpart.
    /// </summary>
    public const string ALLOW_SOLIDS = "Allow Solids";
    public const string ALLOW_LIQUIDS = "Allow Liquids";
    public const string ALLOW_GASES = "Allow Gases";
    public const string ALLOW_PLAYERS = "Allow Players";

    public const string BLOCK_SOLIDS = "Block Solids";
    public const string BLOCK_LIQUIDS = "Block Liquids";
    public const string BLOCK_GASES = "Block Gases";
    public const string BLOCK_WATER = "Block Water";


    /// <summary>
    /// The match filters spell "Nonmatch" as one word in the text even though the identifier splits
    /// it as NON_MATCH.
    /// </summary>
    public const string PROGRAMMABLE_FILTER = "Programmable Filter";
    public const string MATCH_FILTER = "Match Filter";
    public const string NON_MATCH_FILTER = "Nonmatch Filter";
    public const string WATER_FILTER = "Water Filter";
    public const string TURBINE = "Turbine";
    /// <summary>
    /// Electrode states are plain trailing words with no parentheses, so "Electrode On" follows a
    /// different pattern from the gate and gun states.
    /// </summary>
    public const string ELECTRODE_ON = "Electrode On";
    public const string ELECTRODE_OFF = "Electrode Off";
    /// <summary>
    /// There are twelve laser texts: three gems (Ruby, Beryl, Topaz) times four directions. Each
    /// ends in a plain "On". This class has no matching off text for any of them.
    /// </summary>
    public const string LASER_RUBY_RIGHT_ON = "Laser Ruby Right On";
    public const string LASER_RUBY_LEFT_ON = "Laser Ruby Left On";
    public const string LASER_RUBY_UP_ON = "Laser Ruby Up On";
    public const string LASER_RUBY_DOWN_ON = "Laser Ruby Down On";
    public const string LASER_BERYL_RIGHT_ON = "Laser Beryl Right On";
    public const string LASER_BERYL_LEFT_ON = "Laser Beryl Left On";
    public const string LASER_BERYL_UP_ON = "Laser Beryl Up On";
    public const string LASER_BERYL_DOWN_ON = "Laser Beryl Down On";
    public const string LASER_TOPAZ_RIGHT_ON = "Laser Topaz Right On";
    public const string LASER_TOPAZ_LEFT_ON = "Laser Topaz Left On";
    public const string LASER_TOPAZ_UP_ON = "Laser Topaz Up On";
    public const string LASER_TOPAZ_DOWN_ON = "Laser Topaz Down On";
    public const string DISPENSER_2 = "Every 2nd Tick Dispenser";
    public const string DISPENSER_3 = "Every 4th Tick Dispenser";
    public const string DISPENSER_4 = "Every 8th Tick Dispenser";
    /// <summary>
    /// The fixed-direction conveyors each have a running text, a "(Turning Off)" text and an
    /// "(Off)" text. The reversible conveyor instead has Left and Right texts and two Turning texts
    /// between them.
    /// </summary>
    public const string CONVEYOR_RIGHT = "Conveyor Right";
    public const string CONVEYOR_LEFT = "Conveyor Left";
    public const string CONVEYOR_LEFT_TURNING_OFF = "Conveyor Left (Turning Off)";
    public const string CONVEYOR_RIGHT_TURNING_OFF = "Conveyor Right (Turning Off)";
    public const string CONVEYOR_LEFT_OFF = "Conveyor Left (Off)";
    public const string CONVEYOR_RIGHT_OFF = "Conveyor Right (Off)";
    public const string REVERSIBLE_CONVEYOR = "Reversible Conveyor";
    public const string REVERSIBLE_CONVEYOR_LEFT = "Reversible Conveyor Left";
    public const string REVERSIBLE_CONVEYOR_RIGHT = "Reversible Conveyor Right";
    /// <summary>
    /// The turning texts read "Left Turning Right" and "Right Turning Left" without parentheses,
    /// and each starts with the state it turns away from.
    /// </summary>
    public const string REVERSIBLE_CONVEYOR_LEFT_TURNING_RIGHT = "Reversible Conveyor Left Turning Right";
    public const string REVERSIBLE_CONVEYOR_RIGHT_TURNING_LEFT = "Reversible Conveyor Right Turning Left";
    public const string LIFTER = "Lifter";
    /// <summary>
    /// There is one pump text per direction, with the direction as a plain trailing word and no
    /// separate on or off text.
    /// </summary>
    public const string PUMP_UP = "Pump Up";
    public const string PUMP_DOWN = "Pump Down";
    public const string PUMP_LEFT = "Pump Left";
    public const string PUMP_RIGHT = "Pump Right";
    public const string BLENDER = "Blender";
    public const string IGNITER = "Igniter";
    /// <summary>
    /// Six wire metals each have a base, Off, On and Turning Off text: copper, zinc, aluminum,
    /// silver, gold and heat resistant. Off and On are plain suffixes, while Turning Off is
    /// parenthesised, so "Copper Wire On" and "Copper Wire (Turning Off)" follow different
    /// patterns.
    /// </summary>
    public const string COPPER_WIRE = "Copper Wire";
    public const string COPPER_WIRE_ON = "Copper Wire On";
    public const string COPPER_WIRE_OFF = "Copper Wire Off";
    public const string COPPER_WIRE_TURNING_OFF = "Copper Wire (Turning Off)";
    public const string ZINC_WIRE = "Zinc Wire";
    public const string ZINC_WIRE_OFF = "Zinc Wire Off";
    public const string ZINC_WIRE_ON = "Zinc Wire On";
    public const string ZINC_WIRE_TURNING_OFF = "Zinc Wire (Turning Off)";
    public const string ALUMINUM_WIRE = "Aluminum Wire";
    public const string ALUMINUM_WIRE_OFF = "Aluminum Wire Off";
    public const string ALUMINUM_WIRE_ON = "Aluminum Wire On";
    public const string ALUMINUM_WIRE_TURNING_OFF = "Aluminum Wire (Turning Off)";
    public const string SILVER_WIRE = "Silver Wire";
    public const string SILVER_WIRE_OFF = "Silver Wire Off";
    public const string SILVER_WIRE_ON = "Silver Wire On";
    public const string SILVER_WIRE_TURNING_OFF = "Silver Wire (Turning Off)";
    public const string GOLD_WIRE = "Gold Wire";
    public const string GOLD_WIRE_OFF = "Gold Wire Off";
    public const string GOLD_WIRE_ON = "Gold Wire On";
    public const string GOLD_WIRE_TURNING_OFF = "Gold Wire (Turning Off)";
    public const string HEAT_RESISTANT_WIRE = "Heat Resistant Wire";
    public const string HEAT_RESISTANT_WIRE_OFF = "Heat Resistant Wire Off";
    public const string HEAT_RESISTANT_WIRE_ON = "Heat Resistant Wire On";
    public const string HEAT_RESISTANT_WIRE_TURNING_OFF = "Heat Resistant Wire (Turning Off)";

    public const string WIRE_JUNCTION = "Wire Junction";
    /// <summary>
    /// The pulsar texts join the state with a hyphen, "Pulsar-On", a form no other device in this
    /// class uses.
    /// </summary>
    public const string PULSAR_ON = "Pulsar-On";
    public const string PULSAR_OFF = "Pulsar-Off";
    public const string SENSOR = "Sensor";
    public const string HEAT_RESISTANT_SENSOR = "Heat Resistant Sensor";
    /// <summary>
    /// There are four oscillators, of 2 to 5 steps, each with a base text and (Off) and (On) texts.
    /// The step count leads the text, as in "3 Step Oscillator (On)".
    /// </summary>
    public const string OSCILLATOR_2_STEP = "2 Step Oscillator";
    public const string OSCILLATOR_3_STEP = "3 Step Oscillator";
    public const string OSCILLATOR_4_STEP = "4 Step Oscillator";
    public const string OSCILLATOR_5_STEP = "5 Step Oscillator";
    public const string OSCILLATOR_2_STEP_OFF = "2 Step Oscillator (Off)";
    public const string OSCILLATOR_2_STEP_ON = "2 Step Oscillator (On)";
    public const string OSCILLATOR_3_STEP_OFF = "3 Step Oscillator (Off)";
    public const string OSCILLATOR_3_STEP_ON = "3 Step Oscillator (On)";
    public const string OSCILLATOR_4_STEP_OFF = "4 Step Oscillator (Off)";
    public const string OSCILLATOR_4_STEP_ON = "4 Step Oscillator (On)";
    public const string OSCILLATOR_5_STEP_OFF = "5 Step Oscillator (Off)";
    public const string OSCILLATOR_5_STEP_ON = "5 Step Oscillator (On)";
    /// <summary>
    /// The TRAPDOOR constants hold texts that start with "Door", so "Door (Open)" and "Door
    /// (Closing)" match a "Door" prefix along with DOOR itself.
    /// </summary>
    public const string DOOR = "Door";
    public const string TRAPDOOR_OPEN = "Door (Open)";
    public const string TRAPDOOR_CLOSING = "Door (Closing)";
    /// <summary>
    /// These are the base gate texts; the directional states below add the direction and power
    /// state to the same words.
    /// </summary>
    public const string AND_GATE = "And Gate";
    public const string XOR_GATE = "Xor Gate";
    public const string OR_GATE = "Or Gate";
    public const string NOT_GATE = "Not Gate";
    public const string LATCH = "Latch";
    /// <summary>
    /// Each of the four gate kinds has eight texts, four directions times Off or On. They are
    /// written as kind, then direction in parentheses, then state in parentheses, for example "Xor
    /// Gate (Left) (On)".
    /// </summary>
    public const string AND_GATE_UP_OFF = "And Gate (Up) (Off)";
    public const string AND_GATE_UP_ON = "And Gate (Up) (On)";
    public const string AND_GATE_DOWN_OFF = "And Gate (Down) (Off)";
    public const string AND_GATE_DOWN_ON = "And Gate (Down) (On)";
    public const string AND_GATE_LEFT_OFF = "And Gate (Left) (Off)";
    public const string AND_GATE_LEFT_ON = "And Gate (Left) (On)";
    public const string AND_GATE_RIGHT_OFF = "And Gate (Right) (Off)";
    public const string AND_GATE_RIGHT_ON = "And Gate (Right) (On)";
    public const string XOR_GATE_UP_OFF = "Xor Gate (Up) (Off)";
    public const string XOR_GATE_UP_ON = "Xor Gate (Up) (On)";
    public const string XOR_GATE_DOWN_OFF = "Xor Gate (Down) (Off)";
    public const string XOR_GATE_DOWN_ON = "Xor Gate (Down) (On)";
    public const string XOR_GATE_LEFT_OFF = "Xor Gate (Left) (Off)";
    public const string XOR_GATE_LEFT_ON = "Xor Gate (Left) (On)";
    public const string XOR_GATE_RIGHT_OFF = "Xor Gate (Right) (Off)";
    public const string XOR_GATE_RIGHT_ON = "Xor Gate (Right) (On)";
    public const string OR_GATE_UP_OFF = "Or Gate (Up) (Off)";
    public const string OR_GATE_UP_ON = "Or Gate (Up) (On)";
    public const string OR_GATE_DOWN_OFF = "Or Gate (Down) (Off)";
    public const string OR_GATE_DOWN_ON = "Or Gate (Down) (On)";
    public const string OR_GATE_LEFT_OFF = "Or Gate (Left) (Off)";
    public const string OR_GATE_LEFT_ON = "Or Gate (Left) (On)";
    public const string OR_GATE_RIGHT_OFF = "Or Gate (Right) (Off)";
    public const string OR_GATE_RIGHT_ON = "Or Gate (Right) (On)";
    public const string NOT_GATE_UP_OFF = "Not Gate (Up) (Off)";
    public const string NOT_GATE_UP_ON = "Not Gate (Up) (On)";
    public const string NOT_GATE_DOWN_OFF = "Not Gate (Down) (Off)";
    public const string NOT_GATE_DOWN_ON = "Not Gate (Down) (On)";
    public const string NOT_GATE_LEFT_OFF = "Not Gate (Left) (Off)";
    public const string NOT_GATE_LEFT_ON = "Not Gate (Left) (On)";
    public const string NOT_GATE_RIGHT_OFF = "Not Gate (Right) (Off)";
    public const string NOT_GATE_RIGHT_ON = "Not Gate (Right) (On)";
    /// <summary>
    /// There are sixteen latch texts: four directions times On or Off, each with or without a
    /// trailing "(Rest)". Inside the text the order is always direction, then state, then Rest.
    /// </summary>
    public const string LATCH_DOWN_ON = "Latch (Down) (On)";
    public const string LATCH_DOWN_OFF = "Latch (Down) (Off)";
    public const string LATCH_UP_ON = "Latch (Up) (On)";
    public const string LATCH_UP_OFF = "Latch (Up) (Off)";
    public const string LATCH_LEFT_ON = "Latch (Left) (On)";
    public const string LATCH_LEFT_OFF = "Latch (Left) (Off)";
    public const string LATCH_RIGHT_ON = "Latch (Right) (On)";
    public const string LATCH_RIGHT_OFF = "Latch (Right) (Off)";
    public const string LATCH_DOWN_ON_REST = "Latch (Down) (On) (Rest)";
    public const string LATCH_DOWN_OFF_REST = "Latch (Down) (Off) (Rest)";
    public const string LATCH_UP_ON_REST = "Latch (Up) (On) (Rest)";
    public const string LATCH_UP_OFF_REST = "Latch (Up) (Off) (Rest)";
    public const string LATCH_LEFT_ON_REST = "Latch (Left) (On) (Rest)";
    public const string LATCH_LEFT_OFF_REST = "Latch (Left) (Off) (Rest)";
    public const string LATCH_RIGHT_ON_REST = "Latch (Right) (On) (Rest)";
    public const string LATCH_RIGHT_OFF_REST = "Latch (Right) (Off) (Rest)";
    /// <summary>
    /// MUSIC_NOTE is the base text. Twelve indices, 0 to 11, each have (Off), (On) and (Fading)
    /// texts with the index last after a space, for example "Music Note (Fading) 7".
    /// </summary>
    public const string MUSIC_NOTE = "Music Note";
    public const string MUSIC_NOTE_OFF_0 = "Music Note (Off) 0";
    public const string MUSIC_NOTE_ON_0 = "Music Note (On) 0";
    public const string MUSIC_NOTE_FADING_0 = "Music Note (Fading) 0";
    public const string MUSIC_NOTE_OFF_1 = "Music Note (Off) 1";
    public const string MUSIC_NOTE_ON_1 = "Music Note (On) 1";
    public const string MUSIC_NOTE_FADING_1 = "Music Note (Fading) 1";
    public const string MUSIC_NOTE_OFF_2 = "Music Note (Off) 2";
    public const string MUSIC_NOTE_ON_2 = "Music Note (On) 2";
    public const string MUSIC_NOTE_FADING_2 = "Music Note (Fading) 2";
    public const string MUSIC_NOTE_OFF_3 = "Music Note (Off) 3";
    public const string MUSIC_NOTE_ON_3 = "Music Note (On) 3";
    public const string MUSIC_NOTE_FADING_3 = "Music Note (Fading) 3";
    public const string MUSIC_NOTE_OFF_4 = "Music Note (Off) 4";
    public const string MUSIC_NOTE_ON_4 = "Music Note (On) 4";
    public const string MUSIC_NOTE_FADING_4 = "Music Note (Fading) 4";
    public const string MUSIC_NOTE_OFF_5 = "Music Note (Off) 5";
    public const string MUSIC_NOTE_ON_5 = "Music Note (On) 5";
    public const string MUSIC_NOTE_FADING_5 = "Music Note (Fading) 5";
    public const string MUSIC_NOTE_OFF_6 = "Music Note (Off) 6";
    public const string MUSIC_NOTE_ON_6 = "Music Note (On) 6";
    public const string MUSIC_NOTE_FADING_6 = "Music Note (Fading) 6";
    public const string MUSIC_NOTE_OFF_7 = "Music Note (Off) 7";
    public const string MUSIC_NOTE_ON_7 = "Music Note (On) 7";
    public const string MUSIC_NOTE_FADING_7 = "Music Note (Fading) 7";
    public const string MUSIC_NOTE_OFF_8 = "Music Note (Off) 8";
    public const string MUSIC_NOTE_ON_8 = "Music Note (On) 8";
    public const string MUSIC_NOTE_FADING_8 = "Music Note (Fading) 8";
    public const string MUSIC_NOTE_OFF_9 = "Music Note (Off) 9";
    public const string MUSIC_NOTE_ON_9 = "Music Note (On) 9";
    public const string MUSIC_NOTE_FADING_9 = "Music Note (Fading) 9";
    public const string MUSIC_NOTE_OFF_10 = "Music Note (Off) 10";
    public const string MUSIC_NOTE_ON_10 = "Music Note (On) 10";
    public const string MUSIC_NOTE_FADING_10 = "Music Note (Fading) 10";
    public const string MUSIC_NOTE_OFF_11 = "Music Note (Off) 11";
    public const string MUSIC_NOTE_ON_11 = "Music Note (On) 11";
    public const string MUSIC_NOTE_FADING_11 = "Music Note (Fading) 11";
    public const string SIM_LOADER = "Sim Loader";
    public const string BITS_OF_SIM_LOADER = "Bits of Sim Loader";
    /// <summary>
    /// These state texts are distinct from the element text "Neon", because the parenthesised state
    /// is part of each string.
    /// </summary>
    public const string NEON_GLOWING = "Neon (Glowing)";
    public const string NEON_FADING = "Neon (Fading)";
    /// <summary>
    /// The text is "Right Rotator"; the identifier's CW suffix does not appear in the string.
    /// </summary>
    public const string ROTATOR_CW = "Right Rotator";
    /// <summary>
    /// BUTTON_FADING holds the plain "Button" with no state word, while BUTTON_OFF and BUTTON_ON
    /// use plain On and Off suffixes.
    /// </summary>
    public const string BUTTON_OFF = "Button Off";
    public const string BUTTON_ON = "Button On";
    public const string BUTTON_FADING = "Button";
    public const string SWITCH = "Switch";
    public const string SWITCH_OFF = "Switch Off";
    public const string SWITCH_ON = "Switch On";
    /// <summary>
    /// The rubber ball has a base text and one text per direction; RUBBER at the end is a separate
    /// material text.
    /// </summary>
    public const string RUBBER_BALL = "Rubber Ball";
    public const string RUBBER_BALL_UP = "Rubber Ball Up";
    public const string RUBBER_BALL_DOWN = "Rubber Ball Down";
    public const string RUBBER_BALL_LEFT = "Rubber Ball Left";
    public const string RUBBER_BALL_RIGHT = "Rubber Ball Right";
    public const string RUBBER = "Rubber";
    #endregion

    #region Biological Materials
    /// <summary>
    /// GRASS_1 to GRASS_4 have no space before the digit ("Grass1"), unlike the wheat and sugarcane
    /// stalk texts, which put a space before theirs ("Wheat Stalk 1").
    /// </summary>
    public const string GRASS = "Grass";
    public const string GRASS_1 = "Grass1";
    public const string GRASS_2 = "Grass2";
    public const string GRASS_3 = "Grass3";
    public const string GRASS_4 = "Grass4";
    /// <summary>
    /// The cut state is a parenthesised suffix, so "Grass (Cut)" still starts with the GRASS text.
    /// </summary>
    public const string GRASS_CUT = "Grass (Cut)";
    public const string GRASS_SEED = "Grass Seed";
    public const string SEED = "Seed";
    public const string ROOT = "Root";
    public const string TRUNK = "Trunk";
    /// <summary>
    /// BRANCH, LEFT_BRANCH and RIGHT_BRANCH are three distinct texts; the side is a leading word,
    /// not a suffix.
    /// </summary>
    public const string BRANCH = "Branch";
    public const string LEFT_BRANCH = "Left Branch";
    public const string RIGHT_BRANCH = "Right Branch";
    public const string LEAF = "Leaf";
    public const string WOOD = "Wood";
    public const string WOOD_BURNING = "Wood (Burning)";
    public const string FALLEN_LEAF = "Fallen Leaf";
    public const string FLINT = "Flint";
    public const string FIBER = "Fiber";
    public const string WHEAT_GRAIN = "Wheat Grain";
    public const string WHEAT_STALK_1 = "Wheat Stalk 1";
    public const string WHEAT_STALK_LOW_1 = "Wheat Stalk Low 1";
    public const string SUGAR_CANE = "Sugarcane";
    public const string SUGAR_CANE_STALK_1 = "Sugarcane Stalk 1";
    public const string SUGAR_CANE_STALK_3 = "Sugarcane Stalk 3";
    /// <summary>
    /// There are five flowers, each with a Seed text here and a matching Petal text just below that
    /// uses the same flower word.
    /// </summary>
    public const string ROSE_SEED = "Rose Seed";
    public const string MARIGOLD_SEED = "Marigold Seed";
    public const string SUNFLOWER_SEED = "Sunflower Seed";
    public const string CORNFLOWER_SEED = "Cornflower Seed";
    public const string VIOLET_SEED = "Violet Seed";
    public const string ROSE_PETAL = "Rose Petal";
    public const string MARIGOLD_PETAL = "Marigold Petal";
    public const string SUNFLOWER_PETAL = "Sunflower Petal";
    public const string CORNFLOWER_PETAL = "Cornflower Petal";
    public const string VIOLET_PETAL = "Violet Petal";
    /// <summary>
    /// Kelp has a base, seed, stalk and stalk end text; PNEUMATOCYST and SILT are separate names
    /// listed alongside.
    /// </summary>
    public const string KELP = "Kelp";
    public const string KELP_SEED = "Kelp Seed";
    public const string KELP_STALK = "Kelp Stalk";
    public const string KELP_STALK_END = "Kelp Stalk End";
    public const string SILT = "Silt";
    public const string PNEUMATOCYST = "Pneumatocyst";
    /// <summary>
    /// There are four fungi, each with a Spore and a Streamer text that share the same leading
    /// name.
    /// </summary>
    public const string BITTER_OYSTER_SPORE = "Bitter Oyster Spore";
    public const string BITTER_OYSTER_STREAMER = "Bitter Oyster Streamer";
    public const string DEATH_MOSS_SPORE = "Death Moss Spore";
    public const string DEATH_MOSS_STREAMER = "Death Moss Streamer";
    public const string EMBER_CROWN_SPORE = "Ember Crown Spore";
    public const string EMBER_CROWN_STREAMER = "Ember Crown Streamer";
    public const string FOXFIRE_SPORE = "Foxfire Spore";
    public const string FOXFIRE_STREAMER = "Foxfire Streamer";
    public const string SEAWATER_SOURCE = "Seawater Source";
    public const string TRAIL_MIX = "Trail Mix";
    public const string BERRY = "Berry";
    public const string NUTS = "Nuts";
    public const string SLIME_SHAKE = "Slime Shake";
    /// <summary>
    /// The raw state is a parenthesised suffix; HAMBURGER_GRILLED and CHICKEN_COOKED below use
    /// different forms ("Grilled Hamburger", "Chicken (Cooked)").
    /// </summary>
    public const string HAMBURGER_RAW = "Hamburger (Raw)";
    public const string CHICKEN_RAW = "Chicken (Raw)";
    public const string CHICKEN_EGG = "Chicken Egg";
    public const string EGG_YOLK = "Egg Yolk";
    public const string EGG_SHELL = "Egg Shell";
    public const string BLOOD = "Blood";
    public const string MOSS = "Moss";
    #endregion

    #region Machinery & Electronics
    /// <summary>
    /// Plasma guns use "(Active)" for the on state rather than "(On)". Their bullets put the
    /// direction in parentheses, "Plasma Bullet (Up)", unlike BULLET_UP's "Bullet Up". The four
    /// direction-only gun texts carry no state at all.
    /// </summary>
    public const string PLASMA_GUN_RIGHT = "Plasma Gun Right";
    public const string PLASMA_GUN_UP = "Plasma Gun Up";
    public const string PLASMA_GUN_LEFT = "Plasma Gun Left";
    public const string PLASMA_GUN_DOWN = "Plasma Gun Down";
    public const string PLASMA_GUN_RIGHT_ON = "Plasma Gun Right (Active)";
    public const string PLASMA_GUN_RIGHT_OFF = "Plasma Gun Right (Off)";
    public const string PLASMA_BULLET_RIGHT = "Plasma Bullet (Right)";
    public const string PLASMA_GUN_UP_ON = "Plasma Gun Up (Active)";
    public const string PLASMA_GUN_UP_OFF = "Plasma Gun Up (Off)";
    public const string PLASMA_BULLET_UP = "Plasma Bullet (Up)";
    public const string PLASMA_GUN_DOWN_ON = "Plasma Gun Down (Active)";
    public const string PLASMA_GUN_DOWN_OFF = "Plasma Gun Down (Off)";
    public const string PLASMA_BULLET_DOWN = "Plasma Bullet (Down)";
    public const string PLASMA_GUN_LEFT_ON = "Plasma Gun Left (Active)";
    public const string PLASMA_GUN_LEFT_OFF = "Plasma Gun Left (Off)";
    public const string PLASMA_BULLET_LEFT = "Plasma Bullet (Left)";
    /// <summary>
    /// Neutron guns follow the plasma pattern of (Active) and (Off), while the moving neutron texts
    /// use a plain trailing direction.
    /// </summary>
    public const string NEUTRON_GUN_RIGHT_ON = "Neutron Gun Right (Active)";
    public const string NEUTRON_GUN_RIGHT_OFF = "Neutron Gun Right (Off)";
    public const string NEUTRON_MOVING_RIGHT = "Neutron Moving Right";
    public const string NEUTRON_GUN_UP_ON = "Neutron Gun Up (Active)";
    public const string NEUTRON_GUN_UP_OFF = "Neutron Gun Up (Off)";
    public const string NEUTRON_MOVING_UP = "Neutron Moving Up";
    public const string NEUTRON_GUN_DOWN_ON = "Neutron Gun Down (Active)";
    public const string NEUTRON_GUN_DOWN_OFF = "Neutron Gun Down (Off)";
    public const string NEUTRON_MOVING_DOWN = "Neutron Moving Down";
    public const string NEUTRON_GUN_LEFT_ON = "Neutron Gun Left (Active)";
    public const string NEUTRON_GUN_LEFT_OFF = "Neutron Gun Left (Off)";
    public const string NEUTRON_MOVING_LEFT = "Neutron Moving Left";
    public const string POTASSIUM_BISULFATE = "Potassium Bisulfate";
    public const string ACORN = "Acorn";
    public const string FAT = "Fat";
    public const string SUGAR = "Sugar";
    public const string FLOUR = "Flour";
    public const string CREAM = "Cream";
    public const string LIQUID_FAT = "Liquid Fat";
    public const string WOOD_ASH = "Wood Ash";
    public const string LYE = "Lye";
    public const string AQUEOUS_LYE = "Aqueous Lye";
    public const string SOAP = "Soap";
    public const string GLYCERIN = "Glycerin";
    public const string NITROGLYCERIN = "Nitroglycerin";
    /// <summary>
    /// LIGHTBULB holds the plain name and LIGHTBULB_OFF adds "(Off)"; there is no separate on text.
    /// </summary>
    public const string LIGHTBULB = "Lightbulb";
    public const string LIGHTBULB_OFF = "Lightbulb (Off)";
    public const string BAT = "Bat";
    public const string ECTOPLASM = "Ectoplasm";

    /// <summary>
    /// Slime texts put the colour first, as in "Green Slime", so they share the trailing word "
    /// Slime" rather than a common prefix.
    /// </summary>
    public const string SLIME_GREEN = "Green Slime";
    public const string SLIME_RED = "Red Slime";
    public const string SLIME_BLUE = "Blue Slime";
    public const string SLIME_YELLOW = "Yellow Slime";
    public const string SLIME_PURPLE = "Purple Slime";
    public const string SLIME_ORANGE = "Orange Slime";
    public const string SLIME_CYAN = "Cyan Slime";
    public const string SLIME_MAGENTA = "Magenta Slime";
    public const string SLIME_WHITE = "White Slime";
    public const string SLIME_ULTIMATE = "Ultimate Slime";
    public const string BEER = "Beer";
    public const string WINE = "Wine";
    public const string SILVER_IODIDE = "Silver Iodide";
    public const string DRY_ICE = "Dry Ice";
    public const string POTASSIUM_CHLORIDE = "Potassium Chloride";
    /// <summary>
    /// MOLTEN_ texts are "Molten " followed by a material name, for example MOLTEN_IRON "Molten
    /// Iron" beside IRON "Iron". Some, such as MOLTEN_NICHROME and MOLTEN_ANORTHITE, have no solid
    /// counterpart in this class.
    /// </summary>
    public const string MOLTEN_ANORTHITE = "Molten Anorthite";
    public const string MOLTEN_ALUMINUM = "Molten Aluminum";
    public const string MOLTEN_ANTIMONY = "Molten Antimony";
    public const string MOLTEN_BISMUTH = "Molten Bismuth";
    public const string MOLTEN_CADMIUM = "Molten Cadmium";
    public const string MOLTEN_CALCIUM = "Molten Calcium";
    public const string MOLTEN_CHROMIUM = "Molten Chromium";
    public const string MOLTEN_COBALT = "Molten Cobalt";
    public const string MOLTEN_COPPER = "Molten Copper";
    public const string MOLTEN_GOLD = "Molten Gold";
    public const string MOLTEN_IRON = "Molten Iron";
    public const string MOLTEN_LEAD = "Molten Lead";
    public const string MOLTEN_LITHIUM = "Molten Lithium";
    public const string MOLTEN_MAGNESIUM = "Molten Magnesium";
    public const string MOLTEN_MOLYBDENUM = "Molten Molybdenum";
    public const string MOLTEN_NICKEL = "Molten Nickel";
    public const string MOLTEN_NICHROME = "Molten Nichrome";
    public const string MOLTEN_PLATINUM = "Molten Platinum";
    public const string MOLTEN_SILICON = "Molten Silicon";
    public const string MOLTEN_SILVER = "Molten Silver";
    public const string MOLTEN_TELLURIUM = "Molten Tellurium";
    public const string MOLTEN_TIN = "Molten Tin";
    public const string MOLTEN_TITANIUM = "Molten Titanium";
    public const string MOLTEN_TUNGSTEN = "Molten Tungsten";
    public const string MOLTEN_VANADIUM = "Molten Vanadium";
    public const string MOLTEN_ZINC = "Molten Zinc";
    public const string MOLTEN_ZIRCONIUM = "Molten Zirconium";
    public const string MOLTEN_BERYLLIUM = "Molten Beryllium";
    public const string MOLTEN_BORON = "Molten Boron";
    public const string MOLTEN_GALLIUM = "Molten Gallium";
    public const string MOLTEN_GERMANIUM = "Molten Germanium";
    public const string MOLTEN_INDIUM = "Molten Indium";
    public const string MOLTEN_LANTHANUM = "Molten Lanthanum";
    public const string MOLTEN_NEODYMIUM = "Molten Neodymium";
    public const string MOLTEN_PALLADIUM = "Molten Palladium";
    public const string MOLTEN_RHODIUM = "Molten Rhodium";
    public const string MOLTEN_SCANDIUM = "Molten Scandium";
    public const string MOLTEN_SAMARIUM = "Molten Samarium";
    public const string MOLTEN_SELENIUM = "Molten Selenium";
    public const string MOLTEN_TANTALUM = "Molten Tantalum";
    public const string MOLTEN_THORIUM = "Molten Thorium";
    public const string MOLTEN_SODIUM = "Molten Sodium";
    public const string MOLTEN_STRONTIUM = "Molten Strontium";
    public const string MOLTEN_TUNGSTEN_CARBIDE = "Molten Tungsten Carbide";
    public const string MOLTEN_ZIRCONIUM_CARBIDE = "Molten Zirconium Carbide";
    public const string MOLTEN_YTTRIUM = "Molten Yttrium";
    public const string GALLIUM_ARSENIDE = "Gallium Arsenide";
    public const string MOLTEN_GLASS = "Molten Glass";
    public const string GLASS = "Glass";
    /// <summary>
    /// The liquid texts put "Liquid " in front of an element name, so LIQUID_NEON and the element
    /// NEON are distinct strings.
    /// </summary>
    public const string LIQUID_XENON = "Liquid Xenon";
    public const string LIQUID_KRYPTON = "Liquid Krypton";
    public const string LIQUID_ARGON = "Liquid Argon";
    public const string LIQUID_NITROGEN = "Liquid Nitrogen";
    public const string LIQUID_NEON = "Liquid Neon";
    public const string LIQUID_HELIUM = "Liquid Helium";
    public const string LIQUID_PHOSPHORUS = "Liquid Phosphorus";
    public const string CHARCOAL = "Charcoal";
    public const string COAL = "Coal";
    /// <summary>
    /// Fireflies have four life-state texts with the state in parentheses, plus an egg; mites have
    /// two such states.
    /// </summary>
    public const string FIREFLY_HUNGRY = "Firefly (Hungry)";
    public const string FIREFLY_FED = "Firefly (Fed)";
    public const string FIREFLY_PREGNANT = "Firefly (Pregnant)";
    public const string FIREFLY_OLD = "Firefly (Old)";
    public const string FIREFLY_EGG = "Firefly Egg";
    public const string MITE_HUNGRY = "Mite (Hungry)";
    public const string MITE_FED = "Mite (Fed)";
    public const string LOAM = "Loam";
    public const string METHANE = "Methane";
    public const string PROPANE = "Propane";
    public const string METHANE_BURNING = "Methane (Burning)";
    public const string PROPANE_BURNING = "Propane (Burning)";
    public const string CHEESE = "Cheese";
    public const string PIZZA_CRUST = "Pizza Crust";
    public const string PEPPERONI = "Pepperoni";
    public const string MELTED_CHEESE = "Melted Cheese";
    public const string TOMATO_SAUCE = "Tomato Sauce";
    public const string BUN = "Bun";
    public const string SESAME_SEED = "Sesame Seed";
    public const string LETTUCE = "Lettuce";
    public const string TOMATO = "Tomato";
    public const string ONION = "Onion";
    public const string PICKLE = "Pickle";
    public const string HAMBURGER = "Hamburger";
    public const string HAMBURGER_GRILLED = "Grilled Hamburger";
    public const string BREAD = "Bread";
    public const string CAKE = "Cake";
    public const string SLIME_CAKE = "Slime Cake";
    public const string ICE_CREAM = "Ice Cream";
    public const string FRIED_CHICKEN = "Fried Chicken";
    public const string CHICKEN_COOKED = "Chicken (Cooked)";
    public const string PANCAKE = "Pancake";
    public const string BISCUIT = "Biscuit";
    public const string FROSTING = "Frosting";
    public const string CHOCOLATE_ICE_CREAM = "Chocolate Ice Cream";
    public const string VANILLA_ICE_CREAM = "Vanilla Ice Cream";
    public const string STRAWBERRY_ICE_CREAM = "Strawberry Ice Cream";
    public const string ICE_CREAM_CONE = "Ice Cream Cone";
    public const string ICE_CREAM_SANDWICH = "Ice Cream Sandwich";
    public const string PANCAKE_BATTER = "Pancake Batter";
    /// <summary>
    /// Holds the same text as PANCAKE, so the two constants cannot be told apart by their string.
    /// </summary>
    public const string PANCAKE_COOKED = "Pancake";
    public const string PANCAKE_BROWNED = "Browned Pancake";
    public const string WAFFLE = "Waffle";
    public const string SYRUP = "Syrup";
    public const string BUTTER = "Butter";
    public const string BUTTERMILK = "Buttermilk";
    public const string MILK = "Milk";
    public const string CURDLED_MILK = "Curdled Milk";
    public const string COFFEE = "Coffee";
    public const string VINEGAR = "Vinegar";
    public const string CLAY = "Clay";
    /// <summary>
    /// The gravel texts are a rock name plus " Gravel", sharing the rock's text as a prefix.
    /// </summary>
    public const string GRANITE_GRAVEL = "Granite Gravel";
    public const string LIMESTONE_GRAVEL = "Limestone Gravel";
    public const string APATITE_GRAVEL = "Apatite Gravel";
    public const string SLUSH = "Slush";
    public const string DIAMOND = "Diamond";
    public const string RUBY = "Ruby";
    public const string GARNET = "Garnet";
    public const string TOPAZ = "Topaz";
    public const string EMERALD = "Emerald";
    public const string SAPPHIRE = "Sapphire";
    public const string AMETHYST = "Amethyst";
    /// <summary>
    /// These lithium compounds each start with "Lithium ", so a prefix test on LITHIUM matches them
    /// as well as the element.
    /// </summary>
    public const string LITHIUM_COBALT_OXIDE = "Lithium Cobalt Oxide";
    public const string LITHIUM_MANGANESE_OXIDE = "Lithium Manganese Oxide";
    public const string LITHIUM_TITANATE = "Lithium Titanate";
    public const string GALLIUM_NITRIDE = "Gallium Nitride";
    public const string POTASSIUM_HYDROXIDE = "Potassium Hydroxide";
    public const string PLANT = "Plant";
    public const string DIRT = "Dirt";
    /// <summary>
    /// OIL and CRUDE_OIL are different strings even though one contains the other.
    /// </summary>
    public const string OIL = "Oil";
    public const string CRUDE_OIL = "Crude Oil";
    /// <summary>
    /// Short symbols rather than material names; PLUS_WATER joins the plus sign directly to H2O
    /// with no space between them.
    /// </summary>
    public const string PLUS = "+";
    public const string TIMES = "*";
    public const string PLUS_WATER = "+H2O";
    public const string CUPRITE_POWDER = "Cuprite Powder";
    public const string ETHANOL = "Ethanol";
    public const string HEMATITE = "Hematite";
    /// <summary>
    /// SOLID_IODINE and LIQUID_IODINE are distinct from the element text "Iodine", as
    /// LIQUID_BROMINE is from "Bromine".
    /// </summary>
    public const string SOLID_IODINE = "Solid Iodine";
    public const string LIQUID_IODINE = "Liquid Iodine";
    public const string LIQUID_BROMINE = "Liquid Bromine";
    public const string YEAST = "Yeast";
    /// <summary>
    /// Ship input and output each have a bits text, a base text and an "(Active)" text.
    /// </summary>
    public const string BITS_OF_SHIP_INPUT = "Bits of Ship Input";
    public const string SHIP_INPUT = "Ship Input";
    public const string SHIP_INPUT_ACTIVE = "Ship Input (Active)";
    public const string BITS_OF_SHIP_OUTPUT = "Bits of Ship Output";
    public const string SHIP_OUTPUT = "Ship Output";
    public const string SHIP_OUTPUT_ACTIVE = "Ship Output (Active)";
    #endregion

    /// <summary>
    /// Unlike the constants above, these are static fields assigned when the type initializes. They
    /// can be reassigned at run time and cannot appear in switch case labels or attribute
    /// arguments.
    /// </summary>
    public static string WORM_HEAD = "Worm Head";
    public static string WORM_THICK_SEGMENT = "Worm Thick Segment";
    public static string WORM_SEGMENT = "Worm Segment";
    public static string WORM_DEAD = "Worm Dead";

    /// <summary>
    /// Also static fields rather than constants; SNOW_FALLING reads "Falling Snow", with the state
    /// word first.
    /// </summary>
    public static string SNOW = "Snow";
    public static string SNOW_FALLING = "Falling Snow";

    #endregion

    /// <summary>
    /// Must run before GetNumberString or either GetPercentageString overload, because those index
    /// Numbers and Percentages directly and both arrays stay null until here. A second call
    /// rebuilds all three fields from scratch, replacing the earlier arrays rather than extending
    /// them.
    /// </summary>
    public static void Init()
    {
        DisplayStringBuilder = new StringBuilder();
        // 101 slots because both 0 and 100 are included; the loop bound is <= 100, not < 100.
        Percentages = new string[101];
        for (int i = 0; i <= 100; i++)
        {
            // Gives text such as "0%", "50%" and "100%", with no space before the sign.
            Percentages[i] = $"{i}%";
        }
        Numbers = new string[101];
        // Uses the same range as Percentages, so any int the getters accept has a slot in both
        // arrays.
        for (int i = 0; i <= 100; i++)
        {
            Numbers[i] = $"{i}";
        }
    }


    #region Display Text Formatters
    /// <summary>
    /// Gets a cached string for a given number (0-100) to reduce allocations.
    /// </summary>
    /// <param name="number">The number to format (0-100).</param>
    /// <returns>A formatted string in the format "X" where X is the number.</returns>
    public static string GetNumberString(int number)
    {
        // The range check matches the 101 slots Init builds, so the array is never indexed out of
        // bounds. For -5 or 150 the method logs and returns Numbers[0], which is "0", rather than
        // throwing.
        if (number < 0 || number > 100)
        {
            GD.PrintErr($"Invalid number value: {number}. Must be between 0 and 100.");
            return Numbers[0];
        }

        return Numbers[number];
    }

    /// <summary>
    /// Gets a percentage string for a given fraction value (0-1) to reduce allocations.
    /// </summary>
    /// <param name="fractionOfOne">The fraction to convert to percentage (0-1).</param>
    /// <returns>A formatted string in the format "X%" where X is the percentage.</returns>
    public static string GetPercentageString(float fractionOfOne)
    {
        // Values outside 0 to 1 log an error and fall back to 0%. For example, 1.5f prints the
        // error and yields "0%" rather than being clamped to "100%".
        if (fractionOfOne < 0f || fractionOfOne > 1f)
        {
            GD.PrintErr($"Invalid fraction value: {fractionOfOne}. Must be between 0 and 1.");
            // The 0f argument keeps this call on the float overload. It passes the check and sends
            // 0 on to the int overload, so the fallback text is Percentages[0].
            return GetPercentageString(0f);
        }

        // RoundToInt returns int, so this call binds to the int overload below rather than
        // recursing into this one. For example, 0.256f becomes 25.6, rounds to 26 and returns
        // "26%", while 1f gives 100, the top slot.
        return GetPercentageString(Mathf.RoundToInt(fractionOfOne * 100));
    }

    /// <summary>
    /// Gets a percentage string for a given percentage value (0-100) to reduce allocations.
    /// </summary>
    /// <param name="percentage">The percentage to format (0-100).</param>
    /// <returns>A formatted string in the format "X%" where X is the percentage.</returns>
    public static string GetPercentageString(int percentage)
    {
        // Same 0 to 100 window as GetNumberString; 101 logs an error and returns "0%".
        if (percentage < 0 || percentage > 100)
        {
            GD.PrintErr($"Invalid percentage value: {percentage}. Must be between 0 and 100.");
            return Percentages[0];
        }

        return Percentages[percentage];
    }

    /// <summary>
    /// Gets a kilojoule string for a given float value.
    /// </summary>
    /// <param name="kilojoules">The kilojoule value to format.</param>
    /// <returns>A formatted string in the format "X kJ" where X is the rounded kilojoule value.</returns>
    public static string GetKiloJouleString(float kilojoules)
    {
        // Negative input logs an error and returns a fixed "0 kJ" literal; zero itself passes the
        // check and is formatted normally to the same text.
        if (kilojoules < 0f)
        {
            GD.PrintErr($"Invalid joule value: {kilojoules}. Must be non-negative.");
            return "0 kJ";
        }

        // Rounds to the nearest whole kJ, so 1234.6f shows "1235 kJ" and 0.4f shows "0 kJ". Unlike
        // the percentage helpers, this builds a new string on every call and has no upper bound.
        return $"{Mathf.RoundToInt(kilojoules)} kJ";
    }

    /// <summary>
    /// A string in the format "[CURRENT_CHARGE] / [MAXIMUM_CHARGE]" where CURRENT_CHARGE and MAXIMUM_CHARGE are formatted as integers with "kJ" suffix
    /// </summary>
    /// <param name="currentCharge"></param>
    /// <param name="maximumCharge"></param>
    /// <returns></returns>
    # endregion
    public static string GetElectricChargeString(float currentCharge, float maximumCharge)
    {
        // Each side goes through GetKiloJouleString separately, so each is rounded and checked on
        // its own. (12.4f, 100f) gives "12 kJ / 100 kJ", and (-3f, 100f) logs one error and gives
        // "0 kJ / 100 kJ". Current and maximum are never compared.
        return GetKiloJouleString(currentCharge) + " / " + GetKiloJouleString(maximumCharge);
    }

    #region Element Names

    /// <summary>
    /// Returns the element name for a given atomic number. Not localized. For performance reasons.
    /// </summary>
    /// <param name="atomicNumber">The atomic number of the element</param>
    /// <returns>The element name, or empty string if atomic number is invalid</returns>
    public static string GetNonLocalizedElementName(int atomicNumber)
    {
        // Only 1 to 118 have cases, and each returns one of the English constants above, so the
        // result never depends on the game language.
        switch (atomicNumber)
        {
            case 1: return HYDROGEN;
            case 2: return HELIUM;
            case 3: return LITHIUM;
            case 4: return BERYLLIUM;
            case 5: return BORON;
            case 6: return CARBON;
            case 7: return NITROGEN;
            case 8: return OXYGEN;
            case 9: return FLUORINE;
            case 10: return NEON;
            case 11: return SODIUM;
            case 12: return MAGNESIUM;
            case 13: return ALUMINUM;
            case 14: return SILICON;
            case 15: return PHOSPHORUS;
            case 16: return SULFUR;
            case 17: return CHLORINE;
            case 18: return ARGON;
            case 19: return POTASSIUM;
            case 20: return CALCIUM;
            case 21: return SCANDIUM;
            case 22: return TITANIUM;
            case 23: return VANADIUM;
            case 24: return CHROMIUM;
            case 25: return MANGANESE;
            case 26: return IRON;
            case 27: return COBALT;
            case 28: return NICKEL;
            case 29: return COPPER;
            case 30: return ZINC;
            case 31: return GALLIUM;
            case 32: return GERMANIUM;
            case 33: return ARSENIC;
            case 34: return SELENIUM;
            case 35: return BROMINE;
            case 36: return KRYPTON;
            case 37: return RUBIDIUM;
            case 38: return STRONTIUM;
            case 39: return YTTRIUM;
            case 40: return ZIRCONIUM;
            case 41: return NIOBIUM;
            case 42: return MOLYBDENUM;
            case 43: return TECHNETIUM;
            case 44: return RUTHENIUM;
            case 45: return RHODIUM;
            case 46: return PALLADIUM;
            case 47: return SILVER;
            case 48: return CADMIUM;
            case 49: return INDIUM;
            case 50: return TIN;
            case 51: return ANTIMONY;
            case 52: return TELLURIUM;
            case 53: return IODINE;
            case 54: return XENON;
            case 55: return CESIUM;
            case 56: return BARIUM;
            case 57: return LANTHANUM;
            case 58: return CERIUM;
            case 59: return PRASEODYMIUM;
            case 60: return NEODYMIUM;
            case 61: return PROMETHIUM;
            case 62: return SAMARIUM;
            case 63: return EUROPIUM;
            case 64: return GADOLINIUM;
            case 65: return TERBIUM;
            case 66: return DYSPROSIUM;
            case 67: return HOLMIUM;
            case 68: return ERBIUM;
            case 69: return THULIUM;
            case 70: return YTTERBIUM;
            case 71: return LUTETIUM;
            case 72: return HAFNIUM;
            case 73: return TANTALUM;
            case 74: return TUNGSTEN;
            case 75: return RHENIUM;
            case 76: return OSMIUM;
            case 77: return IRIDIUM;
            case 78: return PLATINUM;
            case 79: return GOLD;
            case 80: return MERCURY;
            case 81: return THALLIUM;
            case 82: return LEAD;
            case 83: return BISMUTH;
            case 84: return POLONIUM;
            case 85: return ASTATINE;
            case 86: return RADON;
            case 87: return FRANCIUM;
            case 88: return RADIUM;
            case 89: return ACTINIUM;
            case 90: return THORIUM;
            case 91: return PROTACTINIUM;
            case 92: return URANIUM;
            case 93: return NEPTUNIUM;
            case 94: return PLUTONIUM;
            case 95: return AMERICIUM;
            case 96: return CURIUM;
            case 97: return BERKELIUM;
            case 98: return CALIFORNIUM;
            case 99: return EINSTEINIUM;
            case 100: return FERMIUM;
            case 101: return MENDELEVIUM;
            case 102: return NOBELIUM;
            case 103: return LAWRENCIUM;
            case 104: return RUTHERFORDIUM;
            case 105: return DUBNIUM;
            case 106: return SEABORGIUM;
            case 107: return BOHRIUM;
            case 108: return HASSIUM;
            case 109: return MEITNERIUM;
            case 110: return DARMSTADTIUM;
            case 111: return ROENTGENIUM;
            case 112: return COPERNICIUM;
            case 113: return NIHONIUM;
            case 114: return FLEROVIUM;
            case 115: return MOSCOVIUM;
            case 116: return LIVERMORIUM;
            case 117: return TENNESSINE;
            case 118: return OGANESSON;
            // Zero, negatives and values above 118 land here. An error is logged and the empty
            // string is returned, which GetBaseMaterialIdFromAtomicNumber treats as its signal of
            // an invalid number.
            default:
                GD.PrintErr($"Invalid atomic number: {atomicNumber}. Must be between 1 and 118.");
                return string.Empty;
        }
    }

    public static short GetBaseMaterialIdFromAtomicNumber(int atomicNumber)
    {
        // Converts the atomic number to the English element text first, so 26 gives "Iron", and
        // that text becomes the key for the Materials lookup.
        string elementName = Strings.GetNonLocalizedElementName(atomicNumber);
        // An invalid atomic number arrives here as the empty string, so it is logged a second time
        // and answered with -1 instead of being passed to the material lookup.
        if (string.IsNullOrEmpty(elementName))
        {
            GD.PrintErr($"GetBaseMaterialId: Could not get element name for atomic number {atomicNumber}");
            return -1;
        }

        // Returns Materials.GetBaseMaterialId's answer for the name as it is; this method adds no
        // check of its own on that result.
        return Materials.GetBaseMaterialId(elementName);
    }


    /// <summary>
    /// Gets the localized element name from the atomic number.
    /// </summary>
    /// <param name="atomicNumber">Atomic number of the element</param>
    /// <returns>The localized string from translation files, or "Element X" if the atomic number is invalid</returns>
    public static string GetLocalizedElementName(int atomicNumber)
    {
        // Each case passes a fixed key, "MAT_ELEMENT_" followed by the upper-case English name, to
        // Game.Instance.Tr. The shown text therefore comes from the translation data, not from the
        // constants above. Every call needs Game.Instance to be available.
        switch (atomicNumber)
        {
            case 1: return Game.Instance.Tr("MAT_ELEMENT_HYDROGEN");
            case 2: return Game.Instance.Tr("MAT_ELEMENT_HELIUM");
            case 3: return Game.Instance.Tr("MAT_ELEMENT_LITHIUM");
            case 4: return Game.Instance.Tr("MAT_ELEMENT_BERYLLIUM");
            case 5: return Game.Instance.Tr("MAT_ELEMENT_BORON");
            case 6: return Game.Instance.Tr("MAT_ELEMENT_CARBON");
            case 7: return Game.Instance.Tr("MAT_ELEMENT_NITROGEN");
            case 8: return Game.Instance.Tr("MAT_ELEMENT_OXYGEN");
            case 9: return Game.Instance.Tr("MAT_ELEMENT_FLUORINE");
            case 10: return Game.Instance.Tr("MAT_ELEMENT_NEON");
            case 11: return Game.Instance.Tr("MAT_ELEMENT_SODIUM");
            case 12: return Game.Instance.Tr("MAT_ELEMENT_MAGNESIUM");
            case 13: return Game.Instance.Tr("MAT_ELEMENT_ALUMINUM");
            case 14: return Game.Instance.Tr("MAT_ELEMENT_SILICON");
            case 15: return Game.Instance.Tr("MAT_ELEMENT_PHOSPHORUS");
            case 16: return Game.Instance.Tr("MAT_ELEMENT_SULFUR");
            case 17: return Game.Instance.Tr("MAT_ELEMENT_CHLORINE");
            case 18: return Game.Instance.Tr("MAT_ELEMENT_ARGON");
            case 19: return Game.Instance.Tr("MAT_ELEMENT_POTASSIUM");
            case 20: return Game.Instance.Tr("MAT_ELEMENT_CALCIUM");
            case 21: return Game.Instance.Tr("MAT_ELEMENT_SCANDIUM");
            case 22: return Game.Instance.Tr("MAT_ELEMENT_TITANIUM");
            case 23: return Game.Instance.Tr("MAT_ELEMENT_VANADIUM");
            case 24: return Game.Instance.Tr("MAT_ELEMENT_CHROMIUM");
            case 25: return Game.Instance.Tr("MAT_ELEMENT_MANGANESE");
            case 26: return Game.Instance.Tr("MAT_ELEMENT_IRON");
            case 27: return Game.Instance.Tr("MAT_ELEMENT_COBALT");
            case 28: return Game.Instance.Tr("MAT_ELEMENT_NICKEL");
            case 29: return Game.Instance.Tr("MAT_ELEMENT_COPPER");
            case 30: return Game.Instance.Tr("MAT_ELEMENT_ZINC");
            case 31: return Game.Instance.Tr("MAT_ELEMENT_GALLIUM");
            case 32: return Game.Instance.Tr("MAT_ELEMENT_GERMANIUM");
            case 33: return Game.Instance.Tr("MAT_ELEMENT_ARSENIC");
            case 34: return Game.Instance.Tr("MAT_ELEMENT_SELENIUM");
            case 35: return Game.Instance.Tr("MAT_ELEMENT_BROMINE");
            case 36: return Game.Instance.Tr("MAT_ELEMENT_KRYPTON");
            case 37: return Game.Instance.Tr("MAT_ELEMENT_RUBIDIUM");
            case 38: return Game.Instance.Tr("MAT_ELEMENT_STRONTIUM");
            case 39: return Game.Instance.Tr("MAT_ELEMENT_YTTRIUM");
            case 40: return Game.Instance.Tr("MAT_ELEMENT_ZIRCONIUM");
            case 41: return Game.Instance.Tr("MAT_ELEMENT_NIOBIUM");
            case 42: return Game.Instance.Tr("MAT_ELEMENT_MOLYBDENUM");
            case 43: return Game.Instance.Tr("MAT_ELEMENT_TECHNETIUM");
            case 44: return Game.Instance.Tr("MAT_ELEMENT_RUTHENIUM");
            case 45: return Game.Instance.Tr("MAT_ELEMENT_RHODIUM");
            case 46: return Game.Instance.Tr("MAT_ELEMENT_PALLADIUM");
            case 47: return Game.Instance.Tr("MAT_ELEMENT_SILVER");
            case 48: return Game.Instance.Tr("MAT_ELEMENT_CADMIUM");
            case 49: return Game.Instance.Tr("MAT_ELEMENT_INDIUM");
            case 50: return Game.Instance.Tr("MAT_ELEMENT_TIN");
            case 51: return Game.Instance.Tr("MAT_ELEMENT_ANTIMONY");
            case 52: return Game.Instance.Tr("MAT_ELEMENT_TELLURIUM");
            case 53: return Game.Instance.Tr("MAT_ELEMENT_IODINE");
            case 54: return Game.Instance.Tr("MAT_ELEMENT_XENON");
            case 55: return Game.Instance.Tr("MAT_ELEMENT_CESIUM");
            case 56: return Game.Instance.Tr("MAT_ELEMENT_BARIUM");
            case 57: return Game.Instance.Tr("MAT_ELEMENT_LANTHANUM");
            case 58: return Game.Instance.Tr("MAT_ELEMENT_CERIUM");
            case 59: return Game.Instance.Tr("MAT_ELEMENT_PRASEODYMIUM");
            case 60: return Game.Instance.Tr("MAT_ELEMENT_NEODYMIUM");
            case 61: return Game.Instance.Tr("MAT_ELEMENT_PROMETHIUM");
            case 62: return Game.Instance.Tr("MAT_ELEMENT_SAMARIUM");
            case 63: return Game.Instance.Tr("MAT_ELEMENT_EUROPIUM");
            case 64: return Game.Instance.Tr("MAT_ELEMENT_GADOLINIUM");
            case 65: return Game.Instance.Tr("MAT_ELEMENT_TERBIUM");
            case 66: return Game.Instance.Tr("MAT_ELEMENT_DYSPROSIUM");
            case 67: return Game.Instance.Tr("MAT_ELEMENT_HOLMIUM");
            case 68: return Game.Instance.Tr("MAT_ELEMENT_ERBIUM");
            case 69: return Game.Instance.Tr("MAT_ELEMENT_THULIUM");
            case 70: return Game.Instance.Tr("MAT_ELEMENT_YTTERBIUM");
            case 71: return Game.Instance.Tr("MAT_ELEMENT_LUTETIUM");
            case 72: return Game.Instance.Tr("MAT_ELEMENT_HAFNIUM");
            case 73: return Game.Instance.Tr("MAT_ELEMENT_TANTALUM");
            case 74: return Game.Instance.Tr("MAT_ELEMENT_TUNGSTEN");
            case 75: return Game.Instance.Tr("MAT_ELEMENT_RHENIUM");
            case 76: return Game.Instance.Tr("MAT_ELEMENT_OSMIUM");
            case 77: return Game.Instance.Tr("MAT_ELEMENT_IRIDIUM");
            case 78: return Game.Instance.Tr("MAT_ELEMENT_PLATINUM");
            case 79: return Game.Instance.Tr("MAT_ELEMENT_GOLD");
            case 80: return Game.Instance.Tr("MAT_ELEMENT_MERCURY");
            case 81: return Game.Instance.Tr("MAT_ELEMENT_THALLIUM");
            case 82: return Game.Instance.Tr("MAT_ELEMENT_LEAD");
            case 83: return Game.Instance.Tr("MAT_ELEMENT_BISMUTH");
            case 84: return Game.Instance.Tr("MAT_ELEMENT_POLONIUM");
            case 85: return Game.Instance.Tr("MAT_ELEMENT_ASTATINE");
            case 86: return Game.Instance.Tr("MAT_ELEMENT_RADON");
            case 87: return Game.Instance.Tr("MAT_ELEMENT_FRANCIUM");
            case 88: return Game.Instance.Tr("MAT_ELEMENT_RADIUM");
            case 89: return Game.Instance.Tr("MAT_ELEMENT_ACTINIUM");
            case 90: return Game.Instance.Tr("MAT_ELEMENT_THORIUM");
            case 91: return Game.Instance.Tr("MAT_ELEMENT_PROTACTINIUM");
            case 92: return Game.Instance.Tr("MAT_ELEMENT_URANIUM");
            case 93: return Game.Instance.Tr("MAT_ELEMENT_NEPTUNIUM");
            case 94: return Game.Instance.Tr("MAT_ELEMENT_PLUTONIUM");
            case 95: return Game.Instance.Tr("MAT_ELEMENT_AMERICIUM");
            case 96: return Game.Instance.Tr("MAT_ELEMENT_CURIUM");
            case 97: return Game.Instance.Tr("MAT_ELEMENT_BERKELIUM");
            case 98: return Game.Instance.Tr("MAT_ELEMENT_CALIFORNIUM");
            case 99: return Game.Instance.Tr("MAT_ELEMENT_EINSTEINIUM");
            case 100: return Game.Instance.Tr("MAT_ELEMENT_FERMIUM");
            case 101: return Game.Instance.Tr("MAT_ELEMENT_MENDELEVIUM");
            case 102: return Game.Instance.Tr("MAT_ELEMENT_NOBELIUM");
            case 103: return Game.Instance.Tr("MAT_ELEMENT_LAWRENCIUM");
            case 104: return Game.Instance.Tr("MAT_ELEMENT_RUTHERFORDIUM");
            case 105: return Game.Instance.Tr("MAT_ELEMENT_DUBNIUM");
            case 106: return Game.Instance.Tr("MAT_ELEMENT_SEABORGIUM");
            case 107: return Game.Instance.Tr("MAT_ELEMENT_BOHRIUM");
            case 108: return Game.Instance.Tr("MAT_ELEMENT_HASSIUM");
            case 109: return Game.Instance.Tr("MAT_ELEMENT_MEITNERIUM");
            case 110: return Game.Instance.Tr("MAT_ELEMENT_DARMSTADTIUM");
            case 111: return Game.Instance.Tr("MAT_ELEMENT_ROENTGENIUM");
            case 112: return Game.Instance.Tr("MAT_ELEMENT_COPERNICIUM");
            case 113: return Game.Instance.Tr("MAT_ELEMENT_NIHONIUM");
            case 114: return Game.Instance.Tr("MAT_ELEMENT_FLEROVIUM");
            case 115: return Game.Instance.Tr("MAT_ELEMENT_MOSCOVIUM");
            case 116: return Game.Instance.Tr("MAT_ELEMENT_LIVERMORIUM");
            case 117: return Game.Instance.Tr("MAT_ELEMENT_TENNESSINE");
            case 118: return Game.Instance.Tr("MAT_ELEMENT_OGANESSON");
            // Unknown numbers do not return empty here, unlike the non-localized version: 119 logs
            // an error and returns "Element 119", so callers cannot detect failure with an empty
            // check.
            default:
                GD.PrintErr($"No localized name found for atomic number {atomicNumber}");
                return $"Element {atomicNumber}";
        }
    }
    #endregion
}
