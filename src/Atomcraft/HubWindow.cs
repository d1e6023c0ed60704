/*
 * Drives the hub screen, which has a row of tab buttons along the top and one page per tab, with
 * only one page shown at a time. Init must run once before any static member is used. It fetches
 * the tab rects, their buttons and the page nodes, initialises each page, and connects the
 * buttons. Both the tab rect list and the page list are indexed by casting a HubTab to int. Every
 * tab switch goes through ShowTab, which records the static CurrentTab, hides all pages, opens and
 * shows the chosen one, and swaps the tab textures. OnOpen, Refresh and Process then act on
 * whichever page CurrentTab names, so the last tab is still selected when the window is closed and
 * reopened.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft;

public partial class HubWindow : UIWindow
{
	/// <summary>
	/// Set by the first Init call. A later Init logs an error and returns null without replacing
	/// it, so NextTab and PrevTab fail until Init has run.
	/// </summary>
	public static HubWindow Instance { get; private set; } = null;

	private Button ButtonInventory;
	private Button ButtonToolbox;
	private Button ButtonUpgrades;
	private Button ButtonCooking;
	private Button ButtonCrafting;
	private Button ButtonSkilltree;
	private Button ButtonSpaceship;
	private Button ButtonGuide;
	private Button ButtonAchievements;
	private Button ButtonPeriodicTable;
	private Button ButtonBlueprint;
	private Button ButtonProgression;
	private Button ButtonMap;
	private Button ButtonSocial;
	private Button ButtonNuclideChart;
	private Button ButtonHelp;

	/// <summary>
	/// Filled in Init. ShowTab and Init look entries up by (int)HubTab, so the order of the Add
	/// calls must follow the HubTab values.
	/// </summary>
	private List<TextureRect> Tabs = new List<TextureRect>();
	/// <summary>
	/// Indexed like Tabs by (int)HubTab. ShowTab hides every entry and shows the one at the current
	/// tab's index.
	/// </summary>
	private List<IHubTabWindow> Pages = new List<IHubTabWindow>();

	/// <summary>
	/// Held in static fields so that the static Refresh and SetBackpackLevel can reach the tab bar
	/// and pages without going through Instance.
	/// </summary>
	private static HubWindowTabs	HubWindowTabs;
	private	TextureButton			CloseButton;
	private static CraftablesPanel		CraftablesPanel;
	private	CurrentCraftablePanel		CurrentCraftablePanel;
	private static UpgradesWindow UpgradesWindow;
	private static InventoryWindow InventoryWindow;
    private static ToolboxWindow ToolboxWindow;
	private static CookingWindow CookingWindow;
	private static CraftingWindow CraftingWindow;
    private static SkilltreeWindow SkilltreeWindow;
    private static SpaceshipWindow SpaceshipWindow;
    private static GuideWindow GuideWindow;
	private static AchievementsWindow AchievementsWindow;
	private static PeriodicTableWindow PeriodicTableWindow;
	private static BlueprintWindow BlueprintWindow;
	private static ProgressionWindow ProgressionWindow;
	private static MapWindow MapWindow;
	private static UpgradeTreeWindow UpgradeTreeWindow;
    private static SocialWindow SocialWindow;
    private static HelpWindow HelpWindow;

    private EncyclopediaPeriodicTable PeriodicTable;

	/// <summary>
	/// Static, so it keeps the last selected tab across closing and reopening. OnOpen and Process
	/// use it to pick which page gets work.
	/// </summary>
	public static HubTab CurrentTab = HubTab.Upgrades;

	private static TextureRect TextureRect_BackpackIcon;


	public override WindowId ID => WindowId.HubWindow;
	/// <summary>
	/// Reads Gameplay's record of the active window rather than this node's visibility. This is why
	/// closing goes through Gameplay.CloseCurrentWindow.
	/// </summary>
	public static bool IsOpen => Gameplay.CurrentWindowId == WindowId.HubWindow;

	public static readonly Vector2 TOOLTIP_OFFSET = new Vector2(32, 0);

	/// <summary>
	/// ShowTab gives the selected tab the FG texture and every other tab the BG texture.
	/// </summary>
	private Godot.Texture2D TabTextureFG;
	private Godot.Texture2D TabTextureBG;

	/// <summary>
	/// Per-instance flag so the crafting list's first entry is auto-pressed only on the first visit
	/// to the crafting tab.
	/// </summary>
	private bool HasPressedCraftablesButtonOnce = false;

	public static bool IsGuideTabActive()
	{
		return HubWindow.CurrentTab == HubTab.Guide;
	}

	public static bool IsToolboxTabActive()
	{
		return HubWindow.CurrentTab == HubTab.Toolbox;
	}

	public static void NextTab()
	{
		// Wraps around the number of HubTab names, which assumes the values run from 0 without
		// gaps. With N names, the last value N-1 gives N % N = 0, the first tab.
		int nextTab = (int)(CurrentTab + 1) % Enum.GetNames(typeof(HubTab)).Length;
		Instance.ShowTab((HubTab)nextTab);
	}

	public static void PrevTab()
	{
		// Adds the name count before the modulo because C# % keeps the sign of a negative left
		// operand. From tab 0 with N names, (0 - 1 + N) % N = N-1, the last tab, instead of -1.
		int prevTab = ((int)CurrentTab - 1 + Enum.GetNames(typeof(HubTab)).Length) % Enum.GetNames(typeof(HubTab)).Length;
		Instance.ShowTab((HubTab)prevTab);
	}

	public override UIWindow Init()
	{

		// Acts as a singleton guard. A second HubWindow gets null back, and nothing below runs for
		// it.
		if (Instance != null)
		{
			GD.PrintErr("UpgradeWindow instance already exists!");
			return null;
		}

		Instance = this;

		// CacheMode.Reuse returns the already cached texture if one is loaded, so repeated loads
		// share a single resource.
		TabTextureFG = ResourceLoader.Load<Godot.Texture2D>("res://Art/hud_tab_27.png", null, ResourceLoader.CacheMode.Reuse);
		TabTextureBG = ResourceLoader.Load<Godot.Texture2D>("res://Art/hud_tab_27_bg.png", null, ResourceLoader.CacheMode.Reuse);

		// HubWindow Tabs
		HubWindowTabs = GetNode<HubWindowTabs>("Tabs").Init();

		// top bar buttons
		var hboxContainer = HubWindowTabs.GetNode<HBoxContainer>("HBoxContainer");
		// Rebuilt here, replacing the list created by the field initialiser. Each entry's position
		// becomes its HubTab index for the button lookups below and in ShowTab.
		Tabs = new List<TextureRect>();
		Tabs.Add(hboxContainer.GetNode<TextureRect>("Tab_Upgrades"));
		Tabs.Add(hboxContainer.GetNode<TextureRect>("Tab_Inventory"));
		Tabs.Add(hboxContainer.GetNode<TextureRect>("Tab_Cooking"));
		Tabs.Add(hboxContainer.GetNode<TextureRect>("Tab_Toolbox"));

		Tabs.Add(hboxContainer.GetNode<TextureRect>("Tab_Crafting"));

		Tabs.Add(hboxContainer.GetNode<TextureRect>("Tab_Spaceship"));

		Tabs.Add(hboxContainer.GetNode<TextureRect>("Tab_Guide"));

		Tabs.Add(hboxContainer.GetNode<TextureRect>("Tab_Achievements"));

		Tabs.Add(hboxContainer.GetNode<TextureRect>("Tab_PeriodicTable"));

		Tabs.Add(hboxContainer.GetNode<TextureRect>("Tab_Blueprint"));

		Tabs.Add(hboxContainer.GetNode<TextureRect>("Tab_Progression"));

		Tabs.Add(hboxContainer.GetNode<TextureRect>("Tab_Map"));

		Tabs.Add(hboxContainer.GetNode<TextureRect>("Tab_Social"));
		Tabs.Add(hboxContainer.GetNode<TextureRect>("Tab_Social"));

        Tabs.Add(hboxContainer.GetNode<TextureRect>("Tab_Help"));

        // The backpack icon is a child of the inventory tab rect. SetBackpackLevel swaps its
        // texture, and it stays null until this line runs.
        TextureRect_BackpackIcon = Tabs[(int)HubTab.Inventory].GetNode<TextureRect>("TextureRect");

		// tab buttons
		ButtonUpgrades = Tabs[(int)HubTab.Upgrades].GetNode<Button>("Button");
		ButtonInventory = Tabs[(int)HubTab.Inventory].GetNode<Button>("Button");
		ButtonCooking = Tabs[(int)HubTab.Cooking].GetNode<Button>("Button");
		ButtonToolbox = Tabs[(int)HubTab.Toolbox].GetNode<Button>("Button");
		ButtonCrafting = Tabs[(int)HubTab.Crafting].GetNode<Button>("Button");
		ButtonSpaceship = Tabs[(int)HubTab.Spaceship].GetNode<Button>("Button");
		ButtonGuide = Tabs[(int)HubTab.Guide].GetNode<Button>("Button");
		ButtonAchievements = Tabs[(int)HubTab.Achievements].GetNode<Button>("Button");
		ButtonPeriodicTable = Tabs[(int)HubTab.PeriodicTable].GetNode<Button>("Button");
		ButtonBlueprint = Tabs[(int)HubTab.Blueprint].GetNode<Button>("Button");
		ButtonProgression = Tabs[(int)HubTab.Progression].GetNode<Button>("Button");
		ButtonMap = Tabs[(int)HubTab.Map].GetNode<Button>("Button");
		ButtonSocial = Tabs[(int)HubTab.Social].GetNode<Button>("Button");
		ButtonHelp = Tabs[(int)HubTab.Help].GetNode<Button>("Button");

		// Tab pages
		Pages = new List<IHubTabWindow>();
		// Pages is built in the same HubTab order as Tabs, which is what lets ShowTab use one
		// index for a page and its tab.
		Pages.Add(GetNode<UpgradeTreeWindow>("UpgradeTree") as IHubTabWindow);		// HubTab.Upgrades
		Pages.Add(GetNode<InventoryWindow>("Inventory") as IHubTabWindow);		// HubTab.Inventory
		Pages.Add(GetNode<CookingWindow>("Cooking") as IHubTabWindow);		// HubTab.Cooking
		Pages.Add(GetNode<ToolboxWindow>("Toolbox") as IHubTabWindow);		// HubTab.Toolbox
		Pages.Add(GetNode<CraftingWindow>("Crafting") as IHubTabWindow);		// HubTab.Crafting
		Pages.Add(GetNode<SpaceshipWindow>("Spaceship") as IHubTabWindow);		// HubTab.Spaceship
		Pages.Add(GetNode<GuideWindow>("Guide") as IHubTabWindow);			// HubTab.Guide
		Pages.Add(GetNode<AchievementsWindow>("Achievements") as IHubTabWindow);	// HubTab.Achievements
		Pages.Add(GetNode<PeriodicTableWindow>("PeriodicTable") as IHubTabWindow);	// HubTab.PeriodicTable
		Pages.Add(GetNode<BlueprintWindow>("Blueprints") as IHubTabWindow);		// HubTab.Blueprint
		Pages.Add(GetNode<ProgressionWindow>("Progression") as IHubTabWindow);	// HubTab.Progression
		Pages.Add(GetNode<MapWindow>("Map") as IHubTabWindow);			// HubTab.Map
		Pages.Add(GetNode<UpgradeTreeWindow>("UpgradeTree") as IHubTabWindow);	// HubTab.NuclideChart
		Pages.Add(GetNode<SocialWindow>("Social") as IHubTabWindow);			// HubTab.Social
		Pages.Add(GetNode<HelpWindow>("Help") as IHubTabWindow);			// HubTab.Help

		// Each page is pulled back out of Pages by its HubTab index, cast to its concrete type,
		// stored in its static field, and given its own Init before any button can open it.
		UpgradeTreeWindow = Pages[(int)HubTab.Upgrades] as	UpgradeTreeWindow;
		UpgradeTreeWindow.Init();

		InventoryWindow = Pages[(int)HubTab.Inventory] as InventoryWindow;
		InventoryWindow.Init();

		ToolboxWindow = Pages[(int)HubTab.Toolbox] as ToolboxWindow;
		ToolboxWindow.Init();

		CookingWindow = Pages[(int)HubTab.Cooking] as CookingWindow;
		CookingWindow.Init();

		CraftingWindow = Pages[(int)HubTab.Crafting] as CraftingWindow;
		CraftingWindow.Init();

        SpaceshipWindow = Pages[(int)HubTab.Spaceship] as SpaceshipWindow;
        SpaceshipWindow.Init();

		// These panels are read from CraftingWindow only after CraftingWindow.Init has run above.
		CraftablesPanel = 				CraftingWindow.CraftablesPanel;
		CurrentCraftablePanel = 		CraftingWindow.CurrentCraftablePanel;

		GuideWindow = Pages[(int)HubTab.Guide] as GuideWindow;
        GuideWindow.Init();

		AchievementsWindow = Pages[(int)HubTab.Achievements] as AchievementsWindow;
		AchievementsWindow.Init();

		PeriodicTableWindow = Pages[(int)HubTab.PeriodicTable] as PeriodicTableWindow;
		PeriodicTableWindow.Init();

		BlueprintWindow = Pages[(int)HubTab.Blueprint] as BlueprintWindow;
		BlueprintWindow.Init();

		ProgressionWindow = Pages[(int)HubTab.Progression] as ProgressionWindow;
		ProgressionWindow.Init();

		MapWindow = Pages[(int)HubTab.Map] as MapWindow;
		MapWindow.Init();

		SocialWindow = Pages[(int)HubTab.Social] as SocialWindow;
		SocialWindow.Init();

		HelpWindow = Pages[(int)HubTab.Help] as HelpWindow;
		HelpWindow.Init();

		//--------------------------------------------------------------- connect buttons

		ButtonUpgrades.Pressed += OnUpgradesButtonPressed;
		ButtonInventory.Pressed += OnInventoryButtonPressed;
		ButtonCooking.Pressed += OnCookingButtonPressed;
		ButtonToolbox.Pressed += OnToolboxButtonPressed;
		ButtonCrafting.Pressed += OnCraftingButtonPressed;
		ButtonSpaceship.Pressed += OnSpaceshipButtonPressed;
		ButtonGuide.Pressed += OnGuideButtonPressed;
		ButtonAchievements.Pressed += OnAchievementsButtonPressed;
		ButtonPeriodicTable.Pressed += OnPeriodicTableButtonPressed;
		ButtonBlueprint.Pressed += OnBlueprintButtonPressed;
		ButtonProgression.Pressed += OnProgressionButtonPressed;
		ButtonMap.Pressed += OnMapButtonPressed;
		ButtonSocial.Pressed += OnSocialButtonPressed;
		ButtonHelp.Pressed += OnHelpButtonPressed;

		CloseButton = GetNode<TextureButton>("CloseButton");
		CloseButton.Pressed += OnCloseButtonPressed;

		// Runs last because ShowTab needs both Tabs and Pages to be complete. It selects Upgrades
		// as the starting tab, which also sets CurrentTab.
		ShowTab(HubTab.Upgrades);

		return this;
	}

	public static void SetBackpackLevel(int backpackLevel)
	{
		// Guards calls made before Init has found the icon. The error is logged and the texture is
		// left unchanged.
		if (TextureRect_BackpackIcon == null)
		{
			GD.PrintErr($"HubWindow->SetBackpackLevel: TextureRect_BackpackIcon is null!");
			return;
		}

		TextureRect_BackpackIcon.Texture = GetBackpackIconForLevel(backpackLevel);
	}

	private static Godot.Texture2D GetBackpackIconForLevel(int backpackLevel)
	{
		// Levels are zero-based while the image names start at 1. For example, level 2 loads
		// icon_backpack_level_3.
		switch(backpackLevel)
		{
			case 0:	return ResourceLoader.Load<Texture2D>("res://Art/icon_backpack_level_1.png", null, ResourceLoader.CacheMode.Reuse);
			case 1: return ResourceLoader.Load<Texture2D>("res://Art/icon_backpack_level_2.png", null, ResourceLoader.CacheMode.Reuse);
			case 2: return ResourceLoader.Load<Texture2D>("res://Art/icon_backpack_level_3.png", null, ResourceLoader.CacheMode.Reuse);
			case 3: return ResourceLoader.Load<Texture2D>("res://Art/icon_backpack_level_4.png", null, ResourceLoader.CacheMode.Reuse);
			case 4: return ResourceLoader.Load<Texture2D>("res://Art/icon_backpack_level_5.png", null, ResourceLoader.CacheMode.Reuse);
		}

		// Any level outside 0 to 4, such as a negative level or level 7, falls back to the level 1
		// image.
		return ResourceLoader.Load<Texture2D>("res://Art/icon_backpack_level_1.png", null, ResourceLoader.CacheMode.Reuse);
	}

	public static void Refresh()
	{
		// Static and built only on the fields set in Init, so calling it before Init fails on the
		// null static references.
		HubWindowTabs.Refresh();

		// set backpack icon
		SetBackpackLevel(Game.LocalPlayerSaveData.GetUpgradeLevel("Backpack"));

		// Game.Inventory may not exist yet, so the lower toolbar refresh is skipped in that case.
		if (Game.Inventory != null)
		{
			Game.Inventory.RefreshLowerToolbarType();
		}

		UpgradeTreeWindow.Refresh();
		CraftingWindow.Refresh();
		ProgressionWindow.Refresh();
	}

	private void ShowTab(HubTab tab)
	{
		// The tick sound plays even when the requested tab is already the current one.
		Audio.Play(AudioCueTypes.HUB_WINDOW_TICK);

		// Clears any held inventory slot before the page changes.
		InventoryWindowGrid.ClearHeldInventorySlot();

		CurrentTab = tab;

		// Hides every page first so that exactly one page is visible after the switch.
		foreach (IHubTabWindow window in Pages)
		{
			window.Hide();
		}

		Pages[(int)tab].OnOpen();
		Pages[(int)tab].Show();

		// Repaints all tab rects on each switch, FG for the selected index and BG for the rest, so
		// no earlier highlight is left behind.
		for(int tabIndex = 0; tabIndex < Tabs.Count; tabIndex++)
		{
			if (tabIndex == (int)tab)
			{
				Tabs[tabIndex].Texture = TabTextureFG;
			}
			else
			{
				Tabs[tabIndex].Texture = TabTextureBG;
			}
		}

		// Runs after CurrentTab has been updated, so the toolbar refresh sees the new tab.
		if (Game.Inventory != null)
		{
			Game.Inventory.RefreshLowerToolbarType();
		}
	}

	/// <summary>
	/// Order of steps: the page's own OnOpen for the tabs listed in the switch, then ShowTab (which
	/// calls the page's OnOpen through Pages), then Refresh, then Show to make the hub visible.
	/// </summary>
	public void OpenToTab(HubTab tab)
	{
		switch(tab)
		{
			case HubTab.Upgrades: UpgradeTreeWindow.OnOpen(); break;
			case HubTab.Inventory: InventoryWindow.OnOpen(); break;
			case HubTab.Cooking: CookingWindow.OnOpen(); break;
			case HubTab.Toolbox: ToolboxWindow.OnOpen(); break;
			case HubTab.Crafting: CraftingWindow.OnOpen(); break;
			case HubTab.Spaceship: SpaceshipWindow.OnOpen(); break;
			case HubTab.Achievements: AchievementsWindow.OnOpen(); break;
			case HubTab.Social: SocialWindow.OnOpen(); break;
            case HubTab.Help: HelpWindow.OnOpen(); break;
        }

		ShowTab(tab);
		Refresh();
		Show();
	}

	private void OnInventoryButtonPressed()
	{
		ShowTab(HubTab.Inventory);
	}

	private void OnSkilltreeButtonPressed()
	{
	}

	private void OnSpaceshipButtonPressed()
	{
        SpaceshipWindow.OnOpen();
        ShowTab(HubTab.Spaceship);
	}

	private void OnCraftingButtonPressed()
	{
		// On the first visit, the first button of CraftablesList is pressed so the crafting page
		// opens with an entry selected. Later visits keep whatever the player chose.
		if (HasPressedCraftablesButtonOnce == false)
		{
			CraftablesList.Instance.PressFirstButton();
			HasPressedCraftablesButtonOnce = true;
		}

		CraftingWindow.OnOpen();
		ShowTab(HubTab.Crafting);
	}

	private void OnCookingButtonPressed()
	{
		CookingWindow.OnOpen();
		ShowTab(HubTab.Cooking);
	}

	private void OnToolboxButtonPressed()
	{
		ToolboxWindow.OnOpen();
		ShowTab(HubTab.Toolbox);
	}

	private void OnUpgradesButtonPressed()
	{
		UpgradeTreeWindow.OnOpen();
		ShowTab(HubTab.Upgrades);
	}

	private void OnGuideButtonPressed()
	{
		GuideWindow.OnOpen();
		ShowTab(HubTab.Guide);
	}

	private void OnAchievementsButtonPressed()
	{
		AchievementsWindow.OnOpen();
		ShowTab(HubTab.Achievements);
	}

	private void OnPeriodicTableButtonPressed()
	{
		ShowTab(HubTab.PeriodicTable);
	}

	private void OnBlueprintButtonPressed()
	{
		ShowTab(HubTab.Blueprint);
	}

	private void OnProgressionButtonPressed()
	{
		ShowTab(HubTab.Progression);
	}

	private void OnMapButtonPressed()
	{
		MapWindow.OnOpen();
		ShowTab(HubTab.Map);
	}

	private void OnSocialButtonPressed()
	{
		SocialWindow.OnOpen();
		ShowTab(HubTab.Social);
	}

	private void OnHelpButtonPressed()
	{
		HelpWindow.OnOpen();
		ShowTab(HubTab.Help);
	}

	/// <summary>
	/// Reopens whatever page the static CurrentTab names, then refreshes the shared data and shows
	/// the window. Reopening therefore returns to the last tab without calling ShowTab.
	/// </summary>
	public override void OnOpen()
	{
		switch (CurrentTab)
		{
			case HubTab.Upgrades:		UpgradeTreeWindow.OnOpen();	break;
			case HubTab.Inventory:		InventoryWindow.OnOpen();	break;
			case HubTab.Cooking:		CookingWindow.OnOpen();	break;
			case HubTab.Toolbox:		ToolboxWindow.OnOpen();	break;
			case HubTab.Crafting:		CraftingWindow.OnOpen();	break;
			case HubTab.Spaceship: SpaceshipWindow.OnOpen(); break;
			case HubTab.Guide: GuideWindow.OnOpen(); break;
			case HubTab.Achievements: AchievementsWindow.OnOpen(); break;
			case HubTab.PeriodicTable: PeriodicTableWindow.OnOpen(); break;
			case HubTab.Blueprint: BlueprintWindow.OnOpen(); break;
			case HubTab.Progression: ProgressionWindow.OnOpen(); break;
			case HubTab.Map: MapWindow.OnOpen(); break;
			case HubTab.Social: SocialWindow.OnOpen(); break;
            case HubTab.Help: HelpWindow.OnOpen(); break;
        }

		Refresh();

		Show();
	}

	/// <summary>
	/// Clears any held slot, lets the toolbox page and ToolbarHUD finish, and then hides the
	/// window.
	/// </summary>
	public override void OnClose()
	{
		InventoryWindowGrid.ClearHeldInventorySlot();
		ToolboxWindow.OnClose();
		ToolbarHUD.OnPutDown();
		Hide();
	}

	private void OnCloseButtonPressed()
	{
		// Closes through Gameplay rather than calling Hide, so Gameplay's current window id, which
		// IsOpen reads, stays in step. OnClose is expected to run as part of that.
		Gameplay.CloseCurrentWindow();
	}

	/// <summary>
	/// Notifies SpaceshipWindow directly and then every page in Pages.
	/// </summary>
	public override void OnLocalizationChanged()
	{
		SpaceshipWindow.OnLocalizationChanged();

		foreach(IHubTabWindow window in Pages)
		{
			window.OnLocalizationChanged();
		}
	}

	/// <summary>
	/// Only the page for CurrentTab gets per-frame work. Hidden pages receive no Process calls
	/// until their tab is selected again.
	/// </summary>
	public override void Process(float delta)
	{
		if (CurrentTab == HubTab.Upgrades)
		{
			UpgradeTreeWindow.Process(delta);
		}

		if (CurrentTab == HubTab.Inventory)
		{
			InventoryWindow.Process(delta);
		}

		if (CurrentTab == HubTab.Cooking)
		{
			CookingWindow.Process(delta);
		}

		if (CurrentTab == HubTab.Toolbox)
		{
			ToolboxWindow.Process(delta);
		}

		if (CurrentTab == HubTab.Crafting)
		{
			CraftingWindow.Process(delta);
		}

		if (CurrentTab == HubTab.Spaceship)
		{
			SpaceshipWindow.Process(delta);
		}

		if (CurrentTab == HubTab.Guide)
		{
			GuideWindow.Process(delta);
		}

		if (CurrentTab == HubTab.Achievements)
		{
			AchievementsWindow.Process(delta);
		}

		if (CurrentTab == HubTab.PeriodicTable)
		{
			PeriodicTableWindow.Process(delta);
		}

		if (CurrentTab == HubTab.Blueprint)
		{
			BlueprintWindow.Process(delta);
		}

		if (CurrentTab == HubTab.Progression)
		{
			ProgressionWindow.Process(delta);
		}

		if (CurrentTab == HubTab.Map)
		{
			MapWindow.Process(delta);
		}

		if (CurrentTab == HubTab.Social)
		{
			SocialWindow.Process(delta);
		}

		if (CurrentTab == HubTab.Help)
		{
			HelpWindow.Process(delta);
		}

		// The tab bar is processed every frame regardless of which tab is current.
		HubWindowTabs.Process(delta);
	}
}
