/*
 * Maps each help-guide id to its help screen child node, initialising each screen with a
 * localization key, and tracks at most one active screen at a time. ShowScreen opens a screen and
 * makes it the active one. CloseScreen closes a named screen and clears the active reference only
 * if it pointed there. CloseHelpScreen closes whatever is active. Process passes frame time only
 * to the active screen, and Init must run first because Screens is null until then.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft;

public partial class HelpScreens : Godot.Control
{
    private Dictionary<HelpGuideNodeId, HelpScreen> Screens;
    public HelpScreen ActiveScreen { get; private set; }

    /// <summary>
    /// Each screen is fetched by its child node name and typed as its subclass. Its Init result is
    /// stored directly, so it must also be a HelpScreen. Returns this so the call can be chained.
    /// </summary>
    public HelpScreens Init()
    {
        Screens = new Dictionary<HelpGuideNodeId, HelpScreen>();
        Screens[HelpGuideNodeId.Basics] = GetNode<HelpBook>("HelpBook").Init("UPGRADE_HELP_BASICS");
        Screens[HelpGuideNodeId.ForgeDesign] = GetNode<HelpForgeDesign>("HelpForgeDesign").Init("UPGRADE_HELP_FORGE_DESIGN");
        Screens[HelpGuideNodeId.AdvancedSmelting] = GetNode<HelpScreen>("HelpAdvancedSmelting").Init("UPGRADE_HELP_ADVANCED_SMELTING");
        Screens[HelpGuideNodeId.Reclamation] = GetNode<HelpScreen>("HelpReclamation").Init("UPGRADE_HELP_RECLAMATION");
        Screens[HelpGuideNodeId.SourceOres] = GetNode<HelpScreen>("HelpSourceOres").Init("UPGRADE_HELP_SOURCE_ORES");
        Screens[HelpGuideNodeId.Fuels] = GetNode<HelpFuels>("HelpFuels").Init("UPGRADE_HELP_FUELS");
        Screens[HelpGuideNodeId.Crops] = GetNode<HelpCrops>("HelpCrops").Init("UPGRADE_HELP_CROPS");
        Screens[HelpGuideNodeId.Animals] = GetNode<HelpAnimals>("HelpAnimals").Init("UPGRADE_HELP_ANIMALS");
        Screens[HelpGuideNodeId.SimpleFood] = GetNode<HelpSimpleFood>("HelpSimpleFood").Init("UPGRADE_HELP_SIMPLE_FOOD");
        Screens[HelpGuideNodeId.PixelCrafting] = GetNode<HelpPixelCrafting>("HelpPixelCrafting").Init("UPGRADE_HELP_PIXEL_CRAFTING");
        Screens[HelpGuideNodeId.SimpleWiring] = GetNode<HelpSimpleWiring>("HelpSimpleWiring").Init("UPGRADE_HELP_SIMPLE_WIRING");
        Screens[HelpGuideNodeId.Computing] = GetNode<HelpScreen>("HelpComputing").Init("UPGRADE_HELP_COMPUTING");
        Screens[HelpGuideNodeId.Blending] = GetNode<HelpScreen>("HelpBlending").Init("UPGRADE_HELP_BLENDING");
        Screens[HelpGuideNodeId.Baking] = GetNode<HelpScreen>("HelpBaking").Init("UPGRADE_HELP_BAKING");
        Screens[HelpGuideNodeId.Cooking] = GetNode<HelpScreen>("HelpCooking").Init("UPGRADE_HELP_COOKING");
        Screens[HelpGuideNodeId.Brewing] = GetNode<HelpScreen>("HelpBrewing").Init("UPGRADE_HELP_BREWING");
        Screens[HelpGuideNodeId.Cake] = GetNode<HelpScreen>("HelpCake").Init("UPGRADE_HELP_CAKE");
        Screens[HelpGuideNodeId.Nuclear] = GetNode<HelpScreen>("HelpNuclear").Init("UPGRADE_HELP_NUCLEAR");
        Screens[HelpGuideNodeId.ParticlePhysics] = GetNode<HelpScreen>("HelpParticlePhysics").Init("UPGRADE_HELP_PARTICLEPHYSICS");
        Screens[HelpGuideNodeId.Petrochemistry] = GetNode<HelpScreen>("HelpPetrochemistry").Init("UPGRADE_HELP_PETROCHEMISTRY");
        return this;
    }

    public void OnLocalizationChanged()
    {
        // Every registered screen is told, whether or not it is open, so hidden screens show
        // current text when opened later.
        foreach (var kvp in Screens)
        {
            kvp.Value.OnLocalizationChanged();
        }
    }

    public void ShowScreen(HelpGuideNodeId id)
    {
        // Ids with no registered screen are ignored silently, leaving ActiveScreen unchanged.
        if (!Screens.ContainsKey(id))
            return;

        HelpScreen screen = Screens[id];
        screen.OnOpen();
        ActiveScreen = screen;
        GD.Print("HelpScreens: Opened help screen " + id.ToString() + " ActiveScreen set: " + (ActiveScreen != null ? ActiveScreen.ID.ToString() : "null"));
    }

    public void CloseScreen(HelpGuideNodeId id)
    {
        if (!Screens.ContainsKey(id))
            return;

        HelpScreen screen = Screens[id];
        screen.OnClose();

        // Clearing only on a match means closing a non-active screen leaves the current active
        // screen in place.
        if (ActiveScreen == screen)
            ActiveScreen = null;

        GD.Print("HelpScreens: Closed help screen " + id.ToString() + " ActiveScreen set: " + (ActiveScreen != null ? ActiveScreen.ID.ToString() : "null"));
    }

    /// <summary>
    /// Returns false when nothing is open, so the caller can tell whether the close request was
    /// consumed.
    /// </summary>
    public bool CloseHelpScreen()
    {
        if (ActiveScreen == null)
            return false;

        HelpScreen screen = ActiveScreen;
        // The reference is cleared before OnClose runs, so anything OnClose triggers already sees
        // no active screen.
        ActiveScreen = null;

        GD.Print("HelpScreens: Closing active help screen " + screen.ID.ToString() + " ActiveScreen set: null");
        screen.OnClose();
        return true;
    }

    public void Process(float elapsed)
    {
        // Screens that are not active get no Process calls.
        if (ActiveScreen != null)
            ActiveScreen.Process(elapsed);
    }
}
