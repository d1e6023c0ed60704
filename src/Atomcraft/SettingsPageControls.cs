/*
 * Builds the controls settings page. Init makes one rebinding row per listed input action, seeds
 * it from the first event InputMap holds for that action, and wires the apply and reset buttons.
 * Opening the page copies saved bindings from Game.DeviceSettings into the rows with matching
 * action names. Applying does the reverse: each row applies its edit, the whole bindings array is
 * rebuilt and ApplySettings runs. The row list is static so UnbindInputEvent can clear a key from
 * other rows. It is replaced on each Init, so only the latest page's rows are reached.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft;

public partial class SettingsPageControls : SettingsPage
{
	public override SettingsPageId ID { get; set; } = SettingsPageId.Controls;


	/// <summary>
	/// Static and shared by every instance. Init assigns it and the other methods read it, so Init
	/// must run before any of them.
	/// </summary>
	static List<ControlRebindingUIElement> RebindingElements;

	BasicButton ButtonApplyChanges;
	BasicButton ButtonResetToDefaults;
	
	public override SettingsPage Init()
	{
		// List order sets the order of rows in the VBox, and the first entry becomes the row
		// GetTopmostControl returns.
		List<ControlIdentity> rebindableControls = new List<ControlIdentity>()
		{
			new ControlIdentity("KB_Up", "MENU_SETTINGS_LABEL_CONTROLS_UP"),
			new ControlIdentity("KB_Down", "MENU_SETTINGS_LABEL_CONTROLS_DOWN"),
			new ControlIdentity("KB_Left", "MENU_SETTINGS_LABEL_CONTROLS_LEFT"),
			new ControlIdentity("KB_Right", "MENU_SETTINGS_LABEL_CONTROLS_RIGHT"),
			new ControlIdentity("KB_Jump", "MENU_SETTINGS_LABEL_CONTROLS_JUMP"),
			new ControlIdentity("KB_InteractWithBackground", "MENU_SETTINGS_LABEL_CONTROLS_INTERACT"),
			new ControlIdentity("KB_Inventory", "MENU_SETTINGS_LABEL_CONTROLS_INVENTORY"),
			new ControlIdentity("KB_Toolbox", "MENU_SETTINGS_LABEL_CONTROLS_TOOLBOX"),
			new ControlIdentity("KB_Upgrades", "MENU_SETTINGS_LABEL_CONTROLS_UPGRADES"),
			new ControlIdentity("KB_Precision", "MENU_SETTINGS_LABEL_CONTROLS_PRECISION"),
			new ControlIdentity("KB_Specific", "MENU_SETTINGS_LABEL_CONTROLS_SPECIFIC"),
			new ControlIdentity("KB_NextSlot", "MENU_SETTINGS_LABEL_CONTROLS_NEXT_SLOT"),
			new ControlIdentity("KB_PrevSlot", "MENU_SETTINGS_LABEL_CONTROLS_PREV_SLOT"),
			new ControlIdentity("KB_NextToolSlot", "MENU_SETTINGS_LABEL_CONTROLS_NEXT_TOOL_SLOT"),
			new ControlIdentity("KB_PrevToolSlot", "MENU_SETTINGS_LABEL_CONTROLS_PREV_TOOL_SLOT"),
			new ControlIdentity("KB_ZoomIncrease", "MENU_SETTINGS_LABEL_CONTROLS_ZOOM_INCREASE"),
			new ControlIdentity("KB_ZoomDecrease", "MENU_SETTINGS_LABEL_CONTROLS_ZOOM_DECREASE"),
			new ControlIdentity("IncreaseBulkSize", "MENU_SETTINGS_LABEL_CONTROLS_BRUSH_SIZE_INCREASE"),
			new ControlIdentity("DecreaseBulkSize", "MENU_SETTINGS_LABEL_CONTROLS_BRUSH_SIZE_DECREASE"),
			new ControlIdentity("KB_Rotate", "MENU_SETTINGS_LABEL_CONTROLS_ROTATE"),
			new ControlIdentity("KB_Program", "MENU_SETTINGS_LABEL_CONTROLS_PROGRAM"),
			new ControlIdentity("ToggleConsole", "MENU_SETTINGS_LABEL_CONTROLS_TOGGLE_CONSOLE"),
			new ControlIdentity("ToggleEditor", "MENU_SETTINGS_LABEL_CONTROLS_TOGGLE_EDITOR"),
			new ControlIdentity("ToggleFlashlight", "MENU_SETTINGS_LABEL_CONTROLS_TOGGLE_FLASHLIGHT"),
			new ControlIdentity("ToggleHelmet", "MENU_SETTINGS_LABEL_CONTROLS_TOGGLE_HELMET"),
			new ControlIdentity("ToggleHubWindow", "MENU_SETTINGS_LABEL_CONTROLS_TOGGLE_HUB_WINDOW"),
			new ControlIdentity("ToggleJetpack", "MENU_SETTINGS_LABEL_CONTROLS_TOGGLE_JETPACK"),
			new ControlIdentity("TogglePerformance", "MENU_SETTINGS_LABEL_CONTROLS_TOGGLE_PERFORMANCE"),
			new ControlIdentity("ToggleVisionMode", "MENU_SETTINGS_LABEL_CONTROLS_TOGGLE_VISION_MODE"),
			new ControlIdentity("KB_Respawn", "MENU_SETTINGS_LABEL_CONTROLS_RESPAWN"),
			new ControlIdentity("KB_Unstuck", "MENU_SETTINGS_LABEL_CONTROLS_UNSTUCK"),
		};

		RebindingElements = [];
		VBoxContainer vbox = GetNode<VBoxContainer>("ScrollContainer/VBoxContainer");

		foreach (ControlIdentity controlIdentity in rebindableControls)
		{
			// Only the first event of each action seeds its row; any further events bound to the
			// action are not shown here.
			var events = InputMap.ActionGetEvents(controlIdentity.ActionName);
			ControlBindingData data = new ControlBindingData(controlIdentity.ActionName, controlIdentity.LocID_DisplayName, events[0]);
			
			ControlRebindingUIElement rebindingElement = Prefabs.ControlRebindingUIElement.Instantiate<ControlRebindingUIElement>();
			// A failed instance is skipped after logging, so the row list can end up shorter than
			// rebindableControls, or empty.
			if (rebindingElement == null)
			{
				GD.PrintErr("Failed to instantiate ControlRebindingUIElement prefab.");
				continue;
			}

			rebindingElement.Init(data);
			vbox.AddChild(rebindingElement);

			RebindingElements.Add(rebindingElement);
		}

		ButtonApplyChanges = GetNode<BasicButton>("ButtonApplyChanges").Init("MENU_SETTINGS_BUTTON_APPLY");
		ButtonApplyChanges.Pressed += OnButtonApplyChangesPressed;

		ButtonResetToDefaults = GetNode<BasicButton>("ButtonResetToDefaults").Init("MENU_SETTINGS_LABEL_CONTROLS_RESET_TO_DEFAULTS");
		ButtonResetToDefaults.Pressed += OnButtonResetToDefaultsPressed;

		return this;
	}

	public override Control GetTopmostControl()
	{
		// Returns null when no row was created, for instance when every prefab instantiation
		// failed.
		if (RebindingElements.Count == 0)
		{
			GD.PrintErr("No rebindable controls found! Make sure to add at least one control to the rebindableControls list in SettingsPageControls.cs");
			return null;
		}
		return RebindingElements[0];
	}

	public static void UnbindInputEvent(InputEvent inputEvent, ControlRebindingUIElement exceptElement)
	{
		// Go through all rebindable elements, find any with the same keycode, unbind it but only if it isn't except
		foreach (ControlRebindingUIElement element in RebindingElements)
		{
			// Rows are compared by reference. For example, if the Jump and Up rows both hold Space
			// and Jump is exceptElement, only Up is unbound.
			if (InputEventsEqual(element.BoundInputEvent, inputEvent) && element != exceptElement)
				element.Unbind();
		}
	}

	/// <summary>
	/// Two events count as equal only when both are non-null, have the same runtime type and are
	/// keyboard events with the same Keycode. Two identical mouse or joypad events still compare
	/// unequal.
	/// </summary>
	static bool InputEventsEqual(InputEvent a, InputEvent b)
	{
		if (a == null || b == null) 
			return false;
		
		if (a.GetType() != b.GetType()) 
			return false;

		// Only keyboard events are compared; any other event type counts as unequal
		if (a is InputEventKey keyA && b is InputEventKey keyB)
			return keyA.Keycode == keyB.Keycode;
			
		return false;
	}

	public override void OnOpen()
	{
		// Runs on every open, so edits that were never applied are overwritten by the saved
		// values.
		UpdateUIFromSettings();		
	}

	public override void OnClose()
	{
	}

	public override void OnLocalizationChanged()
	{
		foreach (ControlRebindingUIElement element in RebindingElements)
		{
			element.OnLocalizationChanged();
		}

		ButtonApplyChanges.OnLocalizationChanged();
		ButtonResetToDefaults.OnLocalizationChanged();
	}

	void UpdateUIFromSettings()
	{
		ControlBindingData_Serializable[] bindings = Game.DeviceSettings.ControlBindings;
		foreach (var binding in bindings)
		{
			// A saved binding with no matching row is ignored, and a row with no saved binding
			// keeps whatever it already shows.
			ControlRebindingUIElement element = RebindingElements.Find((e) => e.ActionName == binding.ActionName);
			if (element != null)
			{
				ControlBindingData data = new ControlBindingData(binding);
				element.UpdateFromBinding(data);
			}
		}
	}

	void UpdateSettingsFromUI()
	{
		// The array is rebuilt from the rows alone: one entry per row, in row order, and saved
		// entries that have no row are dropped.
		List<ControlBindingData_Serializable> newBindings = [];
		foreach (ControlRebindingUIElement element in RebindingElements)
		{
			element.Apply();
			newBindings.Add(new ControlBindingData_Serializable(element.BindingData));
		}
		// Replaces the whole array rather than merging it into the existing one.
		Game.DeviceSettings.ControlBindings = newBindings.ToArray();
	}

	public void OnButtonApplyChangesPressed()
	{
		UpdateSettingsFromUI();
		// The settings are written before ApplySettings, so it acts on the values just gathered
		// from the rows.
		Game.DeviceSettings.ApplySettings();
	}

	public void OnButtonResetToDefaultsPressed()
	{
		foreach (ControlRebindingUIElement element in RebindingElements)
		{
			element.ResetToDefault();
		}

		// After the reset, the apply path runs at once, so the defaults are saved and applied
		// without pressing the apply button.
		OnButtonApplyChangesPressed();
	}

	public override void Process(float delta)
	{
	}
}
