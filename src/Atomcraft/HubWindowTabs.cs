/*
 * Builds and lays out the hub's tab strip. Init looks up twelve named children of the
 * HBoxContainer, initializes each with its HubTab and localization key, and caches each tab's
 * icon. Refresh then decides which unlockable tabs are shown and splits the strip width among the
 * visible ones. Process forwards the per-frame call to every tab for tooltips. The dictionaries
 * and container are static, so GetTab works without an instance but reflects only the most recent
 * Init.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft;

public partial class HubWindowTabs : Control
{
	// ──────────────────────────────────────────────────────────────
	static Dictionary<HubTab, HubWindowTab> TabsDict;
	static Dictionary<HubTab, TextureRect> TabsTextureRectsDict;
	static HBoxContainer HBoxContainer;


	// ──────────────────────────────────────────────────────────────
	// ╭──────────────────────────────────────────────────╮
	// │ Public Methods                                   │
	// ╰──────────────────────────────────────────────────╯
	public HubWindowTabs Init()
	{
		HBoxContainer = GetNode<HBoxContainer>("HBoxContainer");

		// Created before the AddHubTab calls because each one adds to it; registering the same
		// HubTab twice would throw on Dictionary.Add.
		TabsDict = [];
		AddHubTab(HubTab.Upgrades, "Tab_Upgrades", "TAB_UPGRADES");
		AddHubTab(HubTab.Inventory, "Tab_Inventory", "TAB_INVENTORY");
		AddHubTab(HubTab.Cooking, "Tab_Cooking", "TAB_COOKING");
		AddHubTab(HubTab.Toolbox, "Tab_Toolbox", "TAB_TOOLBOX");
		AddHubTab(HubTab.Blueprint, "Tab_Blueprint", "TAB_BLUEPRINT");
		AddHubTab(HubTab.Crafting, "Tab_Crafting", "TAB_CRAFTING");
		AddHubTab(HubTab.Guide, "Tab_Guide", "TAB_GUIDE");
		AddHubTab(HubTab.Achievements, "Tab_Achievements", "TAB_ACHIEVEMENTS");
		AddHubTab(HubTab.Progression, "Tab_Progression", "TAB_PROGRESSION");
		AddHubTab(HubTab.Map, "Tab_Map", "TAB_MAP");
		AddHubTab(HubTab.Social, "Tab_Social", "TAB_SOCIAL");
		AddHubTab(HubTab.Help, "Tab_Help", "TAB_HELP");

		// Filled after all tabs exist, so every registered tab gets its icon cached under the same
		// key Refresh later uses.
		TabsTextureRectsDict = [];
		foreach (var item in TabsDict)
		{
			var textureRect = item.Value.GetNode<TextureRect>("TextureRect");
			TabsTextureRectsDict.Add(item.Key, textureRect);
		}

		return this;
	}


	// ╭──────────────────────────────────────────────────╮
	void AddHubTab(HubTab tab, string tabName, string locId)
	{
		// Resolves the child by node name and stores what its Init returns, which is that same
		// node.
		TabsDict.Add(tab, HBoxContainer.GetNode<HubWindowTab>(tabName).Init(tab, locId));
	}


	// ╭──────────────────────────────────────────────────╮
	static public HubWindowTab GetTab(HubTab tab)
	{
		// Linear scan over the registered tabs; returns null when the tab was never added.
		foreach (var item in TabsDict)
		{
			if (item.Key == tab)
			{
				return item.Value;
			}
		}
		return null;
	}


	// ╭──────────────────────────────────────────────────╮
	public void Refresh()
	{
		// Eight tabs are always counted. Cooking, Blueprint, Crafting and Guide each add one when
		// unlocked, so the count ranges from 8 to 12.
		int visibleTabsCount = 8;

		bool cookingTabVisible = Game.LocalPlayerSaveData.HasUpgrade(nameof(PlayerUpgrades.Cooking));
		if (cookingTabVisible)
			visibleTabsCount++;

		int blueprintTypeId = Data.ToolTypes.GetIDFromName("Blueprint");
		bool blueprintTabVisible = Game.LocalPlayerSnapshot.HasEquipment(blueprintTypeId);
		if (blueprintTabVisible)
			visibleTabsCount++;

		bool pixelCraftingTabVisible = Game.LocalPlayerSaveData.HasUpgrade(nameof(PlayerUpgrades.PixelCraftingTab));
		if (pixelCraftingTabVisible)
			visibleTabsCount++;

		bool materialGuideTabVisible = Game.LocalPlayerSaveData.HasUpgrade(nameof(PlayerUpgrades.MaterialGuide));
		if (materialGuideTabVisible)
			visibleTabsCount++;

		// The strip width minus one per tab, split evenly. For example, 8 tabs give (972 - 8) / 8
		// = 120.5 and 12 tabs give 960 / 12 = 80.
		float TAB_WIDTH = (972f - visibleTabsCount) / visibleTabsCount;
		float TAB_HALF_WIDTH = TAB_WIDTH / 2;

		const float TAB_ICON_WIDTH = 36f;
		const float TAB_ICON_HALF_WIDTH = TAB_ICON_WIDTH / 2;


		foreach (var item in TabsDict)
		{
			switch (item.Key)
			{
				case HubTab.Cooking: item.Value.Visible = cookingTabVisible; break;
				case HubTab.Blueprint: item.Value.Visible = blueprintTabVisible; break;
				case HubTab.Crafting: item.Value.Visible = pixelCraftingTabVisible; break;
				case HubTab.Guide: item.Value.Visible = materialGuideTabVisible; break;
			}


			// Only visible tabs are resized, so hidden tabs keep their previous size.
			if (item.Value.Visible)
			{
				item.Value.CustomMinimumSize = new Vector2(TAB_WIDTH, 48);
				item.Value.GetNode<Button>("Button").CustomMinimumSize = new Vector2(TAB_WIDTH, 48);
				// Centers the 36-wide icon in its tab. With 120.5-wide tabs its x is 60.25 - 18 =
				// 42.25, at a fixed y of 6.
				TabsTextureRectsDict[item.Key].Position = new Vector2(TAB_HALF_WIDTH - TAB_ICON_HALF_WIDTH, 6);
			}
		}
	}

	// ──────────────────────────────────────────────────────────────
	public void Process(float delta)
	{
		foreach (var item in TabsDict.Values)
		{
			item.Process(delta);
		}
	}
}
