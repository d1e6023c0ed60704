/*
 * Per-device settings with default values, covering video, sound, language, control bindings,
 * simulation areas and misc options. ApplySettings pushes them into the engine window, shaders,
 * locale, InputMap, simulation, display and camera. GetKeyBindingString gives an action's display
 * text, preferring a saved binding over the project's InputMap default.
 */
using Godot;

namespace Atomcraft;

[System.Serializable]
public class SaveData_Device
{
    // Device-dependent fields (video settings)
    public Vector2I DisplayResolution = new(1280, 720);
    public bool Fullscreen = false;
    public bool PixelFonts = false;
    public bool VerticalSync = true;
    public bool WavyHeatFX = true;
    public bool ReducedFlashing = false;
    public bool ShowElectrodeSparks = true;
    public TemperatureUnits TemperatureUnits = TemperatureUnits.Celsius;
    public WeightUnits WeightUnits = WeightUnits.Pounds;

    // Device-dependent fields (general and sound settings)
    public string PreferredLanguage = "en";
    public bool LocaleHasBeenSet = false;

    public int ActiveWindowId = 0;
    public bool MuteInBackground = true;

    public bool MuteDrippingSounds = true;
    public bool MutePlayerDamageSounds = false;
    public float MasterVolume = 0.5f;
    public float SoundEffectsVolume = 0.5f;
    public float AmbienceVolume = 0.5f;
    public float NPCVolume = 0.5f;
    public float MusicVolume = 0.5f;

    // Controls
    public ControlBindingData_Serializable[] ControlBindings = [];
    public Vector2I AvatarSimulationArea = Simulation.DEFAULT_AVATAR_SIMULATION_AREA_CHUNK_SIZE;
    public bool SpaceshipSimulationAreaActive = false;
    public bool SimLoaderSimulationAreaActive = true;
    public bool ExtinguishBurningMaterialsOnPickup = true;

    // Misc
    public bool AutosaveAtDawn = true;
    public bool ShowTutorials = true;
    public bool HardAttachCamera = false;
    public PickupLogSetting PickupLogDisplaySetting = PickupLogSetting.Normal;
    public bool PickupLogVisualPulse = true;

    // GamePad
    public bool SwitchPrimaryMousewheelToolbar = false;
    public bool SwitchMousewheelToolbarDirection = false;
    public bool ForceKeyboardAndMouseControls = false;

    public void ApplySettings()
    {
        // The window size and mode calls target ActiveWindowId, while the vsync call uses the
        // default window.
        DisplayServer.WindowSetSize(DisplayResolution, ActiveWindowId);
        DisplayServer.WindowSetMode(Fullscreen ? DisplayServer.WindowMode.Fullscreen : DisplayServer.WindowMode.Windowed, ActiveWindowId);
        DisplayServer.WindowSetVsyncMode(VerticalSync ? DisplayServer.VSyncMode.Enabled : DisplayServer.VSyncMode.Disabled);

        // Turning the heat effect off sets its refraction strength to zero; when on, the strength
        // is 0.85.
        Gameplay.HeatwaveMaterial.SetShaderParameter("refraction_strength", WavyHeatFX ? 0.85f : 0.0f);

        // The "en" fallback is written back into the field, so a later save stores it instead of
        // the empty value.
        if (PreferredLanguage == null || PreferredLanguage == "") {
            PreferredLanguage = "en";
        }

        GD.Print("Applying preferred language: " + PreferredLanguage);
        TranslationServer.SetLocale(PreferredLanguage);
        // Called after SetLocale so the UI refreshes its text under the new locale.
        Game.UI.OnLocalizationChanged();

        if (ControlBindings != null) {
            foreach (var controlBinding in ControlBindings) {
                var controlBindingData = new ControlBindingData(controlBinding);
                // Erasing first makes a saved binding replace the action's events. A saved entry
                // with no event leaves the action unbound, and actions absent from ControlBindings
                // keep their project defaults.
                InputMap.ActionEraseEvents(controlBindingData.ActionName);

                if (controlBindingData.BoundInputEvent != null) {
                    InputMap.ActionAddEvent(controlBindingData.ActionName, controlBindingData.BoundInputEvent);
                }
            }
        }

        // The same chunk size goes to the simulation, the display textures and the camera's
        // minimum zoom, so all three agree on the area's size.
        Simulation.ResizeAvatarSimulationArea(AvatarSimulationArea.X, AvatarSimulationArea.Y);
        Gameplay.ResizeDisplayTextures(new SimulationArea(AvatarSimulationArea.X, AvatarSimulationArea.Y));
        FollowCam.RecalculateMinZoom(new SimulationArea(AvatarSimulationArea.X, AvatarSimulationArea.Y));
        Simulation.SetSpaceshipSimulationAreaActive(SpaceshipSimulationAreaActive);
        Simulation.SetSimLoaderSimulationAreaActive(SimLoaderSimulationAreaActive);

        // Disable tutorials as appropriate
        if (!ShowTutorials) {
            // Clearing the goal stops the current tutorial; turning tutorials back on does not
            // restore a goal here.
            TutorialGoal.SetGoal(null);
        }
    }

    public string GetKeyBindingString(string actionName)
    {
        if (ControlBindings != null) {
            // Search in our settings file first
            foreach (var controlBinding in ControlBindings) {
                // The first saved entry for the action wins. If that entry has no event, the
                // result is "" and the project default is not consulted.
                if (controlBinding.ActionName == actionName) {
                    var controlBindingData = new ControlBindingData(controlBinding);

                    if (controlBindingData.BoundInputEvent == null) {
                        return "";
                    }

                    var s = controlBindingData.BoundInputEvent.AsText();
                    return s;
                }
            }
        }

        // Otherwise use the default key binding from the project settings
        var events = InputMap.ActionGetEvents(actionName);

        // Fallback to the first InputMap event; an action with no events is logged and gives "".
        if (events.Count > 0) {
            // Return the first event
            return events[0].AsText();
        }

        GD.PrintErr("No key binding found for action " + actionName);
        return "";
    }
}
