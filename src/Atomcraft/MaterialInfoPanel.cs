/*
 * A Godot control that shows one selected material: its name, the reactions that use it or make
 * it, and icons with hover tooltips for phase changes, mining results, sources, an inventory
 * toggle and tracking. Init must run first: it looks up the child nodes, wires the signals, builds
 * a fixed pool of reaction rows for each list and then calls Clear. SetBaseMaterial and Clear
 * change the static material and id, and every toggle handler also calls Refresh, which rebuilds
 * the rows and icon visibility from that state. Process passes frame time to the rows, shows at
 * most one tooltip and returns true when it did.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft;
public partial class MaterialInfoPanel : Control
{
	ScrollContainer ScrollContainerInput;
	ScrollContainer ScrollContainerOutput;
	VBoxContainer ReactionsVBoxInput;
	VBoxContainer ReactionsVBoxOutput;
	Control Reactions;
	LocalizedLabel LabelTitle;
	LocalizedLabel LabelDetails;
	LocalizedLabel LabelInput;
	LocalizedLabel LabelOutput;
	CheckButton CheckButtonInputOutput;
	FilterButton ButtonBlender;
	FilterButton ButtonElectrolysis;
	TextureButton TextureButtonTrackMaterial;
	TextureRect TextureRectPhaseChange;
	TextureRect TextureRectMinesInto;
	TextureRect TextureRectSources;
	TextureRect TextureRectIsInInventory;
	Button ButtonIsInInventory;
	/// <summary>
	/// Both textures are loaded when the panel is constructed; the inventory button handler and
	/// OnOpen choose between them from the saved ShowIsInInventory flag.
	/// </summary>
	Texture2D UI_Toggle_BG_Off = GD.Load<Texture2D>("res://Art/UI/material_guide_inventory_off.png");
	Texture2D UI_Toggle_BG_On = GD.Load<Texture2D>("res://Art/UI/material_guide_inventory_on.png");
	Button ButtonBack;
	/// <summary>
	/// Holds the rows of both lists, interleaved input then output, so 100 entries after Init; it
	/// is used to hide and relocalize every row, while filling goes through each vbox's children by
	/// index.
	/// </summary>
	List<ReactionTypeUIElement> ReactionTypeUIElements = new();
	/// <summary>
	/// Rebuilt by each Refresh that has a material, holding distinct localized names; it stays null
	/// until the first such Refresh, which ShouldShowSourcesIcon checks.
	/// </summary>
	List<string> SourceMaterialTypeNamesForTooltip;

	/// <summary>
	/// Each list can display at most this many reactions; with 60 matching reactions only the first
	/// 50 get a row and the rest are dropped.
	/// </summary>
	const int MAX_REACTION_TYPE_UI_ELEMENTS = 50; // should be enough for most materials
	/// <summary>
	/// Static, like CurrentMaterialTypeId, so the selection is shared by every MaterialInfoPanel
	/// instance; null here means nothing is selected.
	/// </summary>
	static BaseMaterial BaseMaterial; // Disambiguate from Godot.Material
	public static short CurrentMaterialTypeId { get; private set; }

	public void SetButtonBackVisibility(bool visible)
	{
		ButtonBack.Visible = visible;
	}

	public MaterialInfoPanel Init()
	{
		// When no material is set, Refresh calls OnLocalizationChanged on this label instead of
		// giving it a material name.
		LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init("TAB_GUIDE_INTRO");

		ButtonBack = GetNode<Button>("ButtonBack");
		ButtonBack.Pressed += OnButtonBackPressed;
		ButtonBack.Visible = false;

		Reactions = GetNode<Control>("Reactions");
		var filterToggles = GetNode<Control>("FilterToggles");
		ButtonBlender = filterToggles.GetNode<FilterButton>("ButtonBlender").Init("HUB_MATERIALS_FILTER_BLENDER");
		ButtonElectrolysis = filterToggles.GetNode<FilterButton>("ButtonElectrolysis").Init("HUB_MATERIALS_FILTER_ELECTROLYSIS");
		ButtonBlender.Toggled += OnButtonBlenderToggled;
		ButtonElectrolysis.Toggled += OnButtonElectrolysisToggled;

		var infoIcons = GetNode<HBoxContainer>("InfoIcons");
		TextureRectPhaseChange = infoIcons.GetNode<TextureRect>("TextureRectPhaseChange");
		TextureRectPhaseChange.Hide();
		TextureRectMinesInto = infoIcons.GetNode<TextureRect>("TextureRectMinesInto");
		TextureRectMinesInto.Hide();
		TextureRectSources = infoIcons.GetNode<TextureRect>("TextureRectSources");
		TextureRectSources.Hide();
		TextureRectIsInInventory = infoIcons.GetNode<TextureRect>("TextureRectIsInInventory");
		ButtonIsInInventory = TextureRectIsInInventory.GetNode<Button>("Button");
		// Without save data the press does nothing, so the flag and the texture stay unchanged.
		ButtonIsInInventory.Pressed += () =>
		{
			if (Game.LocalPlayerSaveData != null)
			{
				Game.LocalPlayerSaveData.ShowIsInInventory = !Game.LocalPlayerSaveData.ShowIsInInventory;
				TextureRectIsInInventory.Texture = Game.LocalPlayerSaveData.ShowIsInInventory ? UI_Toggle_BG_On : UI_Toggle_BG_Off;
			}
		};
		TextureButtonTrackMaterial = infoIcons.GetNode<TextureButton>("TextureButtonTrackMaterial");
		TextureButtonTrackMaterial.Pressed += OnTextureButtonTrackMaterialPressed;
		TextureButtonTrackMaterial.Visible = false;

		ScrollContainerInput = Reactions.GetNode<ScrollContainer>("ScrollContainerInput");
		ScrollContainerOutput = Reactions.GetNode<ScrollContainer>("ScrollContainerOutput");
		ReactionsVBoxInput = ScrollContainerInput.GetNode<VBoxContainer>("VBoxContainer");
		ReactionsVBoxOutput = ScrollContainerOutput.GetNode<VBoxContainer>("VBoxContainer");
		LabelInput = Reactions.GetNode<LocalizedLabel>("LabelInput").Init("TAB_GUIDE_INPUT");
		LabelOutput = Reactions.GetNode<LocalizedLabel>("LabelOutput").Init("TAB_GUIDE_OUTPUT");
		CheckButtonInputOutput = Reactions.GetNode<CheckButton>("CheckButtonInputOutput");
		CheckButtonInputOutput.Toggled += OnInputOutputButtonToggled;
		// Applies the starting check state so only one scroll container is visible; the Refresh
		// this triggers runs before the row pool exists, so its row loops have nothing to touch.
		OnInputOutputButtonToggled(CheckButtonInputOutput.ButtonPressed);

		// Create a bunch of ReactionTypeUIElements
		for (var i = 0; i < MAX_REACTION_TYPE_UI_ELEMENTS; i++)
		{
			var reactionTypeUIElement = Prefabs.ReactionTypeUIElement.Instantiate<ReactionTypeUIElement>();
			reactionTypeUIElement.Init(isPinnedReactionTypeUIElement: false);
			ReactionsVBoxInput.AddChild(reactionTypeUIElement);
			ReactionTypeUIElements.Add(reactionTypeUIElement);

			reactionTypeUIElement = Prefabs.ReactionTypeUIElement.Instantiate<ReactionTypeUIElement>();
			reactionTypeUIElement.Init(isPinnedReactionTypeUIElement: false);
			ReactionsVBoxOutput.AddChild(reactionTypeUIElement);
			ReactionTypeUIElements.Add(reactionTypeUIElement);
		}
		// Resets the selection and hides every freshly made row.
		Clear();
		return this;
	}

	/// <summary>
	/// Does the same as SetInputOutputMode(true).
	/// </summary>
	public void SetToShowOutputMode() {
		CheckButtonInputOutput.ButtonPressed = true;
		OnInputOutputButtonToggled(true);
	}

	void OnTextureButtonTrackMaterialPressed()
	{
		GD.Print("MaterialInfoPanel: OnTextureButtonTrackMaterialPressed: CurrentMaterialTypeId = " + CurrentMaterialTypeId);
		Gameplay.PinnedReactions.SetTrackedMaterialTypeId(CurrentMaterialTypeId);
	}

	public void OnLocalizationChanged()
	{
		LabelTitle.OnLocalizationChanged();
		LabelInput.OnLocalizationChanged();
		LabelOutput.OnLocalizationChanged();
		foreach (var reactionTypeUIElement in ReactionTypeUIElements)
		{
			reactionTypeUIElement.OnLocalizationChanged();
		}
	}

	public void OnOpen()
	{
		TextureRectIsInInventory.Texture = (Game.LocalPlayerSaveData != null && Game.LocalPlayerSaveData.ShowIsInInventory) ? UI_Toggle_BG_On : UI_Toggle_BG_Off;
	}

	public void Clear()
	{
		BaseMaterial = null;
		// -1 marks "no material"; Refresh hides the track button for it.
		CurrentMaterialTypeId = -1;
		Refresh();
	}

	/// <summary>
	/// pressed means output mode: only the output list is shown; unpressed shows only the input
	/// list.
	/// </summary>
	void OnInputOutputButtonToggled(bool pressed)
	{
		if (pressed)
		{
			ScrollContainerInput.Hide();
			ScrollContainerOutput.Show();
		}
		else
		{
			ScrollContainerInput.Show();
			ScrollContainerOutput.Hide();
		}
		Refresh();
	}

	void OnButtonBlenderToggled(bool pressed)
	{
		ButtonBlender.UpdateVisuals();
		Refresh();
	}

	void OnButtonElectrolysisToggled(bool pressed)
	{
		ButtonElectrolysis.UpdateVisuals();
		Refresh();
	}

	void OnButtonBackPressed()
	{
		GuideWindow.GoBackInHistory();
	}

	public void SetInputOutputMode(bool outputMode)
	{
		CheckButtonInputOutput.ButtonPressed = outputMode;
		OnInputOutputButtonToggled(outputMode);
	}

	/// <summary>
	/// The id is kept apart from the material object because tracking and the track button use the
	/// id alone.
	/// </summary>
	public void SetBaseMaterial(short materialId, BaseMaterial baseMaterial)
	{
		CurrentMaterialTypeId = materialId;
		BaseMaterial = baseMaterial;
		Refresh();
	}

	bool ShouldShowPhaseChangeIcon()
	{
		// Shown when the material has at least one phase transition.
		if (BaseMaterial == null) return false;
		return BaseMaterial.Condensation != null || BaseMaterial.Evaporation != null;
	}

	bool ShouldShowMinesIntoIcon()
	{
		// The icon appears if either field is set; GetMaterialMinesIntoText prefers the drop table
		// when both are.
		if (BaseMaterial == null) return false;

		return BaseMaterial.MinesInto != null || BaseMaterial.DropTable != null;
	}

	bool ShouldShowSourcesIcon()
	{
		// True only when the last Refresh found at least one named source and GetSources still
		// returns entries.
		if (SourceMaterialTypeNamesForTooltip == null) return false;
		if (SourceMaterialTypeNamesForTooltip.Count == 0) return false;

		var sources = Materials.GetSources(BaseMaterial.MaterialTypeId);
		return sources != null && sources.Count > 0;
	}

	/// <summary>
	/// Builds one line per transition, condensation first, shaped "@ temperature: name (formula)";
	/// a transition whose target material cannot be found adds nothing, so the result can be empty
	/// and Process then shows no tooltip.
	/// </summary>
	string GetMaterialPhaseChangeText()
	{
		if (BaseMaterial == null) return "";

		string text = "";

		if (BaseMaterial.Condensation != null)
		{
			var otherMaterial = Materials.TryGetBaseMaterial(BaseMaterial.Condensation.TargetMaterialTypeId);
			var temperatureValue = BaseMaterial.Condensation.Temperature;
			var temperature = new Temperature(temperatureValue);
			
			if (otherMaterial != null)
			{
				text += $"@ {temperature}: {otherMaterial.GetLocalizedNameWithBackup()} ({Utils.ReplaceDigitsWithSubscript(otherMaterial.Formula)})\n";
			}
		}

		if (BaseMaterial.Evaporation != null)
		{
			var otherMaterial = Materials.TryGetBaseMaterial(BaseMaterial.Evaporation.TargetMaterialTypeId);
			var temperatureValue = BaseMaterial.Evaporation.Temperature;
			var temperature = new Temperature(temperatureValue);
			
			if (otherMaterial != null)
			{
				text += $"@ {temperature}: {otherMaterial.GetLocalizedNameWithBackup()} ({Utils.ReplaceDigitsWithSubscript(otherMaterial.Formula)})\n";
			}
		}

		return text;
	}

	/// <summary>
	/// Returns a heading plus one line per weighted drop, or a heading plus a single material for
	/// MinesInto, or an empty string with an error log when neither is set.
	/// </summary>
	string GetMaterialMinesIntoText()
	{
		if (BaseMaterial == null) {GD.PrintErr("MaterialInfoPanel: GetMaterialMinesIntoText: BaseMaterial is null"); return "";}

		string text = "";
		
		// Handle drop table materials
		if (BaseMaterial.DropTable != null)
		{
			text += "\n" + Tr("MATERIAL_INFO_MINES_INTO") + "\n";
			
			// Calculate total weight for percentage calculations
			var dropTable = BaseMaterial.MaterialType.DropRates;
			int totalWeight = 0;
			foreach (var entry in dropTable)
			{
				int weight = entry.Value;
				totalWeight += weight;
			}
			
			// Display each possible drop material with its percentage
			foreach (var entry in dropTable)
			{
				string materialKey = entry.Key;
				int weight = entry.Value;
				// Each entry's share of the summed weights: weights 3 and 1 give 75% and 25%; the
				// "0.##" format keeps at most two decimals, so 1 of 3 prints 33.33%.
				float percentage = (float)weight / totalWeight * 100.0f;
				
				// A key that does not resolve to a material is printed as the raw key.
				BaseMaterial dropMaterial = Utils.ToMaterial(materialKey);
				if (dropMaterial != null)
				{
					text += $"- {dropMaterial.GetLocalizedNameWithBackup()} ({Utils.ReplaceDigitsWithSubscript(dropMaterial.Formula)}): {percentage:0.##}%\n";
				}
				else
				{
					text += $"- {materialKey}: {percentage:0.##}%\n";
				}
			}
		}
		else if (BaseMaterial.MinesInto != null)
		{
			var otherMaterial = Materials.TryGetBaseMaterial((short)BaseMaterial.MinesInto);
			if (otherMaterial != null) {
				var otherMaterialFormula = Utils.ReplaceDigitsWithSubscript(otherMaterial.Formula);
				// The formula in parentheses is left out when the material has none.
				var formulaText = !String.IsNullOrEmpty(otherMaterialFormula) ? $" ({otherMaterialFormula})" : "";
				text += $"{Tr("MATERIAL_INFO_MINES_INTO")}\n {otherMaterial.GetLocalizedNameWithBackup()}{formulaText} \n";
			}
		}
		else 
		{
			GD.PrintErr("MaterialInfoPanel: GetMaterialMinesIntoText: BaseMaterial has neither MinesInto nor DropTable");
		}
		
		return text;
	}

	/// <summary>
	/// With no material, Refresh only hides the rows and resets the title; otherwise it sets the
	/// title, gathers source names, fills both lists, updates icon visibility and the track eye,
	/// then schedules a scroll reset.
	/// </summary>
	public void Refresh()
	{
		if (BaseMaterial == null)
		{
			foreach (var reactionTypeUIElement in ReactionTypeUIElements)
			{
				reactionTypeUIElement.Clear();
				reactionTypeUIElement.Hide();
			}
			LabelTitle.OnLocalizationChanged();
			
			return;
		}

		LabelTitle.Text = BaseMaterial.GetLocalizedNameWithBackup();

		// Every row is hidden first so rows left over from a previous material with more reactions
		// do not stay visible.
		foreach (var reactionTypeUIElement in ReactionTypeUIElements)
		{
			reactionTypeUIElement.Clear();
			reactionTypeUIElement.Hide();
		}

		// Populate SourceMaterialTypeNamesForTooltip
		SourceMaterialTypeNamesForTooltip = new List<string>();
		// Source id 0 is skipped, and sources that share a localized name are listed once.
		Materials.GetSources(BaseMaterial.MaterialTypeId)?.ForEach((sourceMaterialTypeId) =>
		{
			if (sourceMaterialTypeId == 0)
			{
				return;
			}
			var sourceMaterial = Materials.TryGetBaseMaterial(sourceMaterialTypeId);
			var sourceMaterialName = sourceMaterial?.GetLocalizedNameWithBackup();
			if (sourceMaterialName != null && !SourceMaterialTypeNamesForTooltip.Contains(sourceMaterialName))
			{
				SourceMaterialTypeNamesForTooltip.Add(sourceMaterialName);
			}
		});

		// Fills rows in order from child 0 and stops at the child count; rows past the end of the
		// list stay hidden from the loop above.
		void SetReactionsInVBoxFromList(VBoxContainer vbox, List<ReactionType> reactionTypes)
		{
			// Set each reaction in the vbox
			int childCount = vbox.GetChildCount();
			var i = 0;
			foreach (var reactionType in reactionTypes)
			{
				if (i >= childCount)
				{
					return;
				}
				var reactionTypeUIElement = (ReactionTypeUIElement)vbox.GetChild(i++);
				reactionTypeUIElement.SetReactionType(reactionType);
				reactionTypeUIElement.Show();
			}
		}

		// Get input and output reaction types from the current material type
		var inputReactionTypes = new List<ReactionType>();
		var outputReactionTypes = new List<ReactionType>();
		// Formula lookups run only for a non-empty formula, so materials without one are matched
		// only by name.
		if (BaseMaterial.Formula != null && BaseMaterial.Formula != "")
		{
			inputReactionTypes = ReactionTypes.GetByInputFormula(BaseMaterial.Formula);
			outputReactionTypes = ReactionTypes.GetByOutputFormula(BaseMaterial.Formula);
		}
		var inputReactionTypesByName = ReactionTypes.GetByInputMaterialTypeId(BaseMaterial.Name);
		var outputReactionTypesByName = ReactionTypes.GetByOutputMaterialTypeId(BaseMaterial.Name);
		var inputReactionTypesByLocalizedName = ReactionTypes.GetByInputMaterialTypeId(BaseMaterial.GetLocalizedNameWithBackup());
		var outputReactionTypesByLocalizedName = ReactionTypes.GetByOutputMaterialTypeId(BaseMaterial.GetLocalizedNameWithBackup());

		// Merges matches by formula, then internal name, then localized name, in that order,
		// skipping any reaction already in the list, so a reaction found by several lookups shows
		// once.
		var combinedInputReactionTypes = new List<ReactionType>(inputReactionTypes);
		foreach (var reactionType in inputReactionTypesByName)
		{
			if (!combinedInputReactionTypes.Contains(reactionType))
				combinedInputReactionTypes.Add(reactionType);
		}
		foreach (var reactionType in inputReactionTypesByLocalizedName)
		{
			if (!combinedInputReactionTypes.Contains(reactionType))
				combinedInputReactionTypes.Add(reactionType);
		}
		var combinedOutputReactionTypes = new List<ReactionType>(outputReactionTypes);
		foreach (var reactionType in outputReactionTypesByName)
		{
			if (!combinedOutputReactionTypes.Contains(reactionType))
				combinedOutputReactionTypes.Add(reactionType);
		}
		foreach (var reactionType in outputReactionTypesByLocalizedName)
		{
			if (!combinedOutputReactionTypes.Contains(reactionType))
				combinedOutputReactionTypes.Add(reactionType);
		}

		SetReactionsInVBoxFromList(ReactionsVBoxInput, combinedInputReactionTypes);
		SetReactionsInVBoxFromList(ReactionsVBoxOutput, combinedOutputReactionTypes);

		TextureRectPhaseChange.Visible = ShouldShowPhaseChangeIcon();
		TextureRectMinesInto.Visible = ShouldShowMinesIntoIcon();
		TextureRectSources.Visible = ShouldShowSourcesIcon();
		// The eye icon reflects whether PinnedReactions currently tracks this id.
		TextureButtonTrackMaterial.Visible = CurrentMaterialTypeId != -1;
		if (Gameplay.PinnedReactions.IsTracked(CurrentMaterialTypeId))
		{
			TextureButtonTrackMaterial.TextureNormal = Textures.TextureEyeOn;
		}
		else
		{
			TextureButtonTrackMaterial.TextureNormal = Textures.TextureEyeOff;
		}

		// Scroll to top the next frame
		CallDeferred(nameof(DoScrollToTop));
	}

	void DoScrollToTop()
	{
		ScrollContainerInput.ScrollVertical = 0;
		ScrollContainerInput.ScrollHorizontal = 0;
		ScrollContainerOutput.ScrollVertical = 0;
		ScrollContainerOutput.ScrollHorizontal = 0;
	}

	/// <summary>
	/// Every row in both vboxes gets the frame time, hidden ones too. The track button's tooltip
	/// wins; otherwise only the first visible icon in the else-if order is checked, so a hovered
	/// phase icon with empty text returns false without trying the others.
	/// </summary>
	public bool Process(float delta)
	{
		foreach (var child in ReactionsVBoxInput.GetChildren())
		{
			if (child is ReactionTypeUIElement reactionTypeUIElement)
			{
				reactionTypeUIElement.Process(delta);
			}
		}
		foreach (var child in ReactionsVBoxOutput.GetChildren())
		{
			if (child is ReactionTypeUIElement reactionTypeUIElement)
			{
				reactionTypeUIElement.Process(delta);
			}
		}

		if (TextureButtonTrackMaterial.Visible && TextureButtonTrackMaterial.IsHovered())
		{
			Gameplay.Tooltip.Show(Tr("MATERIAL_INFO_TRACK_MATERIAL"), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
			return true;
		}
		
		if (TextureRectPhaseChange.Visible && Utils.IsHovered(TextureRectPhaseChange))
		{
			var text = GetMaterialPhaseChangeText();
			if (text != "")
			{
				Gameplay.Tooltip.Show(text, GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
				return true;
			}
		}
		else if (TextureRectMinesInto.Visible && Utils.IsHovered(TextureRectMinesInto))
		{
			var text = GetMaterialMinesIntoText();
			if (text != "")
			{
				Gameplay.Tooltip.Show(text, GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
				return true;
			}
		}
		else if (TextureRectSources.Visible && Utils.IsHovered(TextureRectSources))
		{
			if (SourceMaterialTypeNamesForTooltip.Count > 0)
			{
				// Yields a heading followed by one "- name" line per source, e.g. heading, "- A",
				// "- B".
				var text = Tr("MATERIAL_INFO_SOURCES") + "\n- " + String.Join("\n- ", SourceMaterialTypeNamesForTooltip);
				Gameplay.Tooltip.Show(text, GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
				return true;
			}
		}
		else if (TextureRectIsInInventory.Visible && Utils.IsHovered(TextureRectIsInInventory))
        {
            // This tooltip is shown whenever the icon is hovered, whatever the flag's state.
            Gameplay.Tooltip.Show(Tr("MATERIAL_IS_IN_INVENTORY"), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
            return true;
        }
        return false;
	}
}
