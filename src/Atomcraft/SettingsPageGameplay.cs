/*
 * Gameplay settings page that binds a list of checkbox rows and one option button to fields of
 * Game.DeviceSettings. Init looks up every label and control by node path and must run before any
 * other member, because every other method reads the fields it fills. Opening the page copies the
 * stored settings into the controls. Edits stay only in the controls until the apply button copies
 * them back and calls ApplySettings, so within this class settings change only on apply. A
 * localization change re-translates the labels, the button and the three pickup-log choices.
 */
using Godot;

namespace Atomcraft;

public partial class SettingsPageGameplay : SettingsPage
{
    public override SettingsPageId ID { get; set; } = SettingsPageId.Gameplay;
    CheckBox CheckBox_ExtinguishBurningMaterialsOnPickup;
    LocalizedLabel Label_ExtinguishBurningMaterialsOnPickup;
    CheckBox CheckBox_AutosaveAtDawn;
    LocalizedLabel Label_AutosaveAtDawn;
    CheckBox CheckBox_ShowTutorials;
    LocalizedLabel Label_ShowTutorials;
    CheckBox CheckBox_HardAttachCamera;
    LocalizedLabel Label_HardAttachCamera;
    /// <summary>
    /// Items 0, 1 and 2 of this button stand for Normal, Side and DoNotShow. UpdateUIFromSettings,
    /// UpdateSettingsFromUI and OnLocalizationChanged all depend on that same order.
    /// </summary>
    LocalizedOptionButton OptionButton_PickupLogDisplay;
    LocalizedLabel Label_PickupLogDisplay;
    CheckBox CheckBox_PickupLogVisualPulse;
    LocalizedLabel Label_PickupLogVisualPulse;
    BasicButton ButtonApplyChanges;
    LocalizedLabel Label_SwitchPrimaryMousewheelToolbar;
    CheckBox CheckBox_SwitchPrimaryMousewheelToolbar;
    LocalizedLabel Label_SwitchMousewheelToolbarDirection;
    CheckBox CheckBox_SwitchMousewheelToolbarDirection;

    LocalizedLabel Label_PixelsRequirePower;
    CheckBox CheckBox_PixelsRequirePower;

    LocalizedLabel Label_ForceKeyboardAndMouseControls;
    CheckBox CheckBox_ForceKeyboardAndMouseControls;

    /// <summary>
    /// Each row is a child of the scrolled VBox named after its setting, holding a "Label" node and
    /// a "CheckBox" or "OptionButton" node. Each label is given its translation key here. The
    /// method returns this so the caller can chain the call.
    /// </summary>
    public override SettingsPage Init()
    {
        var vBox = GetNode<VBoxContainer>("ScrollContainer/VBoxContainer");

        var control1 = vBox.GetNode<Control>("ExtinguishBurningMaterialsOnPickup");
        Label_ExtinguishBurningMaterialsOnPickup = control1.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_EXTINGUISH_ON_PICKUP");
        CheckBox_ExtinguishBurningMaterialsOnPickup = control1.GetNode<CheckBox>("CheckBox");

        var control2 = vBox.GetNode<Control>("AutosaveAtDawn");
        Label_AutosaveAtDawn = control2.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_AUTOSAVE_AT_DAWN");
        CheckBox_AutosaveAtDawn = control2.GetNode<CheckBox>("CheckBox");

        var control3 = vBox.GetNode<Control>("ShowTutorials");
        Label_ShowTutorials = control3.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_SHOW_TUTORIALS");
        CheckBox_ShowTutorials = control3.GetNode<CheckBox>("CheckBox");

        var control4 = vBox.GetNode<Control>("HardAttachCamera");
        Label_HardAttachCamera = control4.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_HARD_ATTACH_CAMERA");
        CheckBox_HardAttachCamera = control4.GetNode<CheckBox>("CheckBox");

        var control5 = vBox.GetNode<Control>("PickupLogDisplay");
        Label_PickupLogDisplay = control5.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_PICKUP_LOG_DISPLAY");
        OptionButton_PickupLogDisplay = control5.GetNode<LocalizedOptionButton>("OptionButton");

        var control6 = vBox.GetNode<Control>("PickupLogVisualPulse");
        Label_PickupLogVisualPulse = control6.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_PICKUP_LOG_VISUAL_PULSE");
        CheckBox_PickupLogVisualPulse = control6.GetNode<CheckBox>("CheckBox");

        // The apply button is looked up on the page itself, not inside the VBox, so it sits
        // outside the scrolled list. The handler is subscribed here, so a second Init call would
        // attach it twice and make one press apply twice.
        ButtonApplyChanges = GetNode<BasicButton>("ButtonApplyChanges").Init("MENU_SETTINGS_BUTTON_APPLY");
        ButtonApplyChanges.Pressed += OnButtonApplyChangesPressed;

        var control7 = vBox.GetNode<Control>("SwitchPrimaryMousewheelToolbar");
        Label_SwitchPrimaryMousewheelToolbar = control7.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_SWITCH_PRIMARY_MOUSEWHEEL_TOOLBAR");
        CheckBox_SwitchPrimaryMousewheelToolbar = control7.GetNode<CheckBox>("CheckBox");

        var control8 = vBox.GetNode<Control>("SwitchMousewheelToolbarDirection");
        Label_SwitchMousewheelToolbarDirection = control8.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_SWITCH_MOUSEWHEEL_TOOLBAR_DIRECTION");
        CheckBox_SwitchMousewheelToolbarDirection = control8.GetNode<CheckBox>("CheckBox");

        var control9 = vBox.GetNode<Control>("PixelsRequirePower");
        Label_PixelsRequirePower = control9.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_PIXELS_REQUIRE_POWER");
        CheckBox_PixelsRequirePower = control9.GetNode<CheckBox>("CheckBox");

        var control10 = vBox.GetNode<Control>("ForceKeyboardAndMouseControls");
        Label_ForceKeyboardAndMouseControls = control10.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_FORCE_KEYBOARD_AND_MOUSE_CONTROLS");
        CheckBox_ForceKeyboardAndMouseControls = control10.GetNode<CheckBox>("CheckBox");

        return this;
    }
    
    public override Control GetTopmostControl()
    {
        return CheckBox_ExtinguishBurningMaterialsOnPickup;
    }

    /// <summary>
    /// The controls are reset from DeviceSettings on every open. Edits from an earlier visit that
    /// were never applied are therefore discarded.
    /// </summary>
    public override void OnOpen()
    {
        UpdateUIFromSettings();
    }

    /// <summary>
    /// Nothing is torn down or saved here, so leaving the page without pressing apply writes
    /// nothing.
    /// </summary>
    public override void OnClose()
    {
        
    }

    public override void OnLocalizationChanged()
    {
        // Each localized control re-reads the key it was given in Init. The option items were
        // given no keys, so they are translated by hand below.
        ButtonApplyChanges.OnLocalizationChanged();
        OptionButton_PickupLogDisplay.OnLocalizationChanged();
        Label_ExtinguishBurningMaterialsOnPickup.OnLocalizationChanged();
        Label_AutosaveAtDawn.OnLocalizationChanged();
        Label_ShowTutorials.OnLocalizationChanged();
        Label_HardAttachCamera.OnLocalizationChanged();
        Label_PickupLogVisualPulse.OnLocalizationChanged();
        Label_SwitchPrimaryMousewheelToolbar.OnLocalizationChanged();
        Label_SwitchMousewheelToolbarDirection.OnLocalizationChanged();
        Label_PixelsRequirePower.OnLocalizationChanged();
        Label_ForceKeyboardAndMouseControls.OnLocalizationChanged();

        // The loop only visits items that exist. With fewer than three items the missing texts are
        // skipped, and any item past index 2 keeps its current text.
        for (int i = 0; i < OptionButton_PickupLogDisplay.GetItemCount(); i++)
        {
            if (i == 0)
            {
                OptionButton_PickupLogDisplay.SetItemText(i, Tr("MENU_SETTINGS_LABEL_PICKUP_LOG_DISPLAY_NORMAL"));
            }
            if (i == 1)
            {
                OptionButton_PickupLogDisplay.SetItemText(i, Tr("MENU_SETTINGS_LABEL_PICKUP_LOG_DISPLAY_SIDE"));
            }
            if (i == 2)
            {
                OptionButton_PickupLogDisplay.SetItemText(i, Tr("MENU_SETTINGS_LABEL_PICKUP_LOG_DISPLAY_DONOTSHOW"));
            }
        }
        // The row label is refreshed after the item texts, with the same call as the other labels.
        Label_PickupLogDisplay.OnLocalizationChanged();
    }

    private void UpdateUIFromSettings()
    {
        // The PixelsRequirePower checkbox is neither set here nor read back in
        // UpdateSettingsFromUI.
        CheckBox_ExtinguishBurningMaterialsOnPickup.ButtonPressed = Game.DeviceSettings.ExtinguishBurningMaterialsOnPickup;
        CheckBox_AutosaveAtDawn.ButtonPressed = Game.DeviceSettings.AutosaveAtDawn;
        CheckBox_ShowTutorials.ButtonPressed = Game.DeviceSettings.ShowTutorials;
        CheckBox_HardAttachCamera.ButtonPressed = Game.DeviceSettings.HardAttachCamera;
        CheckBox_PickupLogVisualPulse.ButtonPressed = Game.DeviceSettings.PickupLogVisualPulse;
        CheckBox_SwitchPrimaryMousewheelToolbar.ButtonPressed = Game.DeviceSettings.SwitchPrimaryMousewheelToolbar;
        CheckBox_SwitchMousewheelToolbarDirection.ButtonPressed = Game.DeviceSettings.SwitchMousewheelToolbarDirection;
        CheckBox_ForceKeyboardAndMouseControls.ButtonPressed = Game.DeviceSettings.ForceKeyboardAndMouseControls;

        // A value outside the three listed cases leaves Selected as it was, showing whatever the
        // button showed before.
        switch (Game.DeviceSettings.PickupLogDisplaySetting)
        {
            case PickupLogSetting.Normal:
                OptionButton_PickupLogDisplay.Selected = 0;
                break;
            case PickupLogSetting.Side:
                OptionButton_PickupLogDisplay.Selected = 1;
                break;
            case PickupLogSetting.DoNotShow:
                OptionButton_PickupLogDisplay.Selected = 2;
                break;
        }
    }

    /// <summary>
    /// The control states are written into DeviceSettings here, but nothing takes effect yet. The
    /// button handler calls ApplySettings afterwards.
    /// </summary>
    private void UpdateSettingsFromUI()
    {
        Game.DeviceSettings.ExtinguishBurningMaterialsOnPickup = CheckBox_ExtinguishBurningMaterialsOnPickup.ButtonPressed;
        Game.DeviceSettings.AutosaveAtDawn = CheckBox_AutosaveAtDawn.ButtonPressed;
        Game.DeviceSettings.ShowTutorials = CheckBox_ShowTutorials.ButtonPressed;
        Game.DeviceSettings.HardAttachCamera = CheckBox_HardAttachCamera.ButtonPressed;
        Game.DeviceSettings.PickupLogVisualPulse = CheckBox_PickupLogVisualPulse.ButtonPressed;
        Game.DeviceSettings.SwitchPrimaryMousewheelToolbar = CheckBox_SwitchPrimaryMousewheelToolbar.ButtonPressed;
        Game.DeviceSettings.SwitchMousewheelToolbarDirection = CheckBox_SwitchMousewheelToolbarDirection.ButtonPressed;
        Game.DeviceSettings.ForceKeyboardAndMouseControls = CheckBox_ForceKeyboardAndMouseControls.ButtonPressed;
        // Only the ticked state acts at once. For example, ticking the box calls
        // SetDevice(MouseAndKeyboard) before ApplySettings runs, while unticking it leaves the
        // current input device unchanged here.
        if (Game.DeviceSettings.ForceKeyboardAndMouseControls)
        {
            InputManager.SetDevice(InputDevice.MouseAndKeyboard);
        }
        // A Selected of -1 (no selection) or above 2 matches no case, so the previous
        // PickupLogDisplaySetting is kept.
        switch (OptionButton_PickupLogDisplay.Selected)
        {
            case 0:
                Game.DeviceSettings.PickupLogDisplaySetting = PickupLogSetting.Normal;
                break;
            case 1:
                Game.DeviceSettings.PickupLogDisplaySetting = PickupLogSetting.Side;
                break;
            case 2:
                Game.DeviceSettings.PickupLogDisplaySetting = PickupLogSetting.DoNotShow;
                break;
        }
    }

    /// <summary>
    /// The order matters: the fields must be written first so that ApplySettings works on the new
    /// values rather than the old ones.
    /// </summary>
    public void OnButtonApplyChangesPressed()
    {
        UpdateSettingsFromUI();
        Game.DeviceSettings.ApplySettings();
    }

    /// <summary>
    /// This page does no per-frame work; everything happens on open, on localization change and on
    /// apply.
    /// </summary>
    public override void Process(float delta)
    {
        
    }
}
