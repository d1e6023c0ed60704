/*
 * Builds the periodic-table tab of the hub, with a title and a count of discovered elements
 * against all element tiles. Init must run first: it caches the labels and collects the 118 tile
 * nodes, and OnOpen, OnLocalizationChanged and Refresh all read those cached references. Each time
 * the tab opens it refreshes, reading the local player's save to show a count such as "12 / 118".
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft;

public partial class PeriodicTableWindow : Control, IHubTabWindow
{
    /// <summary>
    /// Maps each atomic number from 1 to 118 to the localization key of that element's name; the
    /// keys are strings for Tr, not display text.
    /// </summary>
    private Dictionary<int, string> ElementNames = new ()
    {  
        { 1, "MAT_ELEMENT_HYDROGEN" },
        { 2, "MAT_ELEMENT_HELIUM" },
        { 3, "MAT_ELEMENT_LITHIUM" },
        { 4, "MAT_ELEMENT_BERYLLIUM" },
        { 5, "MAT_ELEMENT_BORON" },
        { 6, "MAT_ELEMENT_CARBON" },
        { 7, "MAT_ELEMENT_NITROGEN" },
        { 8, "MAT_ELEMENT_OXYGEN" },
        { 9, "MAT_ELEMENT_FLUORINE" },
        { 10, "MAT_ELEMENT_NEON" },
        { 11, "MAT_ELEMENT_SODIUM" },
        { 12, "MAT_ELEMENT_MAGNESIUM" },
        { 13, "MAT_ELEMENT_ALUMINUM" },
        { 14, "MAT_ELEMENT_SILICON" },
        { 15, "MAT_ELEMENT_PHOSPHORUS" },
        { 16, "MAT_ELEMENT_SULFUR" },
        { 17, "MAT_ELEMENT_CHLORINE" },
        { 18, "MAT_ELEMENT_ARGON" },
        { 19, "MAT_ELEMENT_POTASSIUM" },
        { 20, "MAT_ELEMENT_CALCIUM" },
        { 21, "MAT_ELEMENT_SCANDIUM" },
        { 22, "MAT_ELEMENT_TITANIUM" },
        { 23, "MAT_ELEMENT_VANADIUM" },
        { 24, "MAT_ELEMENT_CHROMIUM" },
        { 25, "MAT_ELEMENT_MANGANESE" },
        { 26, "MAT_ELEMENT_IRON" },
        { 27, "MAT_ELEMENT_COBALT" },
        { 28, "MAT_ELEMENT_NICKEL" },
        { 29, "MAT_ELEMENT_COPPER" },
        { 30, "MAT_ELEMENT_ZINC" },
        { 31, "MAT_ELEMENT_GALLIUM" },
        { 32, "MAT_ELEMENT_GERMANIUM" },
        { 33, "MAT_ELEMENT_ARSENIC" },
        { 34, "MAT_ELEMENT_SELENIUM" },
        { 35, "MAT_ELEMENT_BROMINE" },
        { 36, "MAT_ELEMENT_KRYPTON" },
        { 37, "MAT_ELEMENT_RUBIDIUM" },
        { 38, "MAT_ELEMENT_STRONTIUM" },
        { 39, "MAT_ELEMENT_YTTRIUM" },
        { 40, "MAT_ELEMENT_ZIRCONIUM" },
        { 41, "MAT_ELEMENT_NIOBIUM" },
        { 42, "MAT_ELEMENT_MOLYBDENUM" },
        { 43, "MAT_ELEMENT_TECHNETIUM" },
        { 44, "MAT_ELEMENT_RUTHENIUM" },
        { 45, "MAT_ELEMENT_RHODIUM" },
        { 46, "MAT_ELEMENT_PALLADIUM" },
        { 47, "MAT_ELEMENT_SILVER" },
        { 48, "MAT_ELEMENT_CADMIUM" },
        { 49, "MAT_ELEMENT_INDIUM" },
        { 50, "MAT_ELEMENT_TIN" },
        { 51, "MAT_ELEMENT_ANTIMONY" },
        { 52, "MAT_ELEMENT_TELLURIUM" },
        { 53, "MAT_ELEMENT_IODINE" },
        { 54, "MAT_ELEMENT_XENON" },
        { 55, "MAT_ELEMENT_CESIUM" },
        { 56, "MAT_ELEMENT_BARIUM" },
        { 57, "MAT_ELEMENT_LANTHANUM" },
        { 58, "MAT_ELEMENT_CERIUM" },
        { 59, "MAT_ELEMENT_PRASEODYMIUM" },
        { 60, "MAT_ELEMENT_NEODYMIUM" },
        { 61, "MAT_ELEMENT_PROMETHIUM" },
        { 62, "MAT_ELEMENT_SAMARIUM" },
        { 63, "MAT_ELEMENT_EUROPIUM" },
        { 64, "MAT_ELEMENT_GADOLINIUM" },
        { 65, "MAT_ELEMENT_TERBIUM" },
        { 66, "MAT_ELEMENT_DYSPROSIUM" },
        { 67, "MAT_ELEMENT_HOLMIUM" },
        { 68, "MAT_ELEMENT_ERBIUM" },
        { 69, "MAT_ELEMENT_THULIUM" },
        { 70, "MAT_ELEMENT_YTTERBIUM" },
        { 71, "MAT_ELEMENT_LUTETIUM" },
        { 72, "MAT_ELEMENT_HAFNIUM" },
        { 73, "MAT_ELEMENT_TANTALUM" },
        { 74, "MAT_ELEMENT_TUNGSTEN" },
        { 75, "MAT_ELEMENT_RHENIUM" },
        { 76, "MAT_ELEMENT_OSMIUM" },
        { 77, "MAT_ELEMENT_IRIDIUM" },
        { 78, "MAT_ELEMENT_PLATINUM" },
        { 79, "MAT_ELEMENT_GOLD" },
        { 80, "MAT_ELEMENT_MERCURY" },
        { 81, "MAT_ELEMENT_THALLIUM" },
        { 82, "MAT_ELEMENT_LEAD" },
        { 83, "MAT_ELEMENT_BISMUTH" },
        { 84, "MAT_ELEMENT_POLONIUM" },
        { 85, "MAT_ELEMENT_ASTATINE" },
        { 86, "MAT_ELEMENT_RADON" },
        { 87, "MAT_ELEMENT_FRANCIUM" },
        { 88, "MAT_ELEMENT_RADIUM" },
        { 89, "MAT_ELEMENT_ACTINIUM" },
        { 90, "MAT_ELEMENT_THORIUM" },
        { 91, "MAT_ELEMENT_PROTACTINIUM" },
        { 92, "MAT_ELEMENT_URANIUM" },
        { 93, "MAT_ELEMENT_NEPTUNIUM" },
        { 94, "MAT_ELEMENT_PLUTONIUM" },
        { 95, "MAT_ELEMENT_AMERICIUM" },
        { 96, "MAT_ELEMENT_CURIUM" },
        { 97, "MAT_ELEMENT_BERKELIUM" },
        { 98, "MAT_ELEMENT_CALIFORNIUM" },
        { 99, "MAT_ELEMENT_EINSTEINIUM" },
        { 100, "MAT_ELEMENT_FERMIUM" },
        { 101, "MAT_ELEMENT_MENDELEVIUM" },
        { 102, "MAT_ELEMENT_NOBELIUM" },
        { 103, "MAT_ELEMENT_LAWRENCIUM" },
        { 104, "MAT_ELEMENT_RUTHERFORDIUM" },
        { 105, "MAT_ELEMENT_DUBNIUM" },
        { 106, "MAT_ELEMENT_SEABORGIUM" },
        { 107, "MAT_ELEMENT_BOHRIUM" },
        { 108, "MAT_ELEMENT_HASSIUM" },
        { 109, "MAT_ELEMENT_MEITNERIUM" },
        { 110, "MAT_ELEMENT_DARMSTADTIUM" },
        { 111, "MAT_ELEMENT_ROENTGENIUM" },
        { 112, "MAT_ELEMENT_COPERNICIUM" },
        { 113, "MAT_ELEMENT_NIHONIUM" },
        { 114, "MAT_ELEMENT_FLEROVIUM" },
        { 115, "MAT_ELEMENT_MOSCOVIUM" },
        { 116, "MAT_ELEMENT_LIVERMORIUM" },
        { 117, "MAT_ELEMENT_TENNESSINE" },
        { 118, "MAT_ELEMENT_OGANESSON" },
    };

    /// <summary>
    /// Tile nodes in atomic-number order, filled by Init, so index 0 holds the node named "1" and
    /// index 117 the node named "118".
    /// </summary>
    private List<PeriodicTableElement> Elements;
    
    /// <summary>
    /// Parent of the tiles; each tile is a direct child whose node name is its atomic number.
    /// </summary>
    private Control ElementsNode;
    
    // Top
    private Label LabelTitle;
    private Label LabelCount;

    /// <summary>
    /// Returns this so a caller can chain Init onto creating the window and keep the result.
    /// </summary>
    public PeriodicTableWindow Init()
    {
        LabelTitle = GetNode<Label>("LabelTitle");
        LabelCount = GetNode<Label>("LabelCount");
        ElementsNode = GetNode<Control>("Elements");

        Elements = new ();

        // The bound 118 matches the keys of ElementNames; the scene needs a child named for every
        // number in 1..118, or that lookup fails.
        for (int i = 1; i <= 118; i++)
        {
            var node = ElementsNode.GetNode<PeriodicTableElement>(i.ToString());
            Elements.Add(node);
        }

        return this;
    }
    
    /// <summary>
    /// Opening the tab always redraws it, so a count that changed while the tab was hidden is shown
    /// fresh.
    /// </summary>
    public void OnOpen()
    {
        Refresh();
    }
    
    public void OnLocalizationChanged()
    {
        // Only the title is translated here; the count label holds plain numbers and needs no
        // translation.
        LabelTitle.Text = Tr("TAB_PERIODIC_TABLE_ELEMENTS_DISCOVERED");
    }
    
    public void Refresh()
    {
        // The title is updated before the save check, so it is translated even when there is no
        // save to count from.
        OnLocalizationChanged();

        var playerSave = Game.LocalPlayerSaveData;

        // With no local save the count label keeps whatever text it had before.
        if (playerSave == null) return;

        // The count is the number of entries in ElementDiscovery over the tile count, e.g. 5
        // discovered gives "5 / 118".
        LabelCount.Text = $"{playerSave.ElementDiscovery.Count} / {Elements.Count}";
    }
    
    public void Process(float delta)
    {
        // Coordinates are local to ElementsNode, the same space the child tiles are positioned in.
        var mousePos = ElementsNode.GetLocalMousePosition();
    }
}
