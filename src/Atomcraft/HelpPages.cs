/*
 * Builds a static registry of help pages and the categories that group them. Init fills Pages with
 * one entry per page name, each holding a title and a text localization id, then fills Categories
 * with named lists of page names. Init must run before GetCategory or any read of the two
 * dictionaries, which stay null until then. Categories refer to pages only by name string, so one
 * page can sit in several categories, as the Basics list reuses several Tool pages.
 */
using System.Collections.Generic;
using Godot;

namespace Atomcraft;

/// <summary>
/// Defines all help pages, each keyed by its page name, and the categories that group them.
/// </summary>
public static class HelpPages
{
    /// <summary>
    /// Keyed by the internal page name such as "Basics_Hotkeys", not by a localization id; filled
    /// only through AddPage, so each key appears once.
    /// </summary>
    public static Dictionary<string, HelpPage> Pages; // pageName -> HelpPage
    /// <summary>
    /// Keyed by the same string stored in each category's Name field; entries go in through
    /// Dictionary.Add, which throws on a repeated key rather than logging as AddPage does.
    /// </summary>
    public static Dictionary<string, HelpCategory> Categories; // categoryName -> HelpCategory

    /// <summary>
    /// Looks the name up with TryGetValue; on a miss it logs an error and returns the default value
    /// of HelpCategory instead of throwing, so callers must handle that result. A null name makes
    /// TryGetValue throw, and a call before Init fails because Categories is still null.
    /// </summary>
    public static HelpCategory GetCategory(string categoryName)
    {
        if(Categories.TryGetValue(categoryName, out var category))
        {
            return category;
        }
        GD.PrintErr($"HelpPages: Category '{categoryName}' not found.");
        return default;
    }

    public static void Init()
    {
        // Creating new dictionaries here means a second call to Init discards everything
        // registered before and rebuilds from scratch, which also keeps the Categories.Add calls
        // below from throwing on keys left over from an earlier call.
        Pages = new();
        Categories = new();

        // Basics
        AddPage("Basics_BasicMovement", "HELP_PAGE_BASICS_BASIC_MOVEMENT", "HELP_PAGE_BASICS_BASIC_MOVEMENT_TEXT");
        AddPage("Basics_SelectingAndAssigningMaterials", "HELP_PAGE_BASICS_SELECTING_AND_ASSIGNING_MATERIALS", "HELP_PAGE_BASICS_SELECTING_AND_ASSIGNING_MATERIALS_TEXT");
        AddPage("Basics_SelectingAndAssigningTools", "HELP_PAGE_BASICS_SELECTING_AND_ASSIGNING_TOOLS", "HELP_PAGE_BASICS_SELECTING_AND_ASSIGNING_TOOLS_TEXT");
        AddPage("Basics_TheShip", "HELP_PAGE_BASICS_THE_SHIP", "HELP_PAGE_BASICS_THE_SHIP_TEXT");
        AddPage("Basics_ReactionGuide", "HELP_PAGE_BASICS_REACTION_GUIDE", "HELP_PAGE_BASICS_REACTION_GUIDE_TEXT");
        AddPage("Basics_Progression", "HELP_PAGE_BASICS_PROGRESSION", "HELP_PAGE_BASICS_PROGRESSION_TEXT");
        AddPage("Basics_Hotkeys", "HELP_PAGE_BASICS_HOTKEYS", "HELP_PAGE_BASICS_HOTKEYS_TEXT");

        // Tool
        AddPage("Tool_Hand", "HELP_PAGE_TOOL_HAND", "HELP_PAGE_TOOL_HAND_TEXT");
        AddPage("Tool_Chisel", "HELP_PAGE_TOOL_CHISEL", "HELP_PAGE_TOOL_CHISEL_TEXT");
        AddPage("Tool_Crowbar", "HELP_PAGE_TOOL_CROWBAR", "HELP_PAGE_TOOL_CROWBAR_TEXT");
        AddPage("Tool_Drill", "HELP_PAGE_TOOL_DRILL", "HELP_PAGE_TOOL_DRILL_TEXT");
        AddPage("Tool_Firestarter", "HELP_PAGE_TOOL_FIRESTARTER", "HELP_PAGE_TOOL_FIRESTARTER_TEXT");
        AddPage("Tool_Hammer", "HELP_PAGE_TOOL_HAMMER", "HELP_PAGE_TOOL_HAMMER_TEXT");
        AddPage("Tool_Blender", "HELP_PAGE_TOOL_BLENDER", "HELP_PAGE_TOOL_BLENDER_TEXT");
        AddPage("Tool_Laser", "HELP_PAGE_TOOL_LASER", "HELP_PAGE_TOOL_LASER_TEXT");
        AddPage("Tool_Electrolyzer", "HELP_PAGE_TOOL_ELECTROLYZER", "HELP_PAGE_TOOL_ELECTROLYZER_TEXT");
        AddPage("Tool_ParticleAccelerator", "HELP_PAGE_TOOL_PARTICLE_ACCELERATOR", "HELP_PAGE_TOOL_PARTICLE_ACCELERATOR_TEXT");

        // Systems
        AddPage("System_NPCs", "HELP_PAGE_SYSTEM_NPCS", "HELP_PAGE_SYSTEM_NPCS_TEXT");
        AddPage("System_Cooking", "HELP_PAGE_SYSTEM_COOKING", "HELP_PAGE_SYSTEM_COOKING_TEXT");
        AddPage("System_Crafting", "HELP_PAGE_SYSTEM_CRAFTING", "HELP_PAGE_SYSTEM_CRAFTING_TEXT");
        AddPage("System_Electricity", "HELP_PAGE_SYSTEM_ELECTRICITY", "HELP_PAGE_SYSTEM_ELECTRICITY_TEXT");
        AddPage("System_PowerGrid", "HELP_PAGE_SYSTEM_POWER_GRID", "HELP_PAGE_SYSTEM_POWER_GRID_TEXT");
        AddPage("System_ShipRepair", "HELP_PAGE_SYSTEM_SHIP_REPAIR", "HELP_PAGE_SYSTEM_SHIP_REPAIR_TEXT");
        AddPage("System_Weather", "HELP_PAGE_SYSTEM_WEATHER", "HELP_PAGE_SYSTEM_WEATHER_TEXT");
        
        // Craftable Pixels
        AddPage("Pixel_Blender", "HELP_PAGE_PIXEL_BLENDER", "HELP_PAGE_PIXEL_BLENDER_TEXT");
        AddPage("Pixel_ButtonsAndSwitches", "HELP_PAGE_PIXEL_BUTTONS_AND_SWITCHES", "HELP_PAGE_PIXEL_BUTTONS_AND_SWITCHES_TEXT");
        AddPage("Pixel_ConveyorBelt", "HELP_PAGE_PIXEL_CONVEYOR_BELT", "HELP_PAGE_PIXEL_CONVEYOR_BELT_TEXT");
        AddPage("Pixel_Doors", "HELP_PAGE_PIXEL_DOORS", "HELP_PAGE_PIXEL_DOORS_TEXT");
        AddPage("Pixel_Electrode", "HELP_PAGE_PIXEL_ELECTRODE", "HELP_PAGE_PIXEL_ELECTRODE_TEXT");
        AddPage("Pixel_Filters", "HELP_PAGE_PIXEL_FILTERS", "HELP_PAGE_PIXEL_FILTERS_TEXT");
        AddPage("Pixel_Gun", "HELP_PAGE_PIXEL_GUN", "HELP_PAGE_PIXEL_GUN_TEXT");
        AddPage("Pixel_HeatingAndCoolingElements", "HELP_PAGE_PIXEL_HEATING_AND_COOLING_ELEMENTS", "HELP_PAGE_PIXEL_HEATING_AND_COOLING_ELEMENTS_TEXT");
        AddPage("Pixel_HeatManagement", "HELP_PAGE_PIXEL_HEAT_MANAGEMENT", "HELP_PAGE_PIXEL_HEAT_MANAGEMENT_TEXT");
        AddPage("Pixel_Igniter", "HELP_PAGE_PIXEL_IGNITER", "HELP_PAGE_PIXEL_IGNITER_TEXT");
        AddPage("Pixel_Lasers", "HELP_PAGE_PIXEL_LASERS", "HELP_PAGE_PIXEL_LASERS_TEXT");
        AddPage("Pixel_LogicGates", "HELP_PAGE_PIXEL_LOGIC_GATES", "HELP_PAGE_PIXEL_LOGIC_GATES_TEXT");
        AddPage("Pixel_PlasmaGun", "HELP_PAGE_PIXEL_PLASMA_GUN", "HELP_PAGE_PIXEL_PLASMA_GUN_TEXT");
        AddPage("Pixel_Pump", "HELP_PAGE_PIXEL_PUMP", "HELP_PAGE_PIXEL_PUMP_TEXT");
        AddPage("Pixel_Sensor", "HELP_PAGE_PIXEL_SENSOR", "HELP_PAGE_PIXEL_SENSOR_TEXT");
        AddPage("Pixel_ShipInputOutput", "HELP_PAGE_PIXEL_SHIP_INPUT_OUTPUT", "HELP_PAGE_PIXEL_SHIP_INPUT_OUTPUT_TEXT");
        AddPage("Pixel_SimLoader", "HELP_PAGE_PIXEL_SIM_LOADER", "HELP_PAGE_PIXEL_SIM_LOADER_TEXT");
        AddPage("Pixel_SolarPanel", "HELP_PAGE_PIXEL_SOLAR_PANEL", "HELP_PAGE_PIXEL_SOLAR_PANEL_TEXT");
        AddPage("Pixel_Turbine", "HELP_PAGE_PIXEL_TURBINE", "HELP_PAGE_PIXEL_TURBINE_TEXT");
        AddPage("Pixel_Wires", "HELP_PAGE_PIXEL_WIRES", "HELP_PAGE_PIXEL_WIRES_TEXT");

        // Drills
        AddPage("Drill_Copper", "HELP_PAGE_DRILL_COPPER", "HELP_PAGE_DRILL_COPPER_TEXT");
        AddPage("Drill_Iron", "HELP_PAGE_DRILL_IRON", "HELP_PAGE_DRILL_IRON_TEXT");
        AddPage("Drill_Steel", "HELP_PAGE_DRILL_STEEL", "HELP_PAGE_DRILL_STEEL_TEXT");
        AddPage("Drill_Cobalt_Steel", "HELP_PAGE_DRILL_COBALT_STEEL", "HELP_PAGE_DRILL_COBALT_STEEL_TEXT");
        AddPage("Drill_Vanadium_Carbide_Steel", "HELP_PAGE_DRILL_VANADIUM_CARBIDE_STEEL", "HELP_PAGE_DRILL_VANADIUM_CARBIDE_STEEL_TEXT");
        AddPage("Drill_Tungsten_Carbide", "HELP_PAGE_DRILL_TUNGSTEN_CARBIDE", "HELP_PAGE_DRILL_TUNGSTEN_CARBIDE_TEXT");
        AddPage("Drill_Silicon_Carbide", "HELP_PAGE_DRILL_SILICON_CARBIDE", "HELP_PAGE_DRILL_SILICON_CARBIDE_TEXT");
        AddPage("Drill_Diamond", "HELP_PAGE_DRILL_DIAMOND", "HELP_PAGE_DRILL_DIAMOND_TEXT");

        // Categories
        Categories.Add("Basics", new HelpCategory
        {
            Name = "Basics",
            TitleLocId = "HELP_CATEGORY_BASICS",
            PageNames = new[]
            {
                "Basics_BasicMovement",
                "Basics_SelectingAndAssigningMaterials",
                "Basics_SelectingAndAssigningTools",
                "Tool_Hand",
                "Tool_Firestarter",
                "Tool_Drill",
                "Tool_Hammer",
                "Basics_TheShip",
                "Basics_ReactionGuide",
                "Tool_Blender",
                "Basics_Progression",
                "Basics_Hotkeys"
            }
        });
        // Basics above mixes Basics_ and Tool_ pages in a hand-picked order and leaves
        // DisplayAlphabetically unset, while Tools lists only Tool_ pages and sets the flag to
        // true.
        Categories.Add("Tools", new HelpCategory
        {
            Name = "Tools",
            TitleLocId = "HELP_CATEGORY_TOOLS",
            PageNames = new[]
            {
                "Tool_Hand",
                "Tool_Chisel",
                "Tool_Crowbar",
                "Tool_Drill",
                "Tool_Firestarter",
                "Tool_Hammer",
                "Tool_Blender",
                "Tool_Laser",
                "Tool_Electrolyzer",
                "Tool_ParticleAccelerator"
            },
            DisplayAlphabetically = true
        });
        // PageNames entries are not checked against Pages in this method, so each string has to
        // match a key passed to AddPage above, character for character.
        Categories.Add("Systems", new HelpCategory
        {
            Name = "Systems",
            TitleLocId = "HELP_CATEGORY_SYSTEMS",
            PageNames = new[]
            {
                "System_NPCs",
                "System_Cooking",
                "System_Crafting",
                "System_Electricity",
                "System_PowerGrid",
                "System_ShipRepair",
                "System_Weather"
            },
            DisplayAlphabetically = true
        });
        // The category key contains a space, so GetCategory must be given "Craftable Pixels"
        // exactly; in every entry here the dictionary key and Name are the same literal.
        Categories.Add("Craftable Pixels", new HelpCategory
        {
            Name = "Craftable Pixels",
            TitleLocId = "HELP_CATEGORY_CRAFTABLE_PIXELS",
            PageNames = new[]
            {
                "Pixel_Blender",
                "Pixel_ButtonsAndSwitches",
                "Pixel_ConveyorBelt",
                "Pixel_Doors",
                "Pixel_Electrode",
                "Pixel_Filters",
                "Pixel_Gun",
                "Pixel_HeatingAndCoolingElements",
                "Pixel_HeatManagement",
                "Pixel_Igniter",
                "Pixel_Lasers",
                "Pixel_LogicGates",
                "Pixel_PlasmaGun",
                "Pixel_Pump",
                "Pixel_Sensor",
                "Pixel_ShipInputOutput",
                "Pixel_SimLoader",
                "Pixel_SolarPanel",
                "Pixel_Turbine",
                "Pixel_Wires"
            },
            DisplayAlphabetically = true
        });
        // Drills, like Basics, leaves DisplayAlphabetically at its default, unlike Tools, Systems
        // and Craftable Pixels, which set it to true.
        Categories.Add("Drills", new HelpCategory
        {
            Name = "Drills",
            TitleLocId = "HELP_CATEGORY_DRILLS",
            PageNames = new[]
            {
                "Drill_Copper",
                "Drill_Iron",
                "Drill_Steel",
                "Drill_Cobalt_Steel",
                "Drill_Vanadium_Carbide_Steel",
                "Drill_Tungsten_Carbide",
                "Drill_Silicon_Carbide",
                "Drill_Diamond"
            }
        });
    }

    /// <summary>
    /// Registers one page under pageName, storing its title and text localization ids; the optional
    /// image defaults to null, and none of the calls in Init pass one. A duplicate name is reported
    /// and ignored, so the first registration wins.
    /// </summary>
    private static void AddPage(string pageName, string titleLocId, string textLocId, Texture2D image = null)
    {
        // ContainsKey is checked before Add because Dictionary.Add would throw on a repeated key
        // and abort the rest of Init.
        if (Pages.ContainsKey(pageName))
        {
            GD.PrintErr($"HelpPages: Page '{pageName}' already exists.");
            return;
        }

        // The target-typed new takes its type from the dictionary's value type, HelpPage; the page
        // name itself is kept only as the key.
        Pages.Add(pageName, new()
        {
            TitleLocId = titleLocId,
            TextLocId = textLocId,
            Image = image
        });
    }
}
