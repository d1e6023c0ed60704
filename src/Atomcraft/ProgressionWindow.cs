/*
 * Displays the player's element progression as a hub tab: a periodic table of 118 element tiles, a
 * pair of complementary progress bars, three milestone widgets and several localized labels. Init
 * must run first; it resolves every child under "BG" and builds the tiles in atomic-number order
 * from the symbol and series tables. OnOpen sets milestone states from the world's
 * restored-element count and then calls Refresh. Refresh rewrites the labels and bars and
 * recomputes each tile's status from world and local player save data. Process forwards the
 * per-frame delta to the tiles, the burst effect and the milestones.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft;

public partial class ProgressionWindow : Control, IHubTabWindow
{
    /// <summary>
    /// Localization keys indexed by atomic number, from 1 to 118, one key per element.
    /// </summary>
    Dictionary<int, string> ElementNames = new Dictionary<int, string>()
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
            { 118, "MAT_ELEMENT_OGANESSON" }
    };

    /// <summary>
    /// Filled by Init in atomic-number order, so index i - 1 holds element i; it stays null until
    /// Init runs.
    /// </summary>
    List<PeriodicTableElement> PeriodicTableElements;
    Control ElementsNode;
    LocalizedLabel LabelShipRepair;
    LocalizedLabel LabelElements;
    LocalizedLabel LabelDiscovered;
    LocalizedLabel LabelRestored;
    TextureProgressBar TextureProgressBarBroken;
    TextureProgressBar TextureProgressBarRepaired;
    ProgressionMilestone ProgressionMilestone1;
    ProgressionMilestone ProgressionMilestone2;
    ProgressionMilestone ProgressionMilestone3;

    /// <summary>
    /// Static so that DoFXBurst can reach the effect without an instance; every Init overwrites it,
    /// so the most recently initialized window owns it.
    /// </summary>
    static FXBurst FXBurst;

    /// <summary>
    /// Set only as Init's last step, so label updates that arrive before Init completes are ignored
    /// rather than touching unassigned labels.
    /// </summary>
    bool IsInitialized;

    /// <summary>
    /// Resolves every child node by fixed path and initializes it, so a renamed or missing node in
    /// the scene makes GetNode fail here. Returns this so the call can be chained.
    /// </summary>
    public ProgressionWindow Init()
    {
        TextureRect bg = GetNode<TextureRect>("BG");

        LabelShipRepair = bg.GetNode<LocalizedLabel>("LabelShipRepair").Init("PROGRESSION_SHIP_REPAIR_LABEL");
        LabelElements = bg.GetNode<LocalizedLabel>("LabelElements").Init("PROGRESSION_ELEMENTS_LABEL");
        LabelDiscovered = bg.GetNode<LocalizedLabel>("LabelDiscovered").Init("PROGRESSION_ELEMENTS_DISCOVERED_LABEL");
        LabelRestored = bg.GetNode<LocalizedLabel>("LabelRestored").Init("PROGRESSION_ELEMENTS_RESTORED_LABEL");

        TextureProgressBarBroken = bg.GetNode<TextureProgressBar>("TextureProgressBarBroken");
        TextureProgressBarRepaired = bg.GetNode<TextureProgressBar>("TextureProgressBarRepaired");
        FXBurst = bg.GetNode<FXBurst>("FXBurst").Init();

        var milestones = bg.GetNode("ProgressionMilestones");
        ProgressionMilestone1 = milestones.GetNode<ProgressionMilestone>("ProgressionMilestone1").Init();
        ProgressionMilestone2 = milestones.GetNode<ProgressionMilestone>("ProgressionMilestone2").Init();
        ProgressionMilestone3 = milestones.GetNode<ProgressionMilestone>("ProgressionMilestone3").Init();

        ElementsNode = bg.GetNode<Control>("Elements");

        PeriodicTableElements = new List<PeriodicTableElement>();
        // Tiles are child nodes of Elements named "1" through "118", and each one is looked up by
        // its atomic number as text.
        for (int i = 1; i <= 118; i++)
        {
            PeriodicTableElement element = ElementsNode.GetNode<PeriodicTableElement>($"{i}");

            // AllElements is indexed from zero while atomic numbers start at one, hence i - 1. The
            // symbol is lowercased to build the texture path, so a symbol "Fe" would give
            // element_symbol_fe.png.
            string symbol = Groupings.AllElements[i - 1].ToLower();
            string path = $"res://Art/PeriodicTable/" + $"element_symbol_{symbol}.png";

            // SeriesByAtomicNumber is keyed by the atomic number itself, not by i - 1.
            PeriodicTableSeries series = Elements.SeriesByAtomicNumber[i];
            PeriodicTableElementSettings settings = new PeriodicTableElementSettings(i, series, path);
            element.Init(settings);
            PeriodicTableElements.Add(element);
        }

        IsInitialized = true;

        return this;
    }

    public void OnOpen()
    {
        int elements_restored = Game.SaveData_World.GetRestoredElementCount();
        // The first argument says whether the threshold is reached and the second is the saved
        // completion flag. With 40 restored, only the first milestone is reached, because 40 ≥ 33
        // but 40 < 66.
        ProgressionMilestone1.SetState(elements_restored >= 33, Game.SaveData_World.Milestone1Completed);
        ProgressionMilestone2.SetState(elements_restored >= 66, Game.SaveData_World.Milestone2Completed);
        ProgressionMilestone3.SetState(elements_restored >= 100, Game.SaveData_World.Milestone3Completed);

        // Refresh runs after the milestones are set, so the labels, bars and tiles reflect the
        // same count.
        Refresh();
    }

    /// <summary>
    /// Re-renders the labels in the current language. It returns early before Init or when no world
    /// save is loaded, and Refresh calls it so that the values are also updated on each refresh.
    /// </summary>
    public void OnLocalizationChanged()
    {
        if (!IsInitialized)
        {
            return;
        }

        if (Game.SaveData_World == null)
        {
            return;
        }

        // The raw restored count is shown as a percentage without clamping, so 100 restored reads
        // "100%". A count above 100 would read above 100% here, while the bars are clamped.
        LabelShipRepair.OnLocalizationChanged(Game.SaveData_World.GetRestoredElementCount().ToString() + "%");

        LabelElements.OnLocalizationChanged();

        // Without a local player save, the discovered count falls back to "0".
        LabelDiscovered.OnLocalizationChanged(Game.LocalPlayerSaveData?.ElementDiscovery.Count.ToString() ?? "0");

        LabelRestored.OnLocalizationChanged(Game.SaveData_World.GetRestoredElementCount().ToString());
    }

    /// <summary>
    /// Unlike OnLocalizationChanged, Refresh has no check on SaveData_World, so world save data
    /// must be loaded before it is called.
    /// </summary>
    public void Refresh()
    {
        OnLocalizationChanged();

        int restored = Game.SaveData_World.GetRestoredElementCount();

        // Caps the repaired bar at 100 elements. For example, 40 restored sets repaired to 40 and
        // broken to 60, and 118 restored sets repaired to 100 and broken to 0.
        TextureProgressBarRepaired.Value = Mathf.Clamp(restored, 0, 100);

        // Reads back the clamped bar value instead of the raw count, so the two bars always add up
        // to 100.
        int broken = 100 - (int)TextureProgressBarRepaired.Value;
        TextureProgressBarBroken.Value = broken;

        // With no local player, the labels and bars are still updated, but every tile keeps its
        // previous status.
        SaveData_Player player = Game.LocalPlayerSaveData;
        if (player == null)
        {
            return;
        }

        foreach (PeriodicTableElement element in PeriodicTableElements)
        {
            bool isDiscovered = player.ElementDiscovery.Contains(element.AtomicNumber);
            bool isRestored = Game.SaveData_World.IsElementRestored((AtomicNumber)element.AtomicNumber);

            // Restored takes precedence over Discovered. An element restored in the world but
            // never discovered by this player still shows as Restored.
            PeriodicTableElementStatus status = PeriodicTableElementStatus.Undiscovered;
            if (isRestored)
            {
                status = PeriodicTableElementStatus.Restored;
            }
            else if (isDiscovered)
            {
                status = PeriodicTableElementStatus.Discovered;
            }

            element.Refresh(status);
        }
    }

    /// <summary>
    /// Moves the shared burst effect to a global position and plays it. It relies on the static
    /// FXBurst that Init set, so calling it before any Init would touch a null field.
    /// </summary>
    public static void DoFXBurst(Vector2 globalPosition)
    {
        FXBurst.GlobalPosition = globalPosition;
        FXBurst.StartBurst();
    }

    /// <summary>
    /// The per-frame tick reaches the tiles, then the burst effect, then the milestones. It expects
    /// Init to have populated the list and the milestones.
    /// </summary>
    public void Process(float delta)
    {
        foreach (PeriodicTableElement element in PeriodicTableElements)
        {
            element.Process(delta);
        }

        FXBurst.Process(delta);

        ProgressionMilestone1.Process(delta);
        ProgressionMilestone2.Process(delta);
        ProgressionMilestone3.Process(delta);
    }

    /// <summary>
    /// The explicit interface implementations forward the hub's Show and Hide calls to the
    /// Control's own visibility methods.
    /// </summary>
    void IHubTabWindow.Show() => Show();

    void IHubTabWindow.Hide() => Hide();
}
