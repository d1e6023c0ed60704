/*
 * Settings page that edits the simulation options stored in Game.DeviceSettings. Init looks up the
 * child nodes, fills the area dropdown from Consts.SUPPORTED_SIM_RESOLUTIONS and wires the apply
 * button, so it must run before any other call. OnOpen copies the stored settings into the
 * controls. Pressing apply copies the controls back and calls ApplySettings, so edits take effect
 * only at that point.
 */
using Godot;
using System.Linq;

namespace Atomcraft;

public partial class SettingsPageSimulation : SettingsPage {
	public override SettingsPageId ID { get; set; } = SettingsPageId.Simulation;

	private OptionButton OptionButton_AvatarSimulationArea;
	private LocalizedLabel Label_AvatarSimulationArea;
	private CheckBox CheckBox_SimulateAroundSpaceship;
	private CheckBox CheckBox_SimulateAroundSimPixels;
	private LocalizedLabel Label_SimulateAroundSpaceship;
	private LocalizedLabel Label_SimulateAroundSimPixels;
	private BasicButton ButtonApplyChanges;
	private LocalizedLabel Label_Warning;


	public override SettingsPage Init() {
		Label_AvatarSimulationArea = GetNode<LocalizedLabel>("Label_AvatarSimulationArea").Init("MENU_SETTINGS_LABEL_PLAYER_SIMULATION_AREA");
		OptionButton_AvatarSimulationArea = GetNode<OptionButton>("OptionButton_AvatarSimulationArea");

		// Clearing first keeps dropdown positions equal to list positions, which both update
		// methods rely on.
		OptionButton_AvatarSimulationArea.Clear();

		// Each item's id is its list index, so a resolution of 512 by 256 at position 2 shows as
		// "512 x 256" with id 2.
		for (int i = 0; i < Consts.SUPPORTED_SIM_RESOLUTIONS.Count; i++) {
			OptionButton_AvatarSimulationArea.AddItem(
				$"{Consts.SUPPORTED_SIM_RESOLUTIONS[i].X} x {Consts.SUPPORTED_SIM_RESOLUTIONS[i].Y}"
				, i);
		}

		CheckBox_SimulateAroundSpaceship = GetNode<CheckBox>("CheckBox_SimulateAroundSpaceship");
		Label_SimulateAroundSpaceship = GetNode<LocalizedLabel>("Label_SimulateAroundSpaceship").Init("MENU_SETTINGS_LABEL_SIMULATE_AROUND_SPACESHIP");

		CheckBox_SimulateAroundSimPixels = GetNode<CheckBox>("CheckBox_SimulateAroundSimPixels");
		Label_SimulateAroundSimPixels = GetNode<LocalizedLabel>("Label_SimulateAroundSimPixels").Init("MENU_SETTINGS_LABEL_SIMULATE_AROUND_SIM_PIXELS");

		Label_Warning = GetNode<LocalizedLabel>("Label_Warning").Init("MENU_SETTINGS_LABEL_WARNING_SIM_FRAMERATE");

		ButtonApplyChanges = GetNode<BasicButton>("ButtonApplyChanges").Init("MENU_SETTINGS_BUTTON_APPLY");
		ButtonApplyChanges.Pressed += OnButtonApplyChangesPressed;

		return this;
	}

	public override Control GetTopmostControl() {
		return OptionButton_AvatarSimulationArea;
	}

	public override void OnOpen() {
		UpdateUIFromSettings();
	}

	/// <summary>
	/// Unapplied edits are not reverted here; the next OnOpen overwrites the controls from the
	/// stored settings.
	/// </summary>
	public override void OnClose() {}

	public override void OnLocalizationChanged() {
		Label_AvatarSimulationArea.OnLocalizationChanged();
		Label_SimulateAroundSpaceship.OnLocalizationChanged();
		Label_SimulateAroundSimPixels.OnLocalizationChanged();
		Label_Warning.OnLocalizationChanged();
		ButtonApplyChanges.OnLocalizationChanged();
	}

	private void UpdateUIFromSettings() {
		// Avatar Simulation Area
		Vector2I currentResolution = Game.DeviceSettings.AvatarSimulationArea;
		// FindIndex gives -1 when the stored area is not in the supported list, and the dropdown
		// then keeps its previous selection.
		int selectedIndex = Consts.SUPPORTED_SIM_RESOLUTIONS.FindIndex(res => res == currentResolution);
		if (selectedIndex != -1) {
			OptionButton_AvatarSimulationArea.Selected = selectedIndex;
		}

		// Checkboxes
		CheckBox_SimulateAroundSpaceship.ButtonPressed = Game.DeviceSettings.SpaceshipSimulationAreaActive;
		CheckBox_SimulateAroundSimPixels.ButtonPressed = Game.DeviceSettings.SimLoaderSimulationAreaActive;
	}

	private void UpdateSettingsFromUI() {
		// Avatar Simulation Area
		int selectedResolutionIndex = OptionButton_AvatarSimulationArea.Selected;
		// Selected is -1 when nothing is chosen, and the bounds check then leaves the stored area
		// unchanged.
		if (selectedResolutionIndex >= 0 && selectedResolutionIndex < Consts.SUPPORTED_SIM_RESOLUTIONS.Count) {
			Game.DeviceSettings.AvatarSimulationArea = Consts.SUPPORTED_SIM_RESOLUTIONS[selectedResolutionIndex];
		}

		// Checkboxes
		Game.DeviceSettings.SpaceshipSimulationAreaActive = CheckBox_SimulateAroundSpaceship.ButtonPressed;
		Game.DeviceSettings.SimLoaderSimulationAreaActive = CheckBox_SimulateAroundSimPixels.ButtonPressed;
	}

	public void OnButtonApplyChangesPressed() {
		// Apply changes from UI to DeviceSettings
		UpdateSettingsFromUI();

		// Settings are written first so that ApplySettings acts on the values just taken from the
		// controls.
		Game.DeviceSettings.ApplySettings();
	}

	public override void Process(float delta) {

	}
}
