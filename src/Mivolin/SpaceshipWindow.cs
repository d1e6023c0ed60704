/*
 * Shows the spaceship's systems as a central display plus one progress window each for cockpit,
 * crafting, engines, navigation and storage, all found under the BG child node. Init must run
 * first because it fills the fields the other methods use. OnOpen then refreshes from the
 * simulation's current spaceship snapshot. The hub drives Process, localization updates and
 * showing or hiding through IHubTabWindow.
 */
using Godot;

namespace Atomcraft;

public partial class SpaceshipWindow : Control, IHubTabWindow
{
    SpaceshipSystemsCentralDisplay SystemsCentralDisplay;
    SpaceshipSystemProgressWindow Cockpit;
    SpaceshipSystemProgressWindow Crafting;
    SpaceshipSystemProgressWindow Engines;
    SpaceshipSystemProgressWindow Navigation;
    SpaceshipSystemProgressWindow Storage;
    Line2D CockpitLine;
    Line2D CraftingLine;
    Line2D EnginesLine;
    Line2D NavigationLine;
    Line2D StorageLine;


    /// <summary>
    /// Each progress window is initialized with the Data.SpaceshipSystems entry whose key matches
    /// its node name, so node names and keys must agree. Returns itself so the call can be chained.
    /// </summary>
    public SpaceshipWindow Init()
    {
        TextureRect bg = GetNode<TextureRect>("BG");
        SystemsCentralDisplay = bg.GetNode<SpaceshipSystemsCentralDisplay>("SystemsCentralDisplay").Init();
        Cockpit = bg.GetNode<SpaceshipSystemProgressWindow>("Cockpit").Init(Data.SpaceshipSystems["Cockpit"]);
        Crafting = bg.GetNode<SpaceshipSystemProgressWindow>("Crafting").Init(Data.SpaceshipSystems["Crafting"]);
        Engines = bg.GetNode<SpaceshipSystemProgressWindow>("Engines").Init(Data.SpaceshipSystems["Engines"]);
        Navigation = bg.GetNode<SpaceshipSystemProgressWindow>("Navigation").Init(Data.SpaceshipSystems["Navigation"]);
        Storage = bg.GetNode<SpaceshipSystemProgressWindow>("Storage").Init(Data.SpaceshipSystems["Storage"]);
        CockpitLine = bg.GetNode<Line2D>("CockpitLine2D");
        CraftingLine = bg.GetNode<Line2D>("CraftingLine2D");
        EnginesLine = bg.GetNode<Line2D>("EnginesLine2D");
        NavigationLine = bg.GetNode<Line2D>("NavigationLine2D");
        StorageLine = bg.GetNode<Line2D>("StorageLine2D");
        return this;
    }

    public void OnOpen()
    {
        // Reads the live snapshot on every open, so the window shows the current state rather than
        // whatever it held when last closed.
        Refresh(Simulation.CurrentState.SpaceshipSnapshot.SystemsState);
    }

    public void OnLocalizationChanged()
    {
        Cockpit.OnLocalizationChanged();
        Crafting.OnLocalizationChanged();
        Engines.OnLocalizationChanged();
        Navigation.OnLocalizationChanged();
        Storage.OnLocalizationChanged();
    }

    /// <summary>
    /// Passes the whole state to the central display but only one functional flag to each system
    /// window. Storage is always shown as functional.
    /// </summary>
    public void Refresh(SpaceshipSystemsState systemsState)
    {
        SystemsCentralDisplay.Refresh(systemsState);
        Cockpit.Refresh(systemsState.IsCockpitFunctional);
        Crafting.Refresh(systemsState.IsCraftingFunctional);
        Engines.Refresh(systemsState.IsEngineFunctional);
        Navigation.Refresh(systemsState.IsNavigationFunctional);
        Storage.Refresh(true);
    }

    public void Process(float delta)
	{
        Cockpit.Process(delta);
        Crafting.Process(delta);
        Engines.Process(delta);
        Navigation.Process(delta);
        Storage.Process(delta);
	}

    /// <summary>
    /// These explicit interface implementations forward to Control's own Show and Hide.
    /// </summary>
    void IHubTabWindow.Show()
    {
        base.Show();
    }

    void IHubTabWindow.Hide()
    {
        base.Hide();
    }
}
