/*
 * Settings page for display, accessibility and unit preferences. Init finds each row's label and
 * control under the scroll container, gives the labels their localization keys, fills the
 * resolution list and hooks up the apply button. Opening the page copies the current device
 * settings into the controls. Edits stay in the controls until the apply button is pressed, which
 * writes them into the device settings and then applies them. Init must run before OnOpen or
 * OnLocalizationChanged, because those use the fields Init assigns.
 */
using Godot;
namespace Atomcraft;
public partial class SettingsPageDisplay : SettingsPage
{
  public override SettingsPageId ID { get; set; }

  private LocalizedLabel Label_Fullscreen;
  private LocalizedLabel Label_PixelFonts;
  private LocalizedLabel Label_Resolution;
  private LocalizedLabel Label_TemperatureUnits;
  private LocalizedLabel Label_VerticalSync;
  private LocalizedLabel Label_WavyHeatFX;
  private LocalizedLabel Label_ReducedFlashing;
  private LocalizedLabel Label_ShowElectrodeSparks;
  private LocalizedLabel Label_WeightUnits;
  /// <summary>
  /// Item indices in this list match indices into Consts.SUPPORTED_RESOLUTIONS, which both the load
  /// and save paths rely on.
  /// </summary>
  private LocalizedOptionButton OptionButton_Resolution;
  private LocalizedOptionButton OptionButton_TemperatureUnits;
  private LocalizedOptionButton OptionButton_WeightUnits;
  private CheckBox CheckBox_Fullscreen;
  private CheckBox CheckBox_VerticalSync;
  private CheckBox CheckBox_WavyHeatFX;
  private CheckBox CheckBox_ReducedFlashing;
  private CheckBox CheckBox_ShowElectrodeSparks;
  private CheckBox CheckBox_PixelFonts;
  private BasicButton ButtonApplyChanges;

  /// <summary>
  /// Returns this so the caller can chain the call when setting up the page.
  /// </summary>
  public override SettingsPage Init()
  {
    VBoxContainer vbox = GetNode<VBoxContainer>("ScrollContainer/VBoxContainer");
    Control Fullscreen = vbox.GetNode<Control>("Fullscreen");
    Control Resolution = vbox.GetNode<Control>("Resolution");
    Control TemperatureUnits = vbox.GetNode<Control>("TemperatureUnits");
    Control VerticalSync = vbox.GetNode<Control>("VerticalSync");
    Control WeightUnits = vbox.GetNode<Control>("WeightUnits");
    Control WavyHeatFX = vbox.GetNode<Control>("WavyHeatFX");
    Control ReducedFlashing = vbox.GetNode<Control>("ReducedFlashing");
    Control ShowElectrodeSparks = vbox.GetNode<Control>("ShowElectrodeSparks");
    Control PixelFonts = vbox.GetNode<Control>("PixelFonts");
    Label_Fullscreen = Fullscreen.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_FULLSCREEN");
    Label_PixelFonts = PixelFonts.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_PIXEL_FONTS");
    Label_Resolution = Resolution.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_RESOLUTION");
    Label_TemperatureUnits = TemperatureUnits.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_TEMPERATURE_UNITS");
    Label_VerticalSync = VerticalSync.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_VERTICAL_SYNC");
    Label_WavyHeatFX = WavyHeatFX.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_WAVY_SCREEN_FX_FROM_HEAT");
    Label_ReducedFlashing = ReducedFlashing.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_REDUCED_FLASHING");
    Label_ShowElectrodeSparks = ShowElectrodeSparks.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_SHOW_ELECTRODE_SPARKS");
    Label_WeightUnits = WeightUnits.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_WEIGHT_UNITS");

    CheckBox_Fullscreen = Fullscreen.GetNode<CheckBox>("CheckBox");
    OptionButton_Resolution = Resolution.GetNode<LocalizedOptionButton>("OptionButton").Init();
    // Clearing first drops any items defined in the scene, so item index i is always
    // SUPPORTED_RESOLUTIONS[i]. For a list of 1280x720 then 1920x1080, item 1 reads "1920 x 1080".
    OptionButton_Resolution.Clear();
    for (int i = 0; i < Consts.SUPPORTED_RESOLUTIONS.Count; i++) OptionButton_Resolution.AddItem($"{Consts.SUPPORTED_RESOLUTIONS[i].X} x {Consts.SUPPORTED_RESOLUTIONS[i].Y}", i);
    // The temperature and weight option buttons keep their scene items, and their selected index
    // is cast straight to and from the enum, so item order must follow the enum's numeric values.
    OptionButton_TemperatureUnits = TemperatureUnits.GetNode<LocalizedOptionButton>("OptionButton").Init();
    CheckBox_VerticalSync = VerticalSync.GetNode<CheckBox>("CheckBox");
    CheckBox_WavyHeatFX = WavyHeatFX.GetNode<CheckBox>("CheckBox");
    CheckBox_ReducedFlashing = ReducedFlashing.GetNode<CheckBox>("CheckBox");
    CheckBox_ShowElectrodeSparks = ShowElectrodeSparks.GetNode<CheckBox>("CheckBox");
    CheckBox_PixelFonts = PixelFonts.GetNode<CheckBox>("CheckBox");
    OptionButton_WeightUnits = WeightUnits.GetNode<LocalizedOptionButton>("OptionButton").Init();

    ButtonApplyChanges = GetNode<BasicButton>("ButtonApplyChanges").Init("MENU_SETTINGS_BUTTON_APPLY");
    ButtonApplyChanges.Pressed += OnButtonApplyChangesPressed;

    return this;
  }

  /// <summary>
  /// The resolution dropdown is the control reported as the page's topmost control.
  /// </summary>
  public override Control GetTopmostControl() => OptionButton_Resolution;

  public override void OnOpen()
  {
    // Reloading on every open throws away edits made on an earlier visit that were never applied.
    UpdateUIFromSettings();
  }

  public override void OnClose()
  {
  }

  /// <summary>
  /// Only the labels, option buttons and apply button are refreshed here. The checkboxes are not
  /// among the controls updated.
  /// </summary>
  public override void OnLocalizationChanged()
  {
    Label_Fullscreen.OnLocalizationChanged();
    Label_PixelFonts.OnLocalizationChanged();
    Label_Resolution.OnLocalizationChanged();
    Label_TemperatureUnits.OnLocalizationChanged();
    Label_VerticalSync.OnLocalizationChanged();
    Label_WavyHeatFX.OnLocalizationChanged();
    Label_ReducedFlashing.OnLocalizationChanged();
    Label_ShowElectrodeSparks.OnLocalizationChanged();
    Label_WeightUnits.OnLocalizationChanged();
    OptionButton_Resolution.OnLocalizationChanged();
    OptionButton_TemperatureUnits.OnLocalizationChanged();
    OptionButton_WeightUnits.OnLocalizationChanged();
    ButtonApplyChanges.OnLocalizationChanged();
  }

  private void UpdateUIFromSettings()
  {
    CheckBox_Fullscreen.ButtonPressed = Game.DeviceSettings.Fullscreen;
    Vector2I currentResolution = Game.DeviceSettings.DisplayResolution;
    // Matching compares Vector2I values. A resolution not in the list gives -1, and the dropdown
    // then keeps whatever it already showed.
    int resolutionIndex = Consts.SUPPORTED_RESOLUTIONS.FindIndex(res => res == currentResolution);
    if (resolutionIndex != -1) OptionButton_Resolution.Selected = resolutionIndex;
    CheckBox_PixelFonts.ButtonPressed = Game.DeviceSettings.PixelFonts;
    // The enum value is used as the item index, for example the enum member with value 1 selects
    // the second item.
    OptionButton_TemperatureUnits.Selected = (int)Game.DeviceSettings.TemperatureUnits;
    CheckBox_VerticalSync.ButtonPressed = Game.DeviceSettings.VerticalSync;
    CheckBox_WavyHeatFX.ButtonPressed = Game.DeviceSettings.WavyHeatFX;
    CheckBox_ReducedFlashing.ButtonPressed = Game.DeviceSettings.ReducedFlashing;
    CheckBox_ShowElectrodeSparks.ButtonPressed = Game.DeviceSettings.ShowElectrodeSparks;
    OptionButton_WeightUnits.Selected = (int)Game.DeviceSettings.WeightUnits;
  }

  private void UpdateSettingsFromUI()
  {
    // Selected is -1 when no item is chosen. The range check leaves the saved resolution unchanged
    // in that case.
    int selectedIndex = OptionButton_Resolution.Selected;
    if (selectedIndex >= 0 && selectedIndex < Consts.SUPPORTED_RESOLUTIONS.Count)
    {
      Game.DeviceSettings.DisplayResolution = Consts.SUPPORTED_RESOLUTIONS[selectedIndex];
    }
    Game.DeviceSettings.Fullscreen = CheckBox_Fullscreen.ButtonPressed;
    Game.DeviceSettings.PixelFonts = CheckBox_PixelFonts.ButtonPressed;
    // The cast has no range check, so the enum value is taken straight from the item index.
    Game.DeviceSettings.TemperatureUnits = (TemperatureUnits)OptionButton_TemperatureUnits.Selected;
    Game.DeviceSettings.VerticalSync = CheckBox_VerticalSync.ButtonPressed;
    Game.DeviceSettings.WavyHeatFX = CheckBox_WavyHeatFX.ButtonPressed;
    Game.DeviceSettings.ReducedFlashing = CheckBox_ReducedFlashing.ButtonPressed;
    Game.DeviceSettings.ShowElectrodeSparks = CheckBox_ShowElectrodeSparks.ButtonPressed;
    Game.DeviceSettings.WeightUnits = (WeightUnits)OptionButton_WeightUnits.Selected;
  }

  /// <summary>
  /// Settings are written from the UI first so that ApplySettings acts on the new values.
  /// </summary>
  public void OnButtonApplyChangesPressed()
  {
    UpdateSettingsFromUI();
    Game.DeviceSettings.ApplySettings();
  }

  /// <summary>
  /// The page does no per-frame work.
  /// </summary>
  public override void Process(float delta)
  {
  }
}
