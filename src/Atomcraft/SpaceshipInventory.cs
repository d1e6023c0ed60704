/*
 * Shows a Godot UI page listing the materials held by the local player and the spaceship, filtered
 * by search text, material-class toggles, inventory source and pinned status, then sorted by a
 * style stored on the local profile. Init resolves scene nodes and subscribes handlers, and each
 * filter, sort, mode or text change ends in RefreshSearch. RefreshSearch scans every base material
 * id, keeps the matches, sorts them and hands them to ShowListOfMaterialIds, which reuses or
 * creates pooled row elements, and then defers a scroll reset. Most state is static (filter
 * buttons, search field, row pool, search mode, sort target), so the static methods depend on Init
 * having run. Process hides the tooltip every frame and shows it again for whichever control is
 * hovered, unless the transfer dialogue is open.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft;

public partial class SpaceshipInventory : UIPage
{
	/// <summary>
	/// Assigned in Init. RefreshSearch uses it to defer the scroll reset, so RefreshSearch must not
	/// run before Init.
	/// </summary>
	public static SpaceshipInventory Instance { get; private set; }

	public override PageId ID { get; } = PageId.SpaceshipInventory;

	/// <summary>
	/// Loaded by field initializers when the page object is constructed, before Init runs.
	/// </summary>
	private Texture2D IconPlayerAndSpaceship = GD.Load<Texture2D>("res://Art/icon_player_and_spaceship.png");
	private Texture2D IconPlayer = GD.Load<Texture2D>("res://Art/ui_ship_interface_human.png");
	private Texture2D IconSpaceship = GD.Load<Texture2D>("res://Art/icon_spaceship.png");

	/// <summary>
	/// Static, so the chosen target is kept when the page is reopened. OnButtonModePressed cycles
	/// it Player -&gt; Ship -&gt; All -&gt; Player, and RefreshSearch passes it to
	/// Utils.SortMaterialTypeIds.
	/// </summary>
	private static ShipInventorySortTarget ShipInventorySortTarget = ShipInventorySortTarget.All; // Or Player, or Ship

	private void RefreshButtonModeTexture()
	{
		ButtonModeTextureRect.Texture = GetTextureForShipInventorySortTarget(ShipInventorySortTarget);
	}

	/// <summary>
	/// Any value outside the three handled cases yields null, which leaves the mode button's icon
	/// empty.
	/// </summary>
	private Texture2D GetTextureForShipInventorySortTarget(ShipInventorySortTarget target)
	{
		switch (target)
		{
			case ShipInventorySortTarget.Player:
				return IconPlayer;
			case ShipInventorySortTarget.Ship:
				return IconSpaceship;
			case ShipInventorySortTarget.All:
				return IconPlayerAndSpaceship;
		}
		
		return null;
	}

	// Nested menus
	public static SpecificTransferDialogue SpecificTransferDialogue { get; private set; }

	/// <summary>
	/// Dereferences the dialogue directly, so it requires Init to have assigned it. Process uses
	/// this flag to suppress tooltips and row processing while the dialogue is shown.
	/// </summary>
	public static bool IsSpecificTransferDialogueOpen => SpecificTransferDialogue.Visible;

	public static void OpenSpecificTransferDialogue(short materialTypeId)
	{
		SpecificTransferDialogue.OnOpen(materialTypeId);	
	}   

	public static void CloseSpecificTransferDialogue()
	{
		SpecificTransferDialogue.OnClose();	
	} 

	// Tooltip
	public static Tooltip Tooltip { get; private set; }


	/// <summary>
	/// Falls back to Alphabetical when there is no local profile, so RefreshSearch can still sort
	/// before a profile is loaded.
	/// </summary>
	private static InventorySortStyle CurrentSortStyle
	{
		get
		{
			if (Game.LocalProfile != null)
			{
				return Game.LocalProfile.SpaceshipInventorySortStyle;
			}

			return InventorySortStyle.Alphabetical;
		}
	}

	/// <summary>
	/// Unlike the getter, this writes to Game.LocalProfile without a null check, so it assumes a
	/// profile is loaded. Storing the style on the profile, not on the page, means the choice
	/// follows the profile.
	/// </summary>
	private void SetCurrentSortStyle(InventorySortStyle style)
	{
		Game.LocalProfile.SpaceshipInventorySortStyle = style;
	}

	private Button ButtonClose;
	private Button ButtonTakeAll;
	private Button ButtonStoreAll;
	private Label LabelEverything;

	/// <summary>
	/// Static because the static RefreshSearch reads its text.
	/// </summary>
	private static LocalizedTextEdit SearchTextEdit;

	private static FilterButton ButtonPlayerInventory;
	private static FilterButton ButtonShipInventory;
	private static FilterButton ButtonPinned;
	private static FilterButton ButtonSolid;
	private static FilterButton ButtonLiquid;
	private static FilterButton ButtonGas;
	private static FilterButton ButtonMechanical;
	private static FilterButton ButtonFood;

	/// <summary>
	/// Cycled by the filter-mode button MaterialOrFormula -&gt; FormulaOnly -&gt; MaterialOnly
	/// -&gt; MaterialOrFormula. It decides how Utils.FilterMaterialTypeId matches the search text
	/// and which placeholder text OnLocalizationChanged shows.
	/// </summary>
	private static ReactionSearchMode SearchMode = ReactionSearchMode.MaterialOrFormula;

	private Button ButtonMode;
	private Button ButtonAlphabetize;
	private Button ButtonSizeAscending;
	private Button ButtonSizeDescending;
	private Button ButtonWeightAscending;
	private Button ButtonWeightDescending;
	
	private TextureRect ButtonModeTextureRect;

	private Button ButtonClearTextEdit;

	private Button ButtonFilterMode;
	private TextureRect ButtonFilterModeIcon;

	private TextureRect TextureRectHuman;
	private TextureRect TextureRectShip;
	
	private ScrollContainer ScrollContainer;
	private static VBoxContainer VBoxContainer;
	/// <summary>
	/// Pool of row elements. ShowListOfMaterialIds only appends to it, so it grows to the largest
	/// result count seen, and rows beyond the current result stay hidden.
	/// </summary>
	private static List<ShipInventoryMaterialUIElement> MaterialUIElements;

	/// <summary>
	/// Node paths are relative to this page and must match the scene tree. Every static member read
	/// by RefreshSearch and Process is assigned here, so this must run before the page is opened or
	/// processed.
	/// </summary>
	public override UIPage Init()
	{
		Instance = this;

		Control windowControl = GetNode<Control>("Window");
		Control everythingControl = windowControl.GetNode<Control>("Everything");
		ButtonClose = windowControl.GetNode<Button>("CloseButton");
		ButtonTakeAll = everythingControl.GetNode<Button>("ButtonLeft");
		ButtonStoreAll = everythingControl.GetNode<Button>("ButtonRight");
		LabelEverything = everythingControl.GetNode<Label>("Label");
		ScrollContainer = windowControl.GetNode<ScrollContainer>("ScrollContainer");
		VBoxContainer = windowControl.GetNode<VBoxContainer>("ScrollContainer/VBoxContainer");
		SearchTextEdit = windowControl.GetNode<LocalizedTextEdit>("SearchTextEdit").Init();
		ButtonClearTextEdit = windowControl.GetNode<Button>("ButtonClearTextEdit");
		ButtonClearTextEdit.Pressed += OnPressedButtonClearTextEdit;

		MaterialUIElements = new List<ShipInventoryMaterialUIElement>();

		ButtonClose.Pressed += OnButtonClosePressed;
		ButtonTakeAll.Pressed += OnButtonTakeAllPressed;
		ButtonStoreAll.Pressed += OnButtonStoreAllPressed;

		// Every edit of the search text reruns the full scan over all base materials.
		SearchTextEdit.TextChanged += RefreshSearch;

		Control filterTogglesControl = windowControl.GetNode<Control>("FilterToggles");
		ButtonPlayerInventory = filterTogglesControl.GetNode<FilterButton>("ButtonPlayer").Init("HUB_MATERIALS_FILTER_PLAYER_INVENTORY");
		ButtonShipInventory = filterTogglesControl.GetNode<FilterButton>("ButtonSpaceship").Init("HUB_MATERIALS_FILTER_SHIP_INVENTORY");
		ButtonPinned = filterTogglesControl.GetNode<FilterButton>("ButtonPinned").Init("HUB_MATERIALS_FILTER_PINNED");
		ButtonSolid = filterTogglesControl.GetNode<FilterButton>("ButtonSolid").Init("HUB_MATERIALS_FILTER_SOLIDS");
		ButtonLiquid = filterTogglesControl.GetNode<FilterButton>("ButtonLiquid").Init("HUB_MATERIALS_FILTER_LIQUIDS");
		ButtonGas = filterTogglesControl.GetNode<FilterButton>("ButtonGas").Init("HUB_MATERIALS_FILTER_GASES");
		ButtonMechanical = filterTogglesControl.GetNode<FilterButton>("ButtonMechanical").Init("HUB_MATERIALS_FILTER_MECHANICAL");
		ButtonFood = filterTogglesControl.GetNode<FilterButton>("ButtonFood").Init("HUB_MATERIALS_FILTER_FOOD");
		ButtonPlayerInventory.Toggled += OnFilterPlayerInventoryButtonToggled;
		ButtonShipInventory.Toggled += OnFilterShipInventoryButtonToggled;
		ButtonPinned.Toggled += OnFilterPinnedButtonToggled;
		ButtonSolid.Toggled += OnFilterSolidButtonToggled;
		ButtonLiquid.Toggled += OnFilterLiquidButtonToggled;
		ButtonGas.Toggled += OnFilterGasButtonToggled;
		ButtonMechanical.Toggled += OnFilterMechanicalButtonToggled;
		ButtonFood.Toggled += OnFilterFoodButtonToggled;


		ButtonFilterMode = GetNode<Button>("Window/ButtonFilterMode");
		ButtonFilterModeIcon = ButtonFilterMode.GetNode<TextureRect>("TextureRect");
		ButtonFilterModeIcon.Texture = Utils.GetIconForSearchMode(SearchMode);

		// Cycles the search mode, reruns the search with the new mode, then updates the
		// placeholder text and the icon.
		ButtonFilterMode.Pressed += () =>
		{
			if (SearchMode == ReactionSearchMode.MaterialOrFormula) { SearchMode = ReactionSearchMode.FormulaOnly; }
			else if (SearchMode == ReactionSearchMode.FormulaOnly) { SearchMode = ReactionSearchMode.MaterialOnly; }
			else if (SearchMode == ReactionSearchMode.MaterialOnly) { SearchMode = ReactionSearchMode.MaterialOrFormula; }

			RefreshSearch();
			// Needed because the placeholder text chosen in OnLocalizationChanged depends on
			// SearchMode.
			OnLocalizationChanged();
			ButtonFilterModeIcon.Texture = Utils.GetIconForSearchMode(SearchMode);
		};

		Control sortingStylesControl = windowControl.GetNode<Control>("SortingStyles");
		ButtonMode = sortingStylesControl.GetNode<Button>("ButtonMode");
		ButtonModeTextureRect = ButtonMode.GetNode<TextureRect>("TextureRect");
		
		ButtonAlphabetize = sortingStylesControl.GetNode<Button>("ButtonAlphabetize");
		ButtonSizeAscending = sortingStylesControl.GetNode<Button>("ButtonSizeAscending");
		ButtonSizeDescending = sortingStylesControl.GetNode<Button>("ButtonSizeDescending");
		ButtonWeightAscending = sortingStylesControl.GetNode<Button>("ButtonWeightAscending");
		ButtonWeightDescending = sortingStylesControl.GetNode<Button>("ButtonWeightDescending");

		// Shows the icon for the static sort target, which may still hold a value from an earlier
		// opening of the page.
		RefreshButtonModeTexture();

		ButtonMode.Pressed += OnButtonModePressed;
		ButtonAlphabetize.Pressed += OnButtonAlphabetizePressed;
		ButtonSizeAscending.Pressed += OnButtonSizeAscendingPressed;
		ButtonSizeDescending.Pressed += OnButtonSizeDescendingPressed;
		ButtonWeightAscending.Pressed += OnButtonWeightAscendingPressed;
		ButtonWeightDescending.Pressed += OnButtonWeightDescendingPressed;

		TextureRectHuman = windowControl.GetNode<TextureRect>("TextureRectHuman");
		TextureRectShip = windowControl.GetNode<TextureRect>("TextureRectShip");

		SpecificTransferDialogue = GetNode<SpecificTransferDialogue>("SpecificTransferDialogue").Init();
		// Hidden at start so IsSpecificTransferDialogueOpen reads false until
		// OpenSpecificTransferDialogue is called.
		SpecificTransferDialogue.Hide();

		Tooltip = GetNode<Tooltip>("Tooltip").Init();

		return this;
	}

	/// <summary>
	/// All eight filter handlers follow this pattern. The toggled argument goes unused because
	/// RefreshSearch reads each button's ButtonPressed itself.
	/// </summary>
	private void OnFilterPlayerInventoryButtonToggled(bool toggled)
	{
		GD.Print("InventoryWindowList->OnFilterPlayerInventoryButtonToggled");

		ButtonPlayerInventory.UpdateVisuals();

		RefreshSearch();
	}

	private void OnFilterShipInventoryButtonToggled(bool toggled)
	{
		GD.Print("InventoryWindowList->OnFilterShipInventoryButtonToggled");

		ButtonShipInventory.UpdateVisuals();

		RefreshSearch();
	}

	private void OnFilterPinnedButtonToggled(bool toggled)
	{
		GD.Print("InventoryWindowList->OnFilterPinnedButtonToggled");

		ButtonPinned.UpdateVisuals();

		RefreshSearch();
	}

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

	private void OnFilterFoodButtonToggled(bool toggled)
	{
		GD.Print("InventoryWindowList->OnFilterFoodButtonToggled");

		ButtonFood.UpdateVisuals();
		
		RefreshSearch();
	}
	
	/// <summary>
	/// After the target changes, the icon and the sorted results are refreshed. The filters
	/// themselves do not change.
	/// </summary>
	private void OnButtonModePressed()
	{
		GD.Print("InventoryWindowList->OnButtonModePressed");
		
		switch (ShipInventorySortTarget)
		{
			case ShipInventorySortTarget.Player: ShipInventorySortTarget = ShipInventorySortTarget.Ship; break;
			case ShipInventorySortTarget.Ship: ShipInventorySortTarget = ShipInventorySortTarget.All; break;
			case ShipInventorySortTarget.All: ShipInventorySortTarget = ShipInventorySortTarget.Player; break;
		}

		RefreshButtonModeTexture();
		
		RefreshSearch();
	}
	
	private void OnButtonAlphabetizePressed()
	{
		GD.Print("InventoryWindowList->OnButtonAlphabetizePressed");
		
		// RefreshSearch reads the new style back through CurrentSortStyle.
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
	/// Clears the query and returns focus to the field so the player can type again at once, then
	/// rebuilds the list with no text filter.
	/// </summary>
	private void OnPressedButtonClearTextEdit()
	{
		SearchTextEdit.Text = "";
		SearchTextEdit.GrabFocus();

		RefreshSearch();
	}




	public void OnButtonClosePressed()
	{
		GD.Print("SpaceshipInventory->OnButtonClosePressed");

		Game.UI.OnPressedBack();
	}

	/// <summary>
	/// Acts only on visible rows, which are the current filtered results. Materials hidden by a
	/// filter are not transferred.
	/// </summary>
	private void OnButtonTakeAllPressed()
	{
		foreach (ShipInventoryMaterialUIElement element in MaterialUIElements)
		{
			if (element.Visible)
			{
				element.OnButtonAllToPlayerPressed();
			}
		}
	}

	/// <summary>
	/// Skips any visible row whose material has a true held status in the player's save data,
	/// looked up by material type name. Only materials that are not held move to the ship.
	/// </summary>
	private void OnButtonStoreAllPressed()
	{
		foreach (ShipInventoryMaterialUIElement element in MaterialUIElements)
		{
			if (element.Visible)
			{
				bool heldStatus = Game.LocalPlayerSaveData.GetSpaceshipInventoryHeldMaterialStatus(element.MaterialTypeName);
				if (heldStatus == false)
				{
					element.OnButtonAllToShipPressed();
				}
			}
		}
	}

	/// <summary>
	/// Builds the union of both inventories. For example, player ids {3,5} and ship ids {5,8} give
	/// {3,5,8}, listed once each in HashSet order, not sorted. OnOpen calls RefreshSearch right
	/// after this, which replaces the list.
	/// </summary>
	private void ShowBothInventories()
	{
		List<short> playerIds = Game.LocalPlayerSnapshot.GetAllMaterialTypeIdsInInventory();
		List<short> shipIds = Game.LocalSpaceship.GetAllMaterialTypeIdsInInventory();

		// Merge, excluding duplicates
		HashSet<short> set = new HashSet<short>(playerIds);
    foreach (short item in shipIds)
        set.Add(item);

    List<short> result = new List<short>(set);

		ShowListOfMaterialIds(result);
	}

	/// <summary>
	/// Updates amounts on the visible rows without filtering again. A row therefore stays listed
	/// even if its amounts change, until the next RefreshSearch.
	/// </summary>
	public static void RefreshAllSearchResults()
	{
		foreach (ShipInventoryMaterialUIElement element in MaterialUIElements)
		{
			if (element.Visible == true)
			{
				element.RefreshAmountsAndButtons();
			}
		}
	}

	public static void RefreshSearch()
	{
		// Trimmed and lower-cased before it is passed to the filter, so surrounding spaces are
		// ignored.
		string searchText = SearchTextEdit.Text.Trim().ToLower();
		
		bool showPlayer = ButtonPlayerInventory.ButtonPressed;
		bool showShip = ButtonShipInventory.ButtonPressed;
		bool showPinned = ButtonPinned.ButtonPressed;
		bool showSolids = ButtonSolid.ButtonPressed;
		bool showLiquids = ButtonLiquid.ButtonPressed;
		bool showGases = ButtonGas.ButtonPressed;
		bool showMechanical = ButtonMechanical.ButtonPressed;
		bool showFood = ButtonFood.ButtonPressed;
		GD.Print("showSolids: " + showSolids + ", showLiquids: " + showLiquids + ", showGases: " + showGases + ", showMechanical: " + showMechanical + ", showFood: " + showFood +
															", showPlayerInventory: " + showPlayer + ", showShipInventory: " + showShip + ", showPinned: " + showPinned);

		List<short> matchingMaterialTypeIds = new List<short>();
		// Treats each index from 0 to BaseMaterialsDict.Count - 1 as a material type id, cast to
		// short.
		for (int i = 0; i < Materials.BaseMaterialsDict.Count; i++)
		{
			bool matchedFilterCriteria = Utils.FilterMaterialTypeId(SearchMode, (short)i, showSolids, showLiquids, showGases, showMechanical, showFood, searchText);
			
			if (matchedFilterCriteria == true) 
			{
				bool containsInPlayerSaveData = Game.LocalPlayerSnapshot.Contains((short)i);
				bool containsInShipSaveData = Game.LocalSpaceship.Contains((short)i);
				
				bool isPinned = PinnedReactions.InputContains((short)i);
				
				// If only Player is on, the material must be in the player inventory. If both are
				// on, it must be in both. For example, a material held only by the ship fails when
				// Player is on.
				bool matchesShareFilter = (!showPlayer || containsInPlayerSaveData) && (!showShip || containsInShipSaveData);
				// If neither inventory toggle is on, the material must be in at least one of the
				// two inventories. A material held by nobody is never listed.
				bool matchesEitherFilter = (!showPlayer && !showShip && (containsInPlayerSaveData || containsInShipSaveData));
				
				bool matchesContentFilter = (showPlayer || showShip) ? matchesShareFilter : matchesEitherFilter; 

				// With Pinned off this always passes. With Pinned on, the material must be among
				// the pinned reaction inputs.
				bool matchesPinnedFilter = (!showPinned || isPinned);

				if (matchesContentFilter == true  && matchesPinnedFilter == true)
				{
					matchingMaterialTypeIds.Add((short)i);
				}
			}
		}

		// Sorts by the profile's style and the current sort target before the rows are filled, so
		// row order is display order.
		ShowListOfMaterialIds(Utils.SortMaterialTypeIds(matchingMaterialTypeIds, CurrentSortStyle, ShipInventorySortTarget));	

		// Deferred to idle time so the scroll reset runs after this call's row changes, not in the
		// middle of them.
		Instance.CallDeferred(nameof(DoScrollToTop));
	}
	
	private void DoScrollToTop()
	{
		ScrollContainer.ScrollVertical = 0;
		ScrollContainer.ScrollHorizontal = 0;
	}
	
	/// <summary>
	/// First shows every held material, sets the localized text, then RefreshSearch narrows and
	/// sorts the list using the current filters.
	/// </summary>
	public override void OnOpen()
	{
		// By default, show everything in both inventories
		ShowBothInventories();

		OnLocalizationChanged();

		RefreshSearch();
	}

	public override void OnClose()
	{

	}

	public override void OnLocalizationChanged()
	{
		// Any mode without its own case gets the material-name-or-formula placeholder.
		string getPlaceholderTextForSearchMode(ReactionSearchMode mode)
		{
			switch (mode)
			{
				case ReactionSearchMode.MaterialOrFormula: return Tr("TAB_GUIDE_ENTER_MATERIAL_NAME_OR_FORMULA");
				case ReactionSearchMode.FormulaOnly: return Tr("TAB_GUIDE_ENTER_MATERIAL_FORMULA");
				case ReactionSearchMode.MaterialOnly: return Tr("TAB_GUIDE_ENTER_MATERIAL_NAME");
			}
			
			return Tr("TAB_GUIDE_ENTER_MATERIAL_NAME_OR_FORMULA");
		}

		LabelEverything.Text = Tr("SPACESHIP_INVENTORY_EVERYTHING");

		Tooltip.OnLocalizationChanged();

		// Includes hidden pooled rows, so rows reused later already show the current language.
		foreach (ShipInventoryMaterialUIElement element in MaterialUIElements)
		{
			element.OnLocalizationChanged();
		}

		SearchTextEdit.PlaceholderText = getPlaceholderTextForSearchMode(SearchMode);
	}

	// Similar to MaterialInventoryPage::ShowListOfMaterials, but this takes a different click action and adds a few things.
	private static void ShowListOfMaterialIds(List<short> materialTypeIds)
	{
		// Hide any existing TableItems in the table
		foreach (ShipInventoryMaterialUIElement item in MaterialUIElements)
		{
			item.Hide();
		}

		// Walks the pool in step with the ids. For example, with 10 pooled rows and 14 ids, rows
		// 0-9 are reused and 4 new rows are created. With 6 ids, rows 0-5 are reused and rows 6-9
		// stay hidden from the loop above.
		int index = 0;
		foreach (short materialTypeId in materialTypeIds)
		{
			// Create a new TableItem if we're at the end and don't have enough					
			ShipInventoryMaterialUIElement element = null;
			if (index < MaterialUIElements.Count)
			{
				element = MaterialUIElements[index];
			}
			else
			{
				element = Prefabs.ShipInventoryMaterialUIElement.Instantiate<ShipInventoryMaterialUIElement>();
				element.Init();
				// New rows are appended both to the container and to the pool, so pool index and
				// on-screen order stay aligned with the sorted ids.
				VBoxContainer.AddChild(element, false, Node.InternalMode.Disabled);
				MaterialUIElements.Add(element);
			}

			// This overload of Show binds the row to the given material id.
			element.Show(materialTypeId);
			index++;
		}
	}
	
	/// <summary>
	/// Tooltip.Hide runs first, so a tooltip lasts only while some hovered control shows it again
	/// this frame. If several checks match, the last Show call in this method is the one that
	/// remains.
	/// </summary>
	public override void Process(float delta)
	{
		// Clear the tooltip at the start of the frame before a higher-priority element might show it
		Tooltip.Hide();

		// The keyboard action moves focus to the search field from anywhere on the page.
		if (Input.IsActionJustPressed("KB_Focus_Search_Text_Box"))
		{
			SearchTextEdit.GrabFocus();
		}

		// The filter buttons are processed even while the transfer dialogue is open. The controls
		// inside the check below are not.
		ButtonPlayerInventory.Process(delta);
		ButtonShipInventory.Process(delta);
		ButtonPinned.Process(delta);
		ButtonSolid.Process(delta);
		ButtonLiquid.Process(delta);
		ButtonGas.Process(delta);
		ButtonMechanical.Process(delta);
		ButtonFood.Process(delta);

		// While the transfer dialogue is visible, no tooltips are shown and the rows are not
		// processed, so the rows do not react beneath the dialogue.
		if (IsSpecificTransferDialogueOpen == false)
		{
			if (ButtonMode.IsHovered())
			{
				switch (ShipInventorySortTarget)
				{
					case ShipInventorySortTarget.Player:							Tooltip.ShowLeftAligned(Tr("HUB_MATERIALS_SORT_BY_PLAYER"), 350); break;
					case ShipInventorySortTarget.Ship:								Tooltip.ShowLeftAligned(Tr("HUB_MATERIALS_SORT_BY_SPACESHIP"), 350); break;
					case ShipInventorySortTarget.All:									Tooltip.ShowLeftAligned(Tr("HUB_MATERIALS_SORT_BY_BOTH_PLAYER_AND_SPACESHIP"), 350); break;
				}
			}

			if (ButtonAlphabetize.IsHovered()) { Tooltip.ShowLeftAligned(Tr("HUB_MATERIALS_SORT_ALPHABETICAL"), 350); }
			if (ButtonSizeAscending.IsHovered()) { Tooltip.ShowLeftAligned(Tr("HUB_MATERIALS_SORT_COUNT_ASCENDING"), 350); }
			if (ButtonSizeDescending.IsHovered()) { Tooltip.ShowLeftAligned(Tr("HUB_MATERIALS_SORT_COUNT_DESCENDING"), 350); }
			if (ButtonWeightAscending.IsHovered()) { Tooltip.ShowLeftAligned(Tr("HUB_MATERIALS_SORT_WEIGHT_ASCENDING"), 350); }
			if (ButtonWeightDescending.IsHovered()) { Tooltip.ShowLeftAligned(Tr("HUB_MATERIALS_SORT_WEIGHT_DESCENDING"), 350); }		
			
			if (ButtonTakeAll.IsHovered())
			{
				Tooltip.Show(Tr("SPACESHIP_INVENTORY_TRANSFER_ALL_TO_PLAYER"));
			}
			
			if (ButtonStoreAll.IsHovered())
			{
				Tooltip.Show(Tr("SPACESHIP_INVENTORY_TRANSFER_ALL_TO_SHIP"));
			}

			if (Utils.IsHovered(TextureRectHuman))
			{
				Tooltip.Show(Tr("SPACESHIP_INVENTORY_PLAYER_AMOUNTS"));
			}

			if (Utils.IsHovered(TextureRectShip))
			{
				Tooltip.Show(Tr("SPACESHIP_INVENTORY_SHIP_AMOUNTS"));
			}


			if (ButtonClearTextEdit.IsHovered())
			{
				Tooltip.Show(Tr("TOOLTIP_CLEAR_SEARCH"));
			}

			// Processes every pooled row, including hidden ones.
			foreach (ShipInventoryMaterialUIElement element in MaterialUIElements)
			{
				element.Process(delta);
			}
		}
	}
}
