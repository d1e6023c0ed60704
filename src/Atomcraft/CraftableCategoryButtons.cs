/*
 * Drives a row of seven category buttons for the craftables list. Init looks up the child buttons,
 * wires each Pressed signal to a handler, and selects the first category. Refresh reads upgrade
 * levels from the local save data to lock or unlock every category except the first, and the
 * handlers ignore presses on locked buttons. Selecting a category marks exactly one button active,
 * hands that category to the shared CraftablesList and hides both category panels. Init must run
 * before Refresh or any press, since the button properties stay null until then.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft;

public partial class CraftableCategoryButtons : Control
{
	/// <summary>
	/// Holds the seven buttons in category index order; it is built once by Init.
	/// </summary>
	public List<CraftableFilterButton> AllButtons;

	public CraftableFilterButton ButtonMovement { get; private set; } 
	public CraftableFilterButton ButtonTemperature { get; private set; } 
	public CraftableFilterButton ButtonFilters { get; private set; } 
	public CraftableFilterButton ButtonElectronics { get; private set; } 
	public CraftableFilterButton ButtonComputers { get; private set; } 
	public CraftableFilterButton ButtonTurrets { get; private set; } 
	public CraftableFilterButton ButtonExperimental { get; private set; }

	/// <summary>
	/// Index of the selected category, from 0 to 6 in button order; it is set only through
	/// RefreshCategory.
	/// </summary>
	private int CurrentCategoryIndex = 0;

	public CraftableCategoryButtons Init()
	{
		// Child node names must match these strings exactly, and each Init receives the
		// localization key of that category's description.
		ButtonMovement = GetNode<CraftableFilterButton>("ButtonMovement").Init("CRAFTABLE_CATEGORY_MOVEMENT_DESCRIPTION");
		ButtonTemperature = GetNode<CraftableFilterButton>("ButtonTemperature").Init("CRAFTABLE_CATEGORY_TEMPERATURE_DESCRIPTION");
		ButtonFilters = GetNode<CraftableFilterButton>("ButtonFilters").Init("CRAFTABLE_CATEGORY_FILTERS_DESCRIPTION");
		ButtonElectronics = GetNode<CraftableFilterButton>("ButtonElectronics").Init("CRAFTABLE_CATEGORY_ELECTRONICS_DESCRIPTION");
		ButtonComputers = GetNode<CraftableFilterButton>("ButtonComputers").Init("CRAFTABLE_CATEGORY_COMPUTERS_DESCRIPTION");
		ButtonTurrets = GetNode<CraftableFilterButton>("ButtonTurrets").Init("CRAFTABLE_CATEGORY_TURRETS_DESCRIPTION");
		ButtonExperimental = GetNode<CraftableFilterButton>("ButtonExperimental").Init("CRAFTABLE_CATEGORY_EXTRA_DESCRIPTION");
		AllButtons = new()
		{ 
			ButtonMovement, ButtonTemperature, ButtonFilters, 
			ButtonElectronics, ButtonComputers, ButtonTurrets, ButtonExperimental
		};

		ButtonMovement.Pressed += OnButtonMovementPressed;
		ButtonTemperature.Pressed += OnButtonTemperaturePressed;
		ButtonFilters.Pressed += OnButtonFiltersPressed;
		ButtonElectronics.Pressed += OnButtonElectronicsPressed;
		ButtonComputers.Pressed += OnButtonComputersPressed;
		ButtonTurrets.Pressed += OnButtonTurretsPressed;
		ButtonExperimental.Pressed += OnButtonExperimentalPressed;
		
		// Movement is selected before it is marked unlocked. This works because its handler,
		// unlike the others, has no unlock check.
		OnButtonMovementPressed();
		ButtonMovement.SetUnlocked(true);
		return this;
	}

	/// <summary>
	/// Each category except Movement unlocks once its upgrade level is above zero. Movement is
	/// never relocked here, so it stays available. The turrets button reads the lasers upgrade.
	/// </summary>
	public void Refresh()
	{
		bool unlockedTemperature = Game.LocalPlayerSaveData.GetUpgradeLevel("MaterialCategoryTemperature") > 0;
		bool unlockedFilters = Game.LocalPlayerSaveData.GetUpgradeLevel("MaterialCategoryFilters") > 0;
		bool unlockedElectronics = Game.LocalPlayerSaveData.GetUpgradeLevel("MaterialCategoryElectronics") > 0;
		bool unlockedComputers = Game.LocalPlayerSaveData.GetUpgradeLevel("MaterialCategoryComputers") > 0;
		bool unlockedTurrets = Game.LocalPlayerSaveData.GetUpgradeLevel("MaterialCategoryLasers") > 0;
		bool unlockedExperimental = Game.LocalPlayerSaveData.GetUpgradeLevel("MaterialCategoryExperimental") > 0;
		
		ButtonTemperature.SetUnlocked(unlockedTemperature);
		ButtonFilters.SetUnlocked(unlockedFilters);
		ButtonElectronics.SetUnlocked(unlockedElectronics);
		ButtonComputers.SetUnlocked(unlockedComputers);
		ButtonTurrets.SetUnlocked(unlockedTurrets);
		ButtonExperimental.SetUnlocked(unlockedExperimental);
	}

	private void OnButtonMovementPressed()
	{
		this.RefreshCategory(0);
	}
	
	private void OnButtonTemperaturePressed()
	{
		// A press on a locked category does nothing and leaves the current selection as it is.
		if (!this.ButtonTemperature.IsUnlocked) return;
		this.RefreshCategory(1);
	}
	
	private void OnButtonFiltersPressed()
	{
		if (!this.ButtonFilters.IsUnlocked) return;
		this.RefreshCategory(2);
	}
	
	private void OnButtonElectronicsPressed()
	{
		if (!this.ButtonElectronics.IsUnlocked) return;
		this.RefreshCategory(3);
	}
	
	private void OnButtonComputersPressed()
	{
		if (!this.ButtonComputers.IsUnlocked) return;
		this.RefreshCategory(4);
	}
	
	private void OnButtonTurretsPressed()
	{
		if (!this.ButtonTurrets.IsUnlocked) return;
		this.RefreshCategory(5);
	}
	
	private void OnButtonExperimentalPressed()
	{
		if (!this.ButtonExperimental.IsUnlocked) return;		
		this.RefreshCategory(6);
	}
	
	/// <summary>
	/// The index is also the Craftables category index, so button order must match it. For example,
	/// index 3 makes only Electronics active and loads category 3. An index outside 0 to 6 leaves
	/// no button active but is still passed on.
	/// </summary>
	public void RefreshCategory(int categoryIndex)
	{
		CurrentCategoryIndex = categoryIndex;
		
		ButtonMovement.SetActive(CurrentCategoryIndex == 0);
		ButtonTemperature.SetActive(CurrentCategoryIndex == 1);
		ButtonFilters.SetActive(CurrentCategoryIndex == 2);
		ButtonElectronics.SetActive(CurrentCategoryIndex == 3);
		ButtonComputers.SetActive(CurrentCategoryIndex == 4);
		ButtonTurrets.SetActive(CurrentCategoryIndex == 5);
		ButtonExperimental.SetActive(CurrentCategoryIndex == 6);

		CraftableCategory category = Craftables.GetCategory(CurrentCategoryIndex);
		CraftablesList.Instance.SetCraftables(category);
		
		// Both panels are hidden on every switch, so no info or unlock panel stays open from the
		// previous category.
		CategoryInfoPanel.Instance.Visible = false;
		CategoryUnlockPanel.Instance.Visible = false;
	}
}
