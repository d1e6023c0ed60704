/*
 * Builds the hub window's inventory list: the materials the local player holds, filtered by search
 * text, search mode and five category toggles, and ordered by the profile's sort style. Init must
 * run first; it stores every node reference in static fields and wires the handlers. Each handler
 * ends in RefreshSearch, which scans all material ids, filters and sorts them, then passes them to
 * ShowMaterials to fill a reused pool of row elements. Process, driven each frame by its owner,
 * tracks the hovered row, shows its tooltip and maps number keys and right-click onto it.
 */
using Godot;
using System.Collections.Generic;
using System.Linq;

namespace Atomcraft;

public partial class InventoryWindowList : Control
{
	/// <summary>
	/// Set by Init; RefreshSearch uses it to defer the scroll reset, so RefreshSearch throws if
	/// called before Init.
	/// </summary>
	public static InventoryWindowList Instance {get; private set;} = null;
	public static LocalizedLineEdit SearchLineEdit {get; private set;} = null;
	private static Button ButtonClearSearch = null;
	private static Button ButtonMode = null;
	private static TextureRect ButtonModeIcon = null;
	
	private static FilterButton ButtonSolid = null;
	private static FilterButton ButtonLiquid = null;
	private static FilterButton ButtonGas = null;
	private static FilterButton ButtonMechanical = null;
	private static FilterButton ButtonFood = null;
	private static LocalizedLabel LabelTotalWeight = null;
	
	private static SortButton ButtonAlphabetize = null;
	private static SortButton ButtonSizeAscending = null;
	private static SortButton ButtonSizeDescending = null;
	private static SortButton ButtonWeightAscending = null;
	private static SortButton ButtonWeightDescending = null;
	private static Button ButtonTrash = null;
	
	private static ScrollContainer ScrollContainer = null;
	private static VBoxContainer VBoxContainer = null;
    /// <summary>
    /// Recomputed by RefreshHoveredSlot; null whenever the pointer is over no visible row inside
    /// the scroll area.
    /// </summary>
    private static PlayerInventoryMaterialUIElement HoveredSlot = null;
	private static Control FilterToggles = null;
	private static List<FilterButton> FilterButtons = null;
	private static Control SortingStyles = null;
	private static List<SortButton> SortButtons = null;
	
	/// <summary>
	/// Pool of row elements that only grows; rows beyond the current result count are hidden rather
	/// than freed, and reused on the next refresh.
	/// </summary>
	private static List<PlayerInventoryMaterialUIElement> MaterialUIElements = new();
	/// <summary>
	/// Cycled by ButtonMode through MaterialOrFormula, FormulaOnly, MaterialOnly and back again.
	/// </summary>
	private static ReactionSearchMode SearchMode = ReactionSearchMode.MaterialOrFormula;
	private static bool NoSearchThisSession = true;
	

	/// <summary>
	/// Falls back to Alphabetical when no local profile is loaded, so sorting works before a
	/// profile exists.
	/// </summary>
	private static InventorySortStyle CurrentSortStyle
	{
		get
		{
			if (Game.LocalProfile != null)
			{
				return Game.LocalProfile.PlayerInventorySortStyle;
			}
			return InventorySortStyle.Alphabetical;
		}
	}
	
	/// <summary>
	/// Unlike the getter, this does not check for a missing profile, so the sort buttons need
	/// Game.LocalProfile to be set.
	/// </summary>
	private static void SetCurrentSortStyle(InventorySortStyle style)
	{
		Game.LocalProfile.PlayerInventorySortStyle = style;
	}
	
	/// <summary>
	/// Requires Init to have run, since SearchLineEdit is null until then.
	/// </summary>
	public static bool LineEditFocused => SearchLineEdit.HasFocus();
	
	/// <summary>
	/// Looks up children by fixed node names, so the scene must contain all of them; returns this
	/// so the caller can chain the call.
	/// </summary>
	public InventoryWindowList Init()
	{
		Instance = this;
		SearchLineEdit = GetNode<LocalizedLineEdit>("SearchLineEdit").Init("");
		ButtonClearSearch = GetNode<Button>("ButtonClearSearch");
		ScrollContainer = GetNode<ScrollContainer>("ScrollContainer");
		VBoxContainer = ScrollContainer.GetNode<VBoxContainer>("VBoxContainer");
		ButtonMode = GetNode<Button>("ButtonMode");
		ButtonModeIcon = ButtonMode.GetNode<TextureRect>("TextureRect");
		// Steps to the next search mode, then refreshes results, updates the placeholder text
		// through OnLocalizationChanged, and swaps the icon. A mode outside the three is left
		// unchanged.
		ButtonMode.Pressed += () =>
		{
			if (SearchMode == ReactionSearchMode.MaterialOrFormula)
			{
				SearchMode = ReactionSearchMode.FormulaOnly;
			}
			else if (SearchMode == ReactionSearchMode.FormulaOnly)
			{
				SearchMode = ReactionSearchMode.MaterialOnly;
			}
			else if (SearchMode == ReactionSearchMode.MaterialOnly)
			{
				SearchMode = ReactionSearchMode.MaterialOrFormula;
			}
			RefreshSearch();
			OnLocalizationChanged();
			ButtonModeIcon.Texture = Utils.GetIconForSearchMode(SearchMode);
		};

        FilterToggles = GetNode<Control>("FilterToggles");
        // Filled by AddFilterButton so Process can tick every filter button each frame.
        FilterButtons = new List<FilterButton>();
        ButtonSolid = AddFilterButton("ButtonSolid", "HUB_MATERIALS_FILTER_SOLIDS");
		ButtonLiquid = AddFilterButton("ButtonLiquid", "HUB_MATERIALS_FILTER_LIQUIDS");
		ButtonGas = AddFilterButton("ButtonGas", "HUB_MATERIALS_FILTER_GASES");
		ButtonMechanical = AddFilterButton("ButtonMechanical", "HUB_MATERIALS_FILTER_MECHANICAL");
		ButtonFood = AddFilterButton("ButtonFood", "HUB_MATERIALS_FILTER_FOOD");

		LabelTotalWeight = GetNode<LocalizedLabel>("LabelTotalWeight");
		
        SortingStyles = GetNode<Control>("SortingStyles");
        SortButtons = new List<SortButton>();
        ButtonAlphabetize = AddSortButton("ButtonAlphabetize", "HUB_MATERIALS_SORT_ALPHABETICAL");
		ButtonSizeAscending = AddSortButton("ButtonSizeAscending", "HUB_MATERIALS_SORT_COUNT_ASCENDING");
		ButtonSizeDescending = AddSortButton("ButtonSizeDescending", "HUB_MATERIALS_SORT_COUNT_DESCENDING");
		ButtonWeightAscending = AddSortButton("ButtonWeightAscending", "HUB_MATERIALS_SORT_WEIGHT_ASCENDING");
		ButtonWeightDescending = AddSortButton("ButtonWeightDescending", "HUB_MATERIALS_SORT_WEIGHT_DESCENDING");
		
		ButtonTrash = GetNode<Button>("ButtonTrash");
		
		ButtonClearSearch.Pressed += OnClearSearchButtonPressed;
		ButtonSolid.Toggled += OnFilterSolidButtonToggled;
		ButtonLiquid.Toggled += OnFilterLiquidButtonToggled;
		ButtonGas.Toggled += OnFilterGasButtonToggled;
		ButtonMechanical.Toggled += OnFilterMechanicalButtonToggled;
		ButtonFood.Toggled += OnFilterFoodButtonToggled;
		ButtonAlphabetize.Pressed += OnButtonAlphabetizePressed;
		ButtonSizeAscending.Pressed += OnButtonSizeAscendingPressed;
		ButtonSizeDescending.Pressed += OnButtonSizeDescendingPressed;
		ButtonWeightAscending.Pressed += OnButtonWeightAscendingPressed;
		ButtonWeightDescending.Pressed += OnButtonWeightDescendingPressed;
		ButtonTrash.Pressed += OnButtonTrashPressed;

		SearchLineEdit.TextChanged += OnTextChanged;

		return this;
	}

	/// <summary>
	/// Initializes the named child of FilterToggles with its localization key and registers it in
	/// FilterButtons.
	/// </summary>
	private FilterButton AddFilterButton(string nodeName, string locId)
	{
		var button = FilterToggles.GetNode<FilterButton>(nodeName).Init(locId);
		FilterButtons.Add(button);
		return button;
	}

	private SortButton AddSortButton(string nodeName, string locId)
	{
		var button = SortingStyles.GetNode<SortButton>(nodeName).Init(locId);
		SortButtons.Add(button);
		return button;
	}

	/// <summary>
	/// Clears the currently selected inventory slot, not the hovered row, then rebuilds the list
	/// and recalculates the player's carry weight.
	/// </summary>
	private void OnButtonTrashPressed()
	{
		GD.Print("InventoryWindowList->OnButtonTrashPressed");
		RefreshHoveredSlot();
		Game.LocalPlayerSnapshot.ClearInventorySlot(Game.Inventory.CurrentInventorySlotId);
		RefreshSearch();
		Simulation.RecalculateWeight(Game.LocalPlayerSnapshot);
	}

	/// <summary>
	/// Setting Text from code does not emit TextChanged in Godot, so the handler is invoked
	/// directly to refresh the list.
	/// </summary>
	private void OnClearSearchButtonPressed()
	{
		SearchLineEdit.Text = "";
		SearchLineEdit.GrabFocus();
		OnTextChanged("");
	}

	private void OnTextChanged(string searchText)
	{
		RefreshSearch();
	}

	/// <summary>
	/// The toggled argument is ignored; RefreshSearch reads each filter's ButtonPressed state
	/// itself.
	/// </summary>
	private void OnFilterSolidButtonToggled(bool toggled)
	{
		GD.Print("InventoryWindowList->OnFilterSolidButtonToggled");
		ButtonSolid.UpdateVisuals();
		RefreshSearch();
	}

	private void OnFilterLiquidButtonToggled(bool toggled)
	{
		GD.Print("InventoryWindowList->OnFilterLiquidButtonToggled");
		ButtonLiquid.UpdateVisuals();
		RefreshSearch();
	}

	private void OnFilterFoodButtonToggled(bool toggled)
	{
		GD.Print("InventoryWindowList->OnFilterFoodButtonToggled");
		ButtonFood.UpdateVisuals();
		RefreshSearch();
	}

	private void OnFilterGasButtonToggled(bool toggled)
	{
		GD.Print("InventoryWindowList->OnFilterGasButtonToggled");
		ButtonGas.UpdateVisuals();
		RefreshSearch();
	}

	private void OnFilterMechanicalButtonToggled(bool toggled)
	{
		GD.Print("InventoryWindowList->OnFilterMechanicalButtonToggled");
		ButtonMechanical.UpdateVisuals();
		RefreshSearch();
	}

	/// <summary>
	/// Stores the style on the profile so it persists, then re-sorts through RefreshSearch.
	/// </summary>
	private void OnButtonAlphabetizePressed()
	{
		GD.Print("InventoryWindowList->OnButtonAlphabetizePressed");
		SetCurrentSortStyle(InventorySortStyle.Alphabetical);
		RefreshSearch();
	}
	
	private void OnButtonSizeAscendingPressed()
	{
		GD.Print("InventoryWindowList->OnButtonSizeAscendingPressed");
		SetCurrentSortStyle(InventorySortStyle.SizeAscending);
		RefreshSearch();
	}

	private void OnButtonSizeDescendingPressed()
	{
		GD.Print("InventoryWindowList->OnButtonSizeDescendingPressed");
		SetCurrentSortStyle(InventorySortStyle.SizeDescending);
		RefreshSearch();
	}

	private void OnButtonWeightAscendingPressed()
	{
		GD.Print("InventoryWindowList->OnButtonWeightAscendingPressed");
		SetCurrentSortStyle(InventorySortStyle.WeightAscending);
		RefreshSearch();
	}

	private void OnButtonWeightDescendingPressed()
	{
		GD.Print("InventoryWindowList->OnButtonWeightDescendingPressed");
		SetCurrentSortStyle(InventorySortStyle.WeightDescending);
		RefreshSearch();
	}

	/// <summary>
	/// Rebuilds the visible list from scratch each time: filter every material id, keep those held
	/// (or all in creative mode), sort, show, then reset the scroll position.
	/// </summary>
	public static void RefreshSearch()
	{
		GD.Print("InventoryWindowList->RefreshSearch");
		NoSearchThisSession = false;
		// Search is case-insensitive and ignores surrounding spaces, so "  H2O " becomes "h2o".
		string searchText = SearchLineEdit.Text.Trim().ToLower();
		bool isCreativeMode = Game.SaveData_World.Mode == WorldMode.Creative;
		// In creative mode an empty search hides every row, while any typed text lists all
		// matches, because the amount check below is bypassed in creative mode.
		if (isCreativeMode && searchText == "")
		{
			// Creative mode doesn't respect filters or search
			GD.Print("In creative mode, ignoring filters and search text");
			ClearMaterialUIElements();
			return;
		}
		bool showSolids = ButtonSolid.ButtonPressed;
		bool showLiquids = ButtonLiquid.ButtonPressed;
		bool showGases = ButtonGas.ButtonPressed;
		bool showMechanical = ButtonMechanical.ButtonPressed;
		bool showFood = ButtonFood.ButtonPressed;

		GD.Print($"showSolids: {showSolids}, showLiquids: {showLiquids}, showGases: {showGases}, showMechanical: {showMechanical}, showFood: {showFood}");
		
		var foundMaterialTypeIds = new List<short>();
		// Material type ids are taken as 0 through Count-1 of the base material dictionary; with
		// 120 entries the loop checks ids 0 to 119.
		for (int materialTypeId = 0; materialTypeId < Materials.BaseMaterialsDict.Count; materialTypeId++)
		{
			if (Utils.FilterMaterialTypeId(SearchMode,
										   (short)materialTypeId,
										   showSolids,
										   showLiquids,
										   showGases,
										   showMechanical,
										   showFood,
										   searchText)
				&& (Game.LocalPlayerSnapshot.GetAmountOfMaterial((short)materialTypeId) > 0 || isCreativeMode))
			{
				foundMaterialTypeIds.Add((short)materialTypeId);
            }
		}
		// Sorts for the player's inventory, using the style read from the profile.
		ShowMaterials(Utils.SortMaterialTypeIds(foundMaterialTypeIds, CurrentSortStyle, ShipInventorySortTarget.Player));
		
		// The reset runs deferred, at idle time after the current call finishes, so it applies
		// once the new rows are in the container.
		Instance.CallDeferred(nameof(DoScrollToTop));
	}
	
	private void DoScrollToTop()
	{
		ScrollContainer.ScrollVertical = 0;
		ScrollContainer.ScrollHorizontal = 0;
	}
	
	/// <summary>
	/// Updates the search placeholder to describe the current search mode, then relocalizes every
	/// pooled row (hidden ones included) and the weight label.
	/// </summary>
	public void OnLocalizationChanged()
	{
		string getPlaceholderTextForSearchMode(ReactionSearchMode mode)
		{
			switch (mode)
			{
				case ReactionSearchMode.MaterialOrFormula:
					return Tr("TAB_GUIDE_ENTER_MATERIAL_NAME_OR_FORMULA");
				case ReactionSearchMode.FormulaOnly:
					return Tr("TAB_GUIDE_ENTER_MATERIAL_FORMULA");
				case ReactionSearchMode.MaterialOnly:
					return Tr("TAB_GUIDE_ENTER_MATERIAL_NAME");
				default:
					// Any other mode falls back to the name-or-formula prompt.
					return Tr("TAB_GUIDE_ENTER_MATERIAL_NAME_OR_FORMULA");
			}
		}
		
		SearchLineEdit.PlaceholderText = getPlaceholderTextForSearchMode(SearchMode);

		foreach (var item in MaterialUIElements)
		{
			item.OnLocalizationChanged();
		}
		
		LabelTotalWeight.OnLocalizationChanged();
	}

    /// <summary>
    /// Returns early without refreshing if the local player has no snapshot. Weight is recalculated
    /// before the refresh so the label written by ShowMaterials is current; the label is hidden in
    /// creative mode.
    /// </summary>
    public void OnOpen()
	{
		var success = Simulation.CurrentState.GetPlayerSnapshot(Avatars.LocalPlayerId, out var playerSnapshot);
		if (success == false) return;
		Simulation.RecalculateWeight(playerSnapshot);
		RefreshSearch();
		LabelTotalWeight.Visible = !Game.IsInCreativeMode;
    	SearchLineEdit.GrabFocus();
        OnLocalizationChanged();
	}

    /// <summary>
    /// Fills the search box with the material's localized name; an unknown id leaves it empty,
    /// which lists everything held. RefreshSearch is called directly because setting Text does not
    /// emit TextChanged.
    /// </summary>
    public static void OpenToMaterial(short materialTypeId)
    {
        string materialName = Materials.TryGetBaseMaterial(materialTypeId)?.GetLocalizedNameWithBackup();
        SearchLineEdit.Text = materialName ?? "";
        RefreshSearch();
    }

	private static void ClearMaterialUIElements()
	{
		foreach (var item in MaterialUIElements)
		{
			item.Hide();
		}
	}

	/// <summary>
	/// Duplicate ids are dropped before rows are assigned, so each material appears once.
	/// </summary>
	private static void ShowMaterials(List<short> materialTypeIds)
	{
		GD.Print("InventoryWindowList->ShowMaterials: showing " + materialTypeIds.Count + " materials");
		ClearMaterialUIElements();
		// Remove duplicates so we don't instance a material multiple times
		HashSet<short> uniqueMaterialTypeIds = new HashSet<short>(materialTypeIds);		
		// Counts rows actually shown; it advances only when a material is displayed, so it also
		// marks where hiding starts.
		int index = 0;
		foreach (short materialTypeId in uniqueMaterialTypeIds)
		{
			PlayerInventoryMaterialUIElement item = null;
			// Reuses a pooled row when one exists at this position; otherwise instantiates a new
			// one, initializes it with its position, and adds it to the list container and the
			// pool.
			if (index < MaterialUIElements.Count)
			{
				item = MaterialUIElements[index];
			}
			else
			{
				item = Prefabs.PlayerInventoryMaterialUIElement.Instantiate<PlayerInventoryMaterialUIElement>();
				item.Init(index);
#pragma warning disable CS0618
				VBoxContainer.AddChild(item);
#pragma warning restore
				MaterialUIElements.Add(item);
			}
			// An id of -1 gets no row; the row it fetched is not consumed, so with ids 3, -1, 7
			// material 3 uses row 0 and material 7 reuses row 1.
			if (materialTypeId != -1)
			{
				item.Show(materialTypeId);
				index++;
			}
		}
		for (int i = index; i < MaterialUIElements.Count; i++)
		{
			MaterialUIElements[i].Hide();
		}
		// Shows the avatar's current carry weight as raw text, not localized formatting.
		LabelTotalWeight.Text = Game.LocalAvatar.CurrentCarryWeight.ToString();
	}
	
	/// <summary>
	/// Tests each visible row that lies inside the scroll area against the mouse position in
	/// VBoxContainer's local space, which is the same space as the rows' rects. If several rows
	/// match, the last one becomes HoveredSlot.
	/// </summary>
	private void RefreshHoveredSlot()
	{
		HoveredSlot = null;
		foreach (var item in MaterialUIElements)
		{
			if (Utils.VisiblyContains(ScrollContainer, item) && item.Visible)
			{
				var mousePositionRelativeToParent = VBoxContainer.GetLocalMousePosition();
				bool mouseInChildRect = item.GetRect().HasPoint(mousePositionRelativeToParent);
				if (mouseInChildRect) 
				{
					HoveredSlot = item;
					// The tooltip is shown from here on each call while a row is hovered, offset
					// from the pointer by the hub window's tooltip offset.
					Gameplay.Tooltip.Show(item.GetTooltipString(), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET, new Vector2(512, 0));
				}
			}
		}
	}

	/// <summary>
	/// Does nothing unless the hub is on the Inventory tab. Keys 1 to 9 assign the hovered material
	/// to slots 0 to 8, so pressing 3 fills slot 2; right-click opens the guide only with the
	/// MaterialGuide upgrade and a known base material.
	/// </summary>
	public void Process(float delta)
	{
		if (HubWindow.CurrentTab != HubTab.Inventory)
		{
			return;
		}

		if (Input.IsActionJustPressed("KB_Focus_Search_Text_Box"))
		{
            SearchLineEdit.GrabFocus();
		}

        RefreshHoveredSlot();

		if (HoveredSlot != null)
		{
			if (Input.IsActionJustPressed("1"))
			{
				Game.Inventory.ApplyMaterialTypeIdToInventorySlot(0, HoveredSlot.MaterialTypeId);
			}
			if (Input.IsActionJustPressed("2"))
			{
				Game.Inventory.ApplyMaterialTypeIdToInventorySlot(1, HoveredSlot.MaterialTypeId);
			}
			if (Input.IsActionJustPressed("3"))
			{
				Game.Inventory.ApplyMaterialTypeIdToInventorySlot(2, HoveredSlot.MaterialTypeId);
			}
			if (Input.IsActionJustPressed("4"))
			{
				Game.Inventory.ApplyMaterialTypeIdToInventorySlot(3, HoveredSlot.MaterialTypeId);
			}
			if (Input.IsActionJustPressed("5"))
			{
				Game.Inventory.ApplyMaterialTypeIdToInventorySlot(4, HoveredSlot.MaterialTypeId);
			}
			if (Input.IsActionJustPressed("6"))
			{
				Game.Inventory.ApplyMaterialTypeIdToInventorySlot(5, HoveredSlot.MaterialTypeId);
			}
			if (Input.IsActionJustPressed("7"))
			{
				Game.Inventory.ApplyMaterialTypeIdToInventorySlot(6, HoveredSlot.MaterialTypeId);
			}
			if (Input.IsActionJustPressed("8"))
			{
				Game.Inventory.ApplyMaterialTypeIdToInventorySlot(7, HoveredSlot.MaterialTypeId);
			}
			if (Input.IsActionJustPressed("9"))
			{
				Game.Inventory.ApplyMaterialTypeIdToInventorySlot(8, HoveredSlot.MaterialTypeId);
			}
            if (Input.IsActionJustPressed("RMB") && Game.LocalPlayerSaveData.HasUpgrade("MaterialGuide") && Materials.TryGetBaseMaterial(HoveredSlot.MaterialTypeId) != null)
            {
                GuideWindow.OpenToMaterial(HubTab.Guide, HoveredSlot.MaterialTypeId);
            }
		}

		// Filter and sort buttons are ticked every frame on the Inventory tab, whether or not a
		// row is hovered.
		foreach (var item in FilterButtons)
		{
			item.Process(delta);
		}

		foreach (var item in SortButtons)
		{
			item.Process(delta);
		}
	}
}
