/*
 * Binds five volume sliders and three mute checkboxes on the audio settings page to
 * Game.DeviceSettings. Init must run first. It finds every control under
 * ScrollContainer/VBoxContainer, gives each label its localization key, and subscribes handlers
 * that write each control's state straight into DeviceSettings. Some handlers then refresh music
 * volume or play a feedback cue. OnOpen copies the stored settings back into the controls, OnClose
 * stops the music test element, and OnLocalizationChanged refreshes every label.
 */
using Godot;

namespace Atomcraft;

public partial class SettingsPageAudio : SettingsPage
{
    public override SettingsPageId ID { get; set; } = SettingsPageId.Audio;

    private LocalizedLabel Label_MasterVolume;
    private HSlider HSlider_MasterVolume;

    private LocalizedLabel Label_SoundEffects;
    private HSlider HSlider_SoundEffects;

    private LocalizedLabel Label_AmbienceVolume;
    private HSlider HSlider_AmbienceVolume;

    private LocalizedLabel Label_NPCVolume;
    private HSlider HSlider_NPCVolume;

    private LocalizedLabel Label_Music;
    private HSlider HSlider_Music;

    private CheckBox CheckBox_MuteDrippingSounds;
    private CheckBox CheckBox_MutePlayerDamageSounds;
    private CheckBox CheckBox_MuteInBackground;

    private LocalizedLabel Label_MuteDrippingSounds;
    private LocalizedLabel Label_MutePlayerDamageSounds;
    private LocalizedLabel Label_MuteInBackground;

    private MusicTestUIElement MusicTestUIElement;

    public override SettingsPage Init()
    {
        // Every path here and below must match the scene tree, because each lookup is by exact
        // node name.
        var vBoxContainer = GetNode<ScrollContainer>("ScrollContainer").GetNode<VBoxContainer>("VBoxContainer");

        var parent_masterVolume = vBoxContainer.GetNode<Control>("MasterVolume");
        Label_MasterVolume = parent_masterVolume.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_MASTER_VOLUME");
        HSlider_MasterVolume = parent_masterVolume.GetNode<HSlider>("HSlider");
        // The handler reads the slider's Value rather than the lambda argument; both hold the same
        // number. Master and music changes call Audio.UpdateMusicVolume after storing the value,
        // while the other sliders play a cue instead.
        HSlider_MasterVolume.ValueChanged += (value) =>
        {
            Game.DeviceSettings.MasterVolume = (float)HSlider_MasterVolume.Value;
            Audio.UpdateMusicVolume();
        };

        var parent_soundEffects = vBoxContainer.GetNode<Control>("SoundEffects");
        Label_SoundEffects = parent_soundEffects.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_SOUND_EFFECTS_VOLUME");
        HSlider_SoundEffects = parent_soundEffects.GetNode<HSlider>("HSlider");
        // ValueChanged fires for each step while the slider is dragged, so the cue can play many
        // times during one drag.
        HSlider_SoundEffects.ValueChanged += (value) =>
        {
            Game.DeviceSettings.SoundEffectsVolume = (float)HSlider_SoundEffects.Value;
            Audio.Play(AudioCueTypes.CHIME_SUCCESS, true); // Play a sound to give the user audio feedback
        };

        var parent_npcVolume = vBoxContainer.GetNode<Control>("NPCVolume");
        Label_NPCVolume = parent_npcVolume.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_NPC_VOLUME");
        HSlider_NPCVolume = parent_npcVolume.GetNode<HSlider>("HSlider");
        HSlider_NPCVolume.ValueChanged += (value) =>
        {
            Game.DeviceSettings.NPCVolume = (float)HSlider_NPCVolume.Value;
            Audio.Play(AudioCueTypes.SLIME_JUMP, true); // Play a sound to give the user audio feedback
        };

        var parent_ambienceVolume = vBoxContainer.GetNode<Control>("AmbienceVolume");
        Label_AmbienceVolume = parent_ambienceVolume.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_AMBIENCE_VOLUME");
        HSlider_AmbienceVolume = parent_ambienceVolume.GetNode<HSlider>("HSlider");
        HSlider_AmbienceVolume.ValueChanged += (value) =>
        {
            Game.DeviceSettings.AmbienceVolume = (float)HSlider_AmbienceVolume.Value;
            Audio.Play(AudioCueTypes.CHIME_SUCCESS, true); // Play a sound to give the user audio feedback
        };

        var parent_music = vBoxContainer.GetNode<Control>("Music");
        Label_Music = parent_music.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_MUSIC_VOLUME");
        HSlider_Music = parent_music.GetNode<HSlider>("HSlider");
        HSlider_Music.ValueChanged += (value) =>
        {
            Game.DeviceSettings.MusicVolume = (float)HSlider_Music.Value;
            Audio.UpdateMusicVolume();
        };

        var parent_muteDripping = vBoxContainer.GetNode<Control>("MuteDrippingSounds");
        CheckBox_MuteDrippingSounds = parent_muteDripping.GetNode<CheckBox>("CheckBox");
        // Pressed fires after a user toggle, so ButtonPressed already holds the new state. Setting
        // ButtonPressed from code, as OnOpen does, does not raise Pressed.
        CheckBox_MuteDrippingSounds.Pressed += () =>
        {
            Game.DeviceSettings.MuteDrippingSounds = CheckBox_MuteDrippingSounds.ButtonPressed;
        };
        // Each checkbox label is initialised after its handler is attached; the order between the
        // two does not matter.
        Label_MuteDrippingSounds = parent_muteDripping.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_AUDIO_MUTE_DRIPPING_SOUNDS");

        var parent_mutePlayerDamage = vBoxContainer.GetNode<Control>("MutePlayerDamageSounds");
        CheckBox_MutePlayerDamageSounds = parent_mutePlayerDamage.GetNode<CheckBox>("CheckBox");
        CheckBox_MutePlayerDamageSounds.Pressed += () =>
        {
            Game.DeviceSettings.MutePlayerDamageSounds = CheckBox_MutePlayerDamageSounds.ButtonPressed;
        };
        Label_MutePlayerDamageSounds = parent_mutePlayerDamage.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_AUDIO_MUTE_PLAYER_DAMAGE_SOUNDS");
        
        var parent_muteInBackground = vBoxContainer.GetNode<Control>("MuteInBackground");
        CheckBox_MuteInBackground = parent_muteInBackground.GetNode<CheckBox>("CheckBox");
        // Like the master and music sliders, this setting is followed by Audio.UpdateMusicVolume.
        CheckBox_MuteInBackground.Pressed += () =>
        {
            Game.DeviceSettings.MuteInBackground = CheckBox_MuteInBackground.ButtonPressed;
            Audio.UpdateMusicVolume();
        };
        Label_MuteInBackground = parent_muteInBackground.GetNode<LocalizedLabel>("Label").Init("MENU_SETTINGS_LABEL_MUTE_IN_BACKGROUND");

        // Volumes are fractions from 0 to 1.
        foreach (var slider in new[] { HSlider_MasterVolume, HSlider_SoundEffects, HSlider_NPCVolume, HSlider_AmbienceVolume, HSlider_Music })
        {
            // MinValue keeps Godot's default of 0. A step of 0.01 gives 101 positions, so a stored
            // 0.374 shows as 0.37.
            slider.MaxValue = 1;
            slider.Step = 0.01;
        }

        // The test element needs its own Init call. OnClose relies on this field to stop it.
        MusicTestUIElement = vBoxContainer.GetNode<MusicTestUIElement>("MusicTest");
        MusicTestUIElement.Init();

        return this;
    }

    /// <summary>
    /// The master volume slider sits in the first row, so it is returned as the page's topmost
    /// control.
    /// </summary>
    public override Control GetTopmostControl()
    {
        return HSlider_MasterVolume;
    }

    public override void OnOpen()
	{
        // Assigning a slider Value that differs from the current one raises ValueChanged. The
        // handlers from Init then write the same value back, and the three effect sliders play
        // their feedback cue.
        HSlider_MasterVolume.Value = Game.DeviceSettings.MasterVolume;
        HSlider_SoundEffects.Value = Game.DeviceSettings.SoundEffectsVolume;
        HSlider_AmbienceVolume.Value = Game.DeviceSettings.AmbienceVolume;
        HSlider_NPCVolume.Value = Game.DeviceSettings.NPCVolume;
        HSlider_Music.Value = Game.DeviceSettings.MusicVolume;

        // Unlike the slider assignments above, these three do not trigger the Pressed handlers.
        CheckBox_MuteDrippingSounds.ButtonPressed = Game.DeviceSettings.MuteDrippingSounds;
        CheckBox_MutePlayerDamageSounds.ButtonPressed = Game.DeviceSettings.MutePlayerDamageSounds;
        CheckBox_MuteInBackground.ButtonPressed = Game.DeviceSettings.MuteInBackground;
    }

    public override void OnClose()
    {
        // Invokes the test element's stop handler as if its stop button were pressed.
        MusicTestUIElement.OnStopPressed();
    }

    public override void OnLocalizationChanged()
    {
        // Each label re-reads the key it was given in Init; the eight labels here must match the
        // eight created there.
        Label_MasterVolume.OnLocalizationChanged();
        Label_Music.OnLocalizationChanged();
        Label_NPCVolume.OnLocalizationChanged();
        Label_SoundEffects.OnLocalizationChanged();
        Label_AmbienceVolume.OnLocalizationChanged();

        Label_MuteDrippingSounds.OnLocalizationChanged();
        Label_MutePlayerDamageSounds.OnLocalizationChanged();
        Label_MuteInBackground.OnLocalizationChanged();
    }


    public void OnButtonApplyChangesPressed()
    {

    }

    public override void Process(float delta)
	{

	}
}
