/*
 * Builds the text for a HUD hover panel that has a name label and an optional description label.
 * Init must run before any other method, because it creates the string builder and looks up both
 * child labels. Each Show method then rewrites the name text and its tint for one kind of slot or
 * tool. Most of them finish by clearing and hiding the description, so text from an earlier
 * blueprint does not linger. Material names and details come from GetDisplayString, whose second
 * line changes with the current vision mode. The electrolyzer and laser show charge status instead
 * of a material until the charge fraction reaches 1.
 */
namespace Atomcraft;

using Godot;
using System;
using System.Text;

public partial class MaterialLabel : Control {
	/// <summary>
	/// Shared by the electrolyzer and laser methods, which clear it before each use so text does
	/// not pile up across frames.
	/// </summary>
	StringBuilder DisplayStringBuilder;

	LocalizedLabel LabelName;
	LocalizedLabel LabelDescription;

	public MaterialLabel Init() {
		DisplayStringBuilder = new StringBuilder();
		LabelName = GetNode<LocalizedLabel>("Label").Init("");
		// GetNodeOrNull with ?. leaves LabelDescription null when the scene has no such child, and
		// the null checks below rely on that.
		LabelDescription = GetNodeOrNull<LocalizedLabel>("LabelDescription")?.Init("");
		LabelName.Text = "";
		if (LabelDescription != null) LabelDescription.Text = "";
		return this;
	}

	public void OnLocalizationChanged() {
		LabelName.OnLocalizationChanged();
		if (LabelDescription != null) LabelDescription.OnLocalizationChanged();
	}

	/// <summary>
	/// Does nothing when there is no description node; otherwise it empties the text, restores a
	/// white tint and hides the label.
	/// </summary>
	void ResetAndHideDescription() {
		if (LabelDescription != null) {
			LabelDescription.Text = "";
			LabelDescription.Modulate = Colors.White;
			LabelDescription.Visible = false;
		}
	}

	/// <summary>
	/// Shows the given string exactly as passed, in white, with no description.
	/// </summary>
	public void ShowStringForHoveredActor(string displayString, Vector2? possibleTilePos = null) {
		LabelName.Text = displayString;
		LabelName.Modulate = Colors.White;
		ResetAndHideDescription();
	}
	/// <summary>
	/// Only blueprint slots fill the description. An empty slot, or one whose blueprint lookup
	/// returns null, clears the name and hides the description.
	/// </summary>
	public void ShowStringForBlueprintSlot(HUDBlueprintSlot blueprintSlot) {
		if (blueprintSlot.IsEmpty()) {
			LabelName.Text = "";
			ResetAndHideDescription();
			return;
		}
		var blueprint = blueprintSlot.GetBlueprintInSlot();
		if (blueprint == null) {
			LabelName.Text = "";
			ResetAndHideDescription();
			return;
		}
		LabelName.Text = blueprint.Name;
		LabelName.Modulate = Colors.White;
		LabelDescription.Text = blueprint.Description;
		LabelDescription.Modulate = Colors.White;
		LabelDescription.Visible = true;
	}
	public void ShowStringForInventorySlot(HUDInventorySlot inventorySlot) {
		var materialTypeId = inventorySlot.GetMaterialIdInSlot();
		// A locked empty slot keeps its material id, so its name still shows. An unlocked empty
		// slot is forced to -1, which GetDisplayString turns into an empty string.
		if (inventorySlot.IsEmpty() && !inventorySlot.IsLocked) materialTypeId = -1;
		LabelName.Text = GetDisplayString(materialTypeId);
		LabelName.Modulate = Colors.White;
		ResetAndHideDescription();
	}
	public void ShowStringForParticleAcceleratorSlot(HUDParticleAcceleratorSlot particleAcceleratorSlot) {
		// Maps the beam type to a localization key; a type not listed here gives an empty key.
		string key = particleAcceleratorSlot.BeamType switch {
			ParticleAcceleratorBeamType.Proton => "TOOL_STATE_PARTICLE_ACCELERATOR_PROTON_BEAM",
			ParticleAcceleratorBeamType.Neutron => "TOOL_STATE_PARTICLE_ACCELERATOR_NEUTRON_BEAM",
			ParticleAcceleratorBeamType.AlphaParticle => "TOOL_STATE_PARTICLE_ACCELERATOR_ALPHA_PARTICLE_BEAM",
			_ => ""
		};
		LabelName.Text = Tr(key);
		LabelName.Modulate = Colors.White;
		ResetAndHideDescription();
	}
	public void ShowStringForFood() {
		LabelName.Text = Tr("TOOL_STATE_FOOD");
		LabelName.Modulate = Colors.White;
		ResetAndHideDescription();
	}
	public void ShowStringForDrill(short materialTypeId, Vector2 tilePos) {
		LabelName.Modulate = Colors.White;
		// When the id resolves to no material, the else branch sets the text to null.
		if (Utils.ToMaterial(materialTypeId) != null) {
			// Show material info, no matter the level.
			if (materialTypeId == -1) {
				LabelName.Text = "";
				return;
			}
			var material = Utils.ToMaterial(materialTypeId);
			if (material == null) {
				LabelName.Text = "";
				return;
			}
			var str = material.Name;
			// Green means the player can mine it and red means they cannot. For example, hardness
			// 3 against a MiningHardness of 2 gives red, and hardness 2 against 2 gives green.
			LabelName.Modulate = material.Hardness <= Game.LocalPlayerSaveData.MiningHardness ? Colors.Green : Colors.Red;
			// "%1" in the localized hardness template is replaced with the material's hardness.
			str += "\n" + Tr("TOOL_STATE_HARDNESS").Replace("%1", material.Hardness.ToString());
			LabelName.Text = str;
		} else LabelName.Text = null;
		ResetAndHideDescription();
	}
	public void ShowStringForHammer() {
		LabelName.Modulate = Colors.White;
		var materialTypeId = Game.Inventory.CurrentMaterialTypeId;
		// A result of -1 means the selected material does not build into anything, which leads to
		// the "no material" or "cannot build" branches.
		var buildMaterialTypeId = GetBuildMaterialTypeId(materialTypeId);
		if (buildMaterialTypeId != -1) {
			// E.g. building Floor into Wall, Rust into Iron.
			var material = Utils.ToMaterial(buildMaterialTypeId);
			// Follows the RotatesRightInto chain for up to HammerStateHUD.Rotations steps. It
			// stops early at a material with no successor or an id that does not resolve. With
			// Rotations = 2 and A→B→C, the label names C.
			for (int i = HammerStateHUD.Rotations; i > 0 && material.RotatesRightInto != null; i--) {
				var newMaterial = Utils.ToMaterial(material.RotatesRightInto.Value);
				if (newMaterial == null) break;
				material = newMaterial;
			}
			var name = material.GetLocalizedNameWithBackup();
			if (material != null) {
				var text = Tr("TOOL_STATE_HAMMER_BUILD").Replace("%1", name);
				var temp = Materials.IfTemperatureRelatedPixelGetTemp(material.MaterialTypeId);
				// Only materials tied to a temperature get the extra value in parentheses.
				if (temp != null) text += " (" + temp + ")";
				LabelName.Text = text;
			}
		} else if (materialTypeId == -1) {
			// No material is selected.
			LabelName.Text = Tr("TOOL_STATE_HAMMER_NO_MATERIAL_SELECTED");
		} else {
			// E.g. Steel, Wood, Stone, Glass.
			var material = Utils.ToMaterial(materialTypeId);
			var name = material.GetLocalizedNameWithBackup();
			if (material != null) LabelName.Text = Tr("TOOL_STATE_HAMMER_CANNOT_BUILD").Replace("%1", name);
			else LabelName.Text = Tr("TOOL_STATE_HAMMER_UNKNOWN");
		}
		ResetAndHideDescription();
	}
	public void ShowStringForCrowbar() {
		LabelName.Text = Tr("TOOL_STATE_CROWBAR");
		LabelName.Modulate = Colors.White;
		var tileMousePos = Utils.GetTileMousePosition();
		var material = Utils.ToMaterial(Simulation.CurrentState.Field.Get(tileMousePos));
		if (material != null) {
			var name = material.GetLocalizedNameWithBackup();
			if (material.CanBeCrowbarred()) LabelName.Text = Tr("TOOL_STATE_CROWBAR_CAN_BREAK").Replace("%1", name);
			else LabelName.Text = Tr("TOOL_STATE_CROWBAR_CANNOT_BREAK").Replace("%1", name);
		}
		ResetAndHideDescription();
	}
	public void ShowStringForElectrolyzer(short materialTypeId, Vector2 tilePos) {
		LabelName.Modulate = Colors.White;
		// Charge status is shown while charging is not complete or nothing is targeted. Holding
		// LMB picks the discharging wording and otherwise the charging wording. %1 is the
		// percentage and %2 is the current charge against capacity.
		if (Simulation.ElectricityChargeFrac < 1f || materialTypeId == -1) {
			DisplayStringBuilder.Clear();
			var percentageString = Strings.GetPercentageString(Simulation.ElectricityChargeFrac);
			var electricChargeString = Strings.GetElectricChargeString(Simulation.ElectricityCurrentCharge, Simulation.ElectricityCapacity);
			if (Input.IsActionPressed("LMB")) DisplayStringBuilder.Append(Tr("TOOL_STATE_ELECTROLYZER_DISCHARGING").Replace("%1", percentageString).Replace("%2", electricChargeString));
			else DisplayStringBuilder.Append(Tr("TOOL_STATE_ELECTROLYZER_CHARGING").Replace("%1", percentageString).Replace("%2", electricChargeString));
			LabelName.Text = DisplayStringBuilder.ToString();
		} else {
			var str = GetDisplayString(materialTypeId);
			LabelName.Text = str;
		}
		ResetAndHideDescription();
	}
	/// <summary>
	/// Works like the electrolyzer method but uses the laser localization keys.
	/// </summary>
	public void ShowStringForLaser(short materialTypeId, Vector2 tilePos) {
		LabelName.Modulate = Colors.White;
		if (Simulation.ElectricityChargeFrac < 1f || materialTypeId == -1) {
			DisplayStringBuilder.Clear();
			var percentageString = Strings.GetPercentageString(Simulation.ElectricityChargeFrac);
			var electricChargeString = Strings.GetElectricChargeString(Simulation.ElectricityCurrentCharge, Simulation.ElectricityCapacity);
			if (Input.IsActionPressed("LMB")) DisplayStringBuilder.Append(Tr("TOOL_STATE_LASER_DISCHARGING").Replace("%1", percentageString).Replace("%2", electricChargeString));
			else DisplayStringBuilder.Append(Tr("TOOL_STATE_LASER_CHARGING").Replace("%1", percentageString).Replace("%2", electricChargeString));
			LabelName.Text = DisplayStringBuilder.ToString();
		} else {
			var str = GetDisplayString(materialTypeId);
			LabelName.Text = str;
		}
		ResetAndHideDescription();
	}
	public void ShowStringForRocketLauncher(short materialTypeId, Vector2 tilePos) {
		LabelName.Modulate = Colors.White;
		var str = GetDisplayString(materialTypeId);
		LabelName.Text = str;
		ResetAndHideDescription();
	}

	/// <summary>
	/// Static and Solid share the solid label, and any state not listed shows "?".
	/// </summary>
	string GetStateLetter(MaterialState state) => state switch {
		MaterialState.Static => Tr("TOOL_STATE_PHASE_SOLID"),
		MaterialState.Solid => Tr("TOOL_STATE_PHASE_SOLID"),
		MaterialState.Liquid => Tr("TOOL_STATE_PHASE_LIQUID"),
		MaterialState.Gas => Tr("TOOL_STATE_PHASE_GAS"),
		MaterialState.Plasma => Tr("TOOL_STATE_PHASE_PLASMA"),
		_ => "?"
	};

	short GetBuildMaterialTypeId(short materialTypeId) {
		var material = Utils.ToMaterial(materialTypeId);
		if (material == null) return -1;
		if (material.BuildsInto == null) return -1;
		else return (short)material.BuildsInto;
	}

	/// <summary>
	/// Returns an empty string for -1 or an unknown id; otherwise the localized name, plus a second
	/// line chosen by vision mode.
	/// </summary>
	string GetDisplayString(short materialTypeId) {
		if (materialTypeId == -1) return "";
		var material = Utils.ToMaterial(materialTypeId);
		if (material == null) return "";
		var name = material.GetLocalizedNameWithBackup();
		// Heat vision adds "condensation - evaporation" temperatures and writes N/A for a missing
		// transition. A material that condenses but never evaporates shows "Name\n<temp> - N/A".
		if (Gameplay.CurrentVisionMode == VisionMode.HeatVision) {
			short? condensationTemp = null;
			if (material.Condensation != null) condensationTemp = (short)material.Condensation.Temperature;
			short? evaporationTemp = null;
			if (material.Evaporation != null) evaporationTemp = (short)material.Evaporation.Temperature;
			name += "\n";
			name += condensationTemp == null ? "N/A" : new Temperature((short)condensationTemp).ToString();
			name += " - ";
			name += evaporationTemp == null ? "N/A" : new Temperature((short)evaporationTemp).ToString();
		} else if (Gameplay.CurrentVisionMode == VisionMode.Hardness) {
			name += "\n" + Tr("TOOL_STATE_HARDNESS").Replace("%1", material.Hardness.ToString());
		} else {
			// In other modes the formula's digits become subscripts, and the phase is added in
			// parentheses. If the formula is empty, the name is shown alone.
			var formula = Utils.ReplaceDigitsWithSubscript(material.Formula);
			formula = Utils.ReplaceDigitsWithSubscript(formula);
			var phase = GetStateLetter(material.State);
			if (!string.IsNullOrEmpty(formula)) {
				name += "\n" + formula;
				name += " (" + phase + ")";
			}
		}
		return name;
	}
}
