/*
 * Shows one reaction type as a row of formula slots. Init looks up fixed pools of input, output
 * and catalyst FormulaUIElement nodes once. SetReactionType then fills the first slots of each
 * pool from the reaction's material lists, hides the rest, and updates the temperature label,
 * electrolysis icon and pin/eye icons. Init must run before any other member, since all of them
 * read the nodes and textures it fetches. The pin button writes to the shared
 * Gameplay.PinnedReactions and redraws from it, and Process forwards the frame time to every slot.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Godot;

namespace Atomcraft;

public partial class ReactionTypeUIElement : Control {
	/// <summary>
	/// Init fetches children suffixed 0 through cap minus one, so each cap must not exceed the
	/// number of matching nodes under HBoxContainer.
	/// </summary>
	private const int MAX_INPUT_FORMULA_UI_ELEMENTS = 7;
	private const int MAX_OUTPUT_FORMULA_UI_ELEMENTS = 7;
	private const int MAX_CATALYST_FORMULA_UI_ELEMENTS = 1;

	/// <summary>
	/// Index i holds the node whose name ends in i, so SetReactionType fills slots left to right.
	/// </summary>
	private List<FormulaUIElement> InputFormulaUIElements = new List<FormulaUIElement>();
	private List<FormulaUIElement> OutputFormulaUIElements = new List<FormulaUIElement>();
	private List<FormulaUIElement> CatalystFormulaUIElements = new List<FormulaUIElement>();

	private LocalizedLabel LabelTemperature;
	private Button Button;

	TextureButton TextureButtonPin;
	TextureButton TextureButtonEye;
	Texture2D TexturePinOff;
	Texture2D TexturePinOn;
	Texture2D TextureEyeOff;
	Texture2D TextureEyeOn;

	UIElectrolysisIcon TextureElectrolysis;

	public ReactionType ReactionType { get; private set; }
	bool IsPinnedReactionTypeUIElement = false;

	public ReactionTypeUIElement Init(bool isPinnedReactionTypeUIElement = false) {
		// CacheMode.Reuse lets every row that calls Init share one loaded copy of each icon
		// texture.
		TexturePinOff = ResourceLoader.Load<Texture2D>("res://Art/icon_pin_off.png", null, ResourceLoader.CacheMode.Reuse);
		TexturePinOn = ResourceLoader.Load<Texture2D>("res://Art/icon_pin_on.png", null, ResourceLoader.CacheMode.Reuse);
		TextureEyeOff = ResourceLoader.Load<Texture2D>("res://Art/icon_eye_off.png", null, ResourceLoader.CacheMode.Reuse);
		TextureEyeOn = ResourceLoader.Load<Texture2D>("res://Art/icon_eye_on.png", null, ResourceLoader.CacheMode.Reuse);
		IsPinnedReactionTypeUIElement = isPinnedReactionTypeUIElement;
		HBoxContainer HBoxContainer = GetNode<HBoxContainer>("HBoxContainer");

		// Initialize formula UI elements
		for (int i = 0; i < MAX_INPUT_FORMULA_UI_ELEMENTS; i++) {
			FormulaUIElement formulaElem = HBoxContainer.GetNode<FormulaUIElement>($"FormulaUIElement_Input_{i}");
			formulaElem.Init();
			InputFormulaUIElements.Add(formulaElem);
		}
		for (int i = 0; i < MAX_OUTPUT_FORMULA_UI_ELEMENTS; i++) {
			FormulaUIElement formulaElem = HBoxContainer.GetNode<FormulaUIElement>($"FormulaUIElement_Output_{i}");
			formulaElem.Init();
			OutputFormulaUIElements.Add(formulaElem);
		}
		for (int i = 0; i < MAX_CATALYST_FORMULA_UI_ELEMENTS; i++) {
			FormulaUIElement formulaElem = HBoxContainer.GetNode<FormulaUIElement>($"FormulaUIElement_Catalyst_{i}");
			formulaElem.Init();
			CatalystFormulaUIElements.Add(formulaElem);
		}

		// Get nodes
		LabelTemperature = HBoxContainer.GetNode<LocalizedLabel>("LabelTemperature").Init("");
		TextureButtonPin = HBoxContainer.GetNode<TextureButton>("TextureButtonPin");
		// Init is meant to run once per instance, because a second call would subscribe this
		// handler again and append a second set of slots to each list.
		TextureButtonPin.Pressed += OnPressed_Button_Pin;
		TextureButtonEye = HBoxContainer.GetNode<TextureButton>("TextureButtonEye");
		// RefreshIcons only swaps this button's texture, so its visibility stays as set here.
		TextureButtonEye.Visible = false;
		TextureElectrolysis = HBoxContainer.GetNode<UIElectrolysisIcon>("TextureElectrolysis").Init();

		return this;
	}

	// --------------------------------
	// Callbacks
	// --------------------------------

	public void OnLocalizationChanged() {
		LabelTemperature.OnLocalizationChanged();
	}

	void OnPressed_Button_Pin() {
		Gameplay.PinnedReactions.SetPinnedReactionType(ReactionType);
		// The pin icon is derived from the shared pinned state rather than toggled locally, so it
		// matches whatever SetPinnedReactionType recorded.
		RefreshIcons();
	}



	private void RefreshIcons() {
		TextureButtonPin.TextureNormal = Gameplay.PinnedReactions.IsPinned(ReactionType) ? TexturePinOn : TexturePinOff;
		TextureButtonEye.TextureNormal = IsTracked ? TextureEyeOn : TextureEyeOff;
	}

	public bool IsTracked { get; private set; }
	public void SetIsTracked(bool isTracked) {
		IsTracked = isTracked;
		RefreshIcons();
	}

	// --------------------------------
	// Setter
	// --------------------------------

	public void SetReactionType(ReactionType reactionType) {
		this.ReactionType = reactionType;

		// Update formula UI elements
		// Inputs
		int index = 0;
		// Each (name, amount) pair fills the next slot. For example, 3 inputs fill slots 0 to 2,
		// and the loop below hides 3 to 6. With 9 inputs, slots 0 to 6 fill, an error is printed
		// at the eighth pair, and the last two are not shown.
		foreach ((string inputMat, int inputAmount) in ReactionType.Inputs) {
			// Convert material name to material type id
			short matId = Materials.ToMaterialTypeId(inputMat);

			// Update formula UI element
			if (index >= InputFormulaUIElements.Count) {
				GD.PrintErr($"Not enough InputFormulaUIElements to display all inputs for reaction type: {ReactionType.Name}");
				break;
			}
			FormulaUIElement uiElem = InputFormulaUIElements[index];
			uiElem.SetBaseMaterial(matId, inputAmount);
			uiElem.Show();
			index++;
		}
		// Hide remaining formula UI elements
		while (index < InputFormulaUIElements.Count) {
			InputFormulaUIElements[index].Hide();
			index++;
		}
		// Outputs
		index = 0;
		foreach ((string outputMat, int outputAmount) in ReactionType.Outputs) {
			// Convert material name to material type id
			short matId = Materials.ToMaterialTypeId(outputMat);

			// Update formula UI element
			if (index >= OutputFormulaUIElements.Count) {
				GD.PrintErr($"Not enough OutputFormulaUIElements to display all {OutputFormulaUIElements.Count} outputs for reaction type: {ReactionType.Name} current index: {index}");
				break;
			}
			FormulaUIElement uiElem = OutputFormulaUIElements[index];
			uiElem.SetBaseMaterial(matId, outputAmount);
			uiElem.Show();
			index++;
		}
		// Hide remaining formula UI elements
		while (index < OutputFormulaUIElements.Count) {
			OutputFormulaUIElements[index].Hide();
			index++;
		}

		// Temperature
		if (ReactionType.Temperature.HasValue && ReactionType.Temperature.Value > 0) {
			short maxTemp = ReactionType.Temperature.Value;
			Temperature temp = new Temperature(maxTemp);
			LabelTemperature.Text = $" @{temp}";
			LabelTemperature.Show();
		} else {
			LabelTemperature.Hide();
		}

		// Electrolysis
		TextureElectrolysis.Visible = ReactionType.Electrolysis;

		// Catalysts
		index = 0;
		// The catalyst pool has a single slot, so only the first catalyst is displayed and a
		// second one logs an error.
		foreach ((string catalystMat, int catalystAmount) in ReactionType.Catalysts) {
			// Convert material name to material type id
			short matId = Materials.ToMaterialTypeId(catalystMat);

			// Update formula UI element
			if (index >= CatalystFormulaUIElements.Count) {
				GD.PrintErr($"Not enough CatalystFormulaUIElements to display all catalysts for reaction type: {ReactionType.Name}");
				break;
			}
			FormulaUIElement uiElem = CatalystFormulaUIElements[index];
			uiElem.SetBaseMaterial(matId, catalystAmount);
			uiElem.Show();
			index++;
		}
		// Hide remaining formula UI elements
		while (index < CatalystFormulaUIElements.Count) {
			CatalystFormulaUIElements[index].Hide();
			index++;
		}

		// The player's save data is rechecked on every call, so the button appears once the
		// ReactionPin upgrade is owned and the row is next set.
		TextureButtonPin.Visible = Game.LocalPlayerSaveData.HasUpgrade("ReactionPin");
		RefreshIcons();
	}

	public void Clear() {
		// Only the reference is dropped; slots, label and icons keep showing the last reaction
		// until SetReactionType runs again.
		this.ReactionType = null;
	}

	public void Process(float elapsed) {
		// Hidden slots are processed too, since every slot in each pool is visited regardless of
		// visibility.
		foreach (FormulaUIElement formulaElem in InputFormulaUIElements) {
			formulaElem.Process(elapsed);
		}
		foreach (FormulaUIElement formulaElem in OutputFormulaUIElements) {
			formulaElem.Process(elapsed);
		}
		foreach (FormulaUIElement formulaElem in CatalystFormulaUIElements) {
			formulaElem.Process(elapsed);
		}
	}
}
