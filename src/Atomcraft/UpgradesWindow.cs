/*
 * Builds and drives a hub tab that lists purchasable upgrades and recipes in four categories:
 * tools, suit, food and items. Init must run first. It finds the scene's scroll containers and
 * category buttons, wires the button presses, and creates one UI element per name in the static
 * lists. Pressing a category button sets CurrentCategory and calls Refresh, which shows only that
 * category's container and pushes current data into its elements. Process is meant to be called
 * each frame; it handles hover tooltips and clicks on material costs for the current category
 * only.
 */
using System.Collections.Generic;
using Godot;

namespace Atomcraft;

public partial class UpgradesWindow : Control, IHubTabWindow
{
	// Lists de nom d'upgrades triées par catégorie

	private static readonly List<string> TabTools = [
		"Drill",
		"Firestarter",
		"Blueprint",
		"Hammer",
		"Crowbar",
		"BlenderGun",
		"FarmersGlove",
		"LaserStrength",
		"LaserWidth",
		"RocketLauncher",
		"Electrolyzer",
		"Chisel",
		"Particle Accelerator",
		"TeleportationBelt",
		"Gravity Glove",
		"Morph Hammer",
		"Teledrill",
		"Mega Crowbar",
		"Teleporter",
	];

	/// <summary>
	/// Each name is the key for its UI element, for saveData.UpgradeLevels and for the Upgrades or
	/// Recipes lookup. Names must be unique within a list, because Init assigns through the
	/// dictionary indexer. A duplicate would replace the earlier entry, leaving an extra element in
	/// the VBox that Refresh never updates.
	/// </summary>
	private static readonly List<string> TabSuit = [
		"Backpack",
		"DrillSpeed",
		"JetpackSpeed",
		"Compass",
		"Thermometer",
		"MeasuringTape",
		"HeatVision",
		"Flashlight",
		"HealthRegen",
		"Helmet",
		"HeatResist",
		"GeigerCounter",
		"RadiationResist",
		"ElectricCapacity",
		"LaserRecharge",
	];

	/// <summary>
	/// Food and item names are passed to Recipes.GetRecipe rather than Upgrades.GetUpgrade, yet
	/// Refresh still seeds them into UpgradeLevels.
	/// </summary>
	private static readonly List<string> TabFood = [
		"Trail Mix",
		"Berries",
		"Nuts",
		"Slime Shake",
		"Hamburger",
		"Ice Cream",
		"Slime Cake",
		"Fried Chicken",
		"Pancakes",
		"Biscuit",
		"Chicken Sandwich",
		"Cake",
		"Beer",
		"Wine",
	];

	private static readonly List<string> TabItems = [
		"Cloud Seed (Rain)",
		"Cloud Seed (Snow)",
	];

	/// <summary>
	/// These dictionaries are filled by Init with the same keys as the matching Tab list. Refresh
	/// and the tooltip methods index them directly, so they stay null until Init has run.
	/// </summary>
	private Dictionary<string, UpgradeUIElement> UIElements_Tools;
	private Dictionary<string, UpgradeUIElement> UIElements_Suit;
	/// <summary>
	/// Food and items use recipe elements built from a different prefab than tools and suit.
	/// </summary>
	private Dictionary<string, RecipeTypeUIElement> UIElements_Food;
	private Dictionary<string, RecipeTypeUIElement> UIElements_Items;

	// Boutons de catégorie

	private Button ButtonCategoryTools;
	private Button ButtonCategorySuit;
	private Button ButtonCategoryFood;
	private Button ButtonCategoryItems;

	/// <summary>
	/// Used to refresh locstrings when language is changed.
	/// </summary>
	private List<LocalizedLabel> LocalizedLabels;

	#region INIT

	// Scroll containers pour chaque catégorie

	private ScrollContainer ScrollContainerTools;
	private ScrollContainer ScrollContainerSuit;
	private ScrollContainer ScrollContainerFood;
	private ScrollContainer ScrollContainerItems;

	/// <summary>
	/// Returns this so a caller can chain the call after instantiating the window. The node names
	/// here must match the scene tree. Calling Init twice would subscribe the Pressed handlers
	/// again and add a second set of elements to each VBox.
	/// </summary>
	public UpgradesWindow Init()
	{
		ScrollContainerTools = GetNode<ScrollContainer>("ScrollContainerTools");
		ScrollContainerSuit = GetNode<ScrollContainer>("ScrollContainerSuit");
		ScrollContainerFood = GetNode<ScrollContainer>("ScrollContainerFood");
		ScrollContainerItems = GetNode<ScrollContainer>("ScrollContainerItems");

		// Chaque ScrollContainer contient un VBoxContainer
		var VBoxTools = ScrollContainerTools.GetNode<VBoxContainer>("VBoxContainer");
		var VBoxSuit = ScrollContainerSuit.GetNode<VBoxContainer>("VBoxContainer");
		var VBoxFood = ScrollContainerFood.GetNode<VBoxContainer>("VBoxContainer");
		var VBoxItems = ScrollContainerItems.GetNode<VBoxContainer>("VBoxContainer");

		// Boutons de catégorie
		ButtonCategoryTools = GetNode<Button>("ButtonCategoryTools");
		ButtonCategorySuit = GetNode<Button>("ButtonCategorySuit");
		ButtonCategoryFood = GetNode<Button>("ButtonCategoryFood");
		ButtonCategoryItems = GetNode<Button>("ButtonCategoryItems");

		// Connecter les signaux
		ButtonCategoryTools.Pressed += OnPressedCategoryTools;
		ButtonCategorySuit.Pressed += OnPressedCategorySuit;
		ButtonCategoryFood.Pressed += OnPressedCategoryFood;
		ButtonCategoryItems.Pressed += OnPressedCategoryItems;

		// Keeps the four button labels so OnLocalizationChanged can re-translate them; each label
		// is given its localization key here.
		LocalizedLabels = [
			ButtonCategoryTools.GetNode<LocalizedLabel>("Label").Init("HUB_UPGRADES_TAB_TOOLS"),
			ButtonCategorySuit.GetNode<LocalizedLabel>("Label").Init("HUB_UPGRADES_TAB_SUIT"),
			ButtonCategoryFood.GetNode<LocalizedLabel>("Label").Init("HUB_UPGRADES_TAB_FOOD"),
			ButtonCategoryItems.GetNode<LocalizedLabel>("Label").Init("HUB_UPGRADES_TAB_ITEMS"),
		];

		// Création des UI pour Tools
		UIElements_Tools = [];
		foreach (string upgradeName in TabTools)
		{
			// The element is added to the VBox before its Init runs, and the value returned by
			// Init is what gets stored under the name.
			UpgradeUIElement element = Prefabs.UpgradeUIElement.Instantiate<UpgradeUIElement>();
			VBoxTools.AddChild(element);
			UIElements_Tools[upgradeName] = element.Init();
		}

		// Suit
		UIElements_Suit = [];
		foreach (string upgradeName in TabSuit)
		{
			UpgradeUIElement element = Prefabs.UpgradeUIElement.Instantiate<UpgradeUIElement>();
			VBoxSuit.AddChild(element);
			UIElements_Suit[upgradeName] = element.Init();
		}

		// Food
		UIElements_Food = [];
		foreach (string upgradeName in TabFood)
		{
			RecipeTypeUIElement element = Prefabs.RecipeUIElement.Instantiate<RecipeTypeUIElement>();
			VBoxFood.AddChild(element);
			UIElements_Food[upgradeName] = element.Init();
		}

		// Items
		UIElements_Items = [];
		foreach (string upgradeName in TabItems)
		{
			RecipeTypeUIElement element = Prefabs.RecipeUIElement.Instantiate<RecipeTypeUIElement>();
			VBoxItems.AddChild(element);
			UIElements_Items[upgradeName] = element.Init();
		}

		return this;
	}

	#endregion

	#region SIGNALS

	/// <summary>
	/// Refreshing on open makes the tab reflect save data that changed while it was hidden.
	/// </summary>
	public void OnOpen()
	{
		Refresh();
	}

	public void OnLocalizationChanged()
	{
		foreach (LocalizedLabel localizedLabel in LocalizedLabels)
		{
			localizedLabel.OnLocalizationChanged();
		}
	}

	private void OnPressedCategoryTools() => OnCategoryChanged(UpgradeSubCategories.Tools);
	private void OnPressedCategorySuit() => OnCategoryChanged(UpgradeSubCategories.Suit);
	private void OnPressedCategoryFood() => OnCategoryChanged(UpgradeSubCategories.Food);
	private void OnPressedCategoryItems() => OnCategoryChanged(UpgradeSubCategories.Items);

	/// <summary>
	/// Until a button is pressed this holds the enum's zero value, so Refresh and Process start on
	/// whichever category that is.
	/// </summary>
	private UpgradeSubCategories CurrentCategory;

	private void OnCategoryChanged(UpgradeSubCategories category)
	{
		CurrentCategory = category;
		Refresh();
	}

	public void Refresh()
	{
		// With no local save data, Refresh returns before touching visibility, so all four
		// containers keep whatever visibility the scene gave them.
		SaveData_Player saveData = Game.LocalPlayerSaveData;
		if (saveData == null) return;

		// Mise à jour visibilité
		ScrollContainerTools.Visible = CurrentCategory == UpgradeSubCategories.Tools;
		ScrollContainerSuit.Visible = CurrentCategory == UpgradeSubCategories.Suit;
		ScrollContainerFood.Visible = CurrentCategory == UpgradeSubCategories.Food;
		ScrollContainerItems.Visible = CurrentCategory == UpgradeSubCategories.Items;

		// Tools
		if (CurrentCategory == UpgradeSubCategories.Tools)
		{
			foreach (string upgradeName in TabTools)
			{
				// A missing key is seeded with level 0 so the indexer on the next line cannot
				// throw. Refresh therefore writes into the player's save data, not just reads it.
				if (!saveData.UpgradeLevels.ContainsKey(upgradeName))
					saveData.UpgradeLevels[upgradeName] = 0;
				// The element receives both the upgrade definition and the player's current level
				// for it.
				UIElements_Tools[upgradeName].SetUpgrade(Upgrades.GetUpgrade(upgradeName), saveData.UpgradeLevels[upgradeName]);
			}
		}
		// Suit
		else if (CurrentCategory == UpgradeSubCategories.Suit)
		{
			foreach (string upgradeName in TabSuit)
			{
				if (!saveData.UpgradeLevels.ContainsKey(upgradeName))
					saveData.UpgradeLevels[upgradeName] = 0;
				UIElements_Suit[upgradeName].SetUpgrade(Upgrades.GetUpgrade(upgradeName), saveData.UpgradeLevels[upgradeName]);
			}
		}
		// Food
		else if (CurrentCategory == UpgradeSubCategories.Food)
		{
			foreach (string upgradeName in TabFood)
			{
				if (!saveData.UpgradeLevels.ContainsKey(upgradeName))
					saveData.UpgradeLevels[upgradeName] = 0;
				// The recipe is set before Update runs, so Update works on the new recipe; the
				// seeded level is not read here.
				UIElements_Food[upgradeName].SetRecipe(Recipes.GetRecipe(upgradeName));
				UIElements_Food[upgradeName].Update();
			}
		}
		else if (CurrentCategory == UpgradeSubCategories.Items)
		{
			foreach (string upgradeName in TabItems)
			{
				if (!saveData.UpgradeLevels.ContainsKey(upgradeName))
					saveData.UpgradeLevels[upgradeName] = 0;
				UIElements_Items[upgradeName].SetRecipe(Recipes.GetRecipe(upgradeName));
				UIElements_Items[upgradeName].Update();
			}
		}
	}

	public void Process(float delta)
	{
		// The null-conditional stops Process when there is no save data or no UpgradeLevels
		// dictionary. Refresh checks only the save data itself.
		if (Game.LocalPlayerSaveData?.UpgradeLevels == null) return;

		if (CurrentCategory == UpgradeSubCategories.Tools)
		{
			ProcessTooltips_Tools(delta);
		}
		else if (CurrentCategory == UpgradeSubCategories.Suit)
		{
			ProcessTooltips_Suit(delta);
		}
		else if (CurrentCategory == UpgradeSubCategories.Food)
		{
			ProcessTooltips_Food(delta);
		}
		else if (CurrentCategory == UpgradeSubCategories.Items)
		{
			ProcessTooltips_Items(delta);
		}
	}

	/// <summary>
	/// Each element that is visibly inside the scroll container is tested against three regions in
	/// order: buy button, identity region, then price region. The first hit wins, so a point inside
	/// both the button and the identity region only gets the button's behaviour. The tooltip is
	/// placed at the global mouse position plus HubWindow.TOOLTIP_OFFSET.
	/// </summary>
	private void ProcessTooltips_Tools(float delta)
	{
		foreach (var kvp in UIElements_Tools)
		{
			if (!Utils.VisiblyContains(ScrollContainerTools, kvp.Value)) continue;
			Vector2 mousePos = kvp.Value.GetLocalMousePosition();
			// GetLocalMousePosition is relative to the element, while GetRect is in the child's
			// parent space. The test is only correct when ButtonBuy and the two regions are direct
			// children of the element.
			if (kvp.Value.ButtonBuy.GetRect().HasPoint(mousePos))
			{
				// The button tooltip appears only when the upgrade cannot be bought and is not at
				// max level. An affordable upgrade or a maxed one shows nothing, but the hit still
				// ends the checks for that element.
				if (!kvp.Value.CanBuy && !kvp.Value.IsMaxLevel)
				{
					Gameplay.Tooltip.Show(Tr("UPGRADE_UI_BUTTON_NEEDS_MORE_MATERIALS"), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
				}
				continue;
			}
			else if (kvp.Value.IdentityRegion.GetRect().HasPoint(mousePos))
			{
				Gameplay.Tooltip.Show(kvp.Value.UpgradeLevel.LocIdDescription, GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
				continue;
			}
			else if (kvp.Value.PriceRegion.GetRect().HasPoint(mousePos) && !kvp.Value.IsMaxLevel)
			{
				// Each price cell is tested on its own, skipping cells that are uninitialized or
				// hidden. The loop does not stop at a hit, so overlapping cells would each show
				// their tooltip in turn.
				foreach (var price in kvp.Value.MaterialCostUIElement.UIPrices)
				{
					if (!price.IsInitialized) continue;
					if (!price.IsVisibleInTree() || !price.Visible) continue;

					Vector2 mousePos2 = price.GetLocalMousePosition();
					if (!price.Region.GetRect().HasPoint(mousePos2)) continue;

					Gameplay.Tooltip.Show(price.GetCostStringForTooltip(), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
					// A left click in the frame it happens opens the guide on that material, but
					// only when Materials.TryGetBaseMaterial finds it.
					if (Input.IsActionJustPressed("LMB"))
					{
						short typeId = price.MaterialCost.MaterialTypeId;
						if (Materials.TryGetBaseMaterial(typeId) != null)
						{
							GuideWindow.OpenToMaterial(HubTab.Guide, typeId);
						}
					}
				}

				continue;
			}
		}
	}

	/// <summary>
	/// Mirrors ProcessTooltips_Tools, using the suit container and the suit elements.
	/// </summary>
	private void ProcessTooltips_Suit(float delta)
	{
		foreach (var kvp in UIElements_Suit)
		{
			if (!Utils.VisiblyContains(ScrollContainerSuit, kvp.Value)) continue;
			Vector2 mousePos = kvp.Value.GetLocalMousePosition();
			if (kvp.Value.ButtonBuy.GetRect().HasPoint(mousePos))
			{
				if (!kvp.Value.CanBuy && !kvp.Value.IsMaxLevel)
				{
					Gameplay.Tooltip.Show(Tr("UPGRADE_UI_BUTTON_NEEDS_MORE_MATERIALS"), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
				}
				continue;
			}
			else if (kvp.Value.IdentityRegion.GetRect().HasPoint(mousePos))
			{
				Gameplay.Tooltip.Show(kvp.Value.UpgradeLevel.LocIdDescription, GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
				continue;
			}
			else if (kvp.Value.PriceRegion.GetRect().HasPoint(mousePos) && !kvp.Value.IsMaxLevel)
			{
				foreach (var price in kvp.Value.MaterialCostUIElement.UIPrices)
				{
					if (!price.IsInitialized) continue;
					if (!price.IsVisibleInTree() || !price.Visible) continue;

					Vector2 mousePos2 = price.GetLocalMousePosition();
					if (!price.Region.GetRect().HasPoint(mousePos2)) continue;

					Gameplay.Tooltip.Show(price.GetCostStringForTooltip(), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
					if (Input.IsActionJustPressed("LMB"))
					{
						short typeId = price.MaterialCost.MaterialTypeId;
						if (Materials.TryGetBaseMaterial(typeId) != null)
						{
							GuideWindow.OpenToMaterial(HubTab.Guide, typeId);
						}
					}
				}
				continue;
			}
		}
	}

	/// <summary>
	/// Recipe elements have no level, so hovering the buy button shows nothing and only stops
	/// further checks. The price region is always active, with no max-level condition.
	/// </summary>
	private void ProcessTooltips_Food(float delta)
	{
		foreach (var kvp in UIElements_Food)
		{
			if (!Utils.VisiblyContains(ScrollContainerFood, kvp.Value)) continue;
			Vector2 mousePos = kvp.Value.GetLocalMousePosition();
			RecipeTypeUIElement ui = kvp.Value;

			if (ui.ButtonBuy.GetRect().HasPoint(mousePos))
			{
				continue;
			}
			else if (ui.IdentityRegion.GetRect().HasPoint(mousePos))
			{
				Gameplay.Tooltip.Show(ui.RecipeType.LocIdDescription, GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
				continue;
			}
			else if (ui.PriceRegion.GetRect().HasPoint(mousePos))
			{
				foreach (var price in ui.MaterialCostUIElement.UIPrices)
				{
					if (!price.IsInitialized) continue;
					if (!price.IsVisibleInTree() || !price.Visible) continue;

					Vector2 mousePos2 = price.GetLocalMousePosition();
					// The local position here comes from the price cell, so Region must be a
					// direct child of that cell for the test to match.
					if (price.Region.GetRect().HasPoint(mousePos2))
					{
						Gameplay.Tooltip.Show(price.GetCostStringForTooltip(), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);

						if (Input.IsActionJustPressed("LMB"))
						{
							short typeId = price.MaterialCost.MaterialTypeId;
							if (Materials.TryGetBaseMaterial(typeId) != null)
							{
								GuideWindow.OpenToMaterial(HubTab.Guide, typeId);
							}
						}
					}
				}
				continue;
			}
		}
	}

	/// <summary>
	/// Same flow as ProcessTooltips_Food, using the items container and the item elements.
	/// </summary>
	private void ProcessTooltips_Items(float delta)
	{
		foreach (var kvp in UIElements_Items)
		{
			if (!Utils.VisiblyContains(ScrollContainerItems, kvp.Value)) continue;
			RecipeTypeUIElement ui = kvp.Value;
			Vector2 mousePos = ui.GetLocalMousePosition();

			if (ui.ButtonBuy.GetRect().HasPoint(mousePos))
			{
				continue;
			}
			else if (ui.IdentityRegion.GetRect().HasPoint(mousePos))
			{
				Gameplay.Tooltip.Show(ui.RecipeType.LocIdDescription, GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
				continue;
			}
			else if (ui.PriceRegion.GetRect().HasPoint(mousePos))
			{
				foreach (var price in ui.MaterialCostUIElement.UIPrices)
				{
					if (!price.IsInitialized) continue;
					if (!price.IsVisibleInTree() || !price.Visible) continue;

					Vector2 mousePos2 = price.GetLocalMousePosition();
					if (price.Region.GetRect().HasPoint(mousePos2))
					{
						Gameplay.Tooltip.Show(price.GetCostStringForTooltip(), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);

						if (Input.IsActionJustPressed("LMB"))
						{
							short typeId = price.MaterialCost.MaterialTypeId;
							if (Materials.TryGetBaseMaterial(typeId) != null)
							{
								GuideWindow.OpenToMaterial(HubTab.Guide, typeId);
							}
						}
					}
				}
				continue;
			}
		}
	}

	#endregion
}
