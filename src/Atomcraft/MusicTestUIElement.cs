/*
 * A sound-test panel: four buttons step through a wrapping track index, play the selected test
 * track while the frontend music is held back, or stop it, and a label shows the track's localized
 * name. Init must run before any handler or OnLocalizationChanged, because it looks up the child
 * nodes, wires the buttons and sets Label, which is null until then.
 */
using System;
using Godot;

namespace Atomcraft;

public partial class MusicTestUIElement : Control
{
    private TextureButton Prev;
    private TextureButton Play;
    private TextureButton Stop;
    private TextureButton Next;
    private Label Label;

    private int CurrentTrackIndex = 0;
    /// <summary>
    /// Id of the cue last started, kept so Stop can end it; -1 until Play has been pressed.
    /// </summary>
    private int CurrentPlayerAudioCueTypeId = -1;

    public void OnPrevPressed()
    {
        CurrentTrackIndex--;
        if (CurrentTrackIndex < 0)
        {
            // Wraps from the first track to the last, e.g. with 5 tracks index 0 becomes 4.
            CurrentTrackIndex = AudioCueTypes.SoundTestTracks.Count - 1;
        }
        OnLocalizationChanged();
    }
    
    public void OnPlayPressed()
    {
        // Stops the cue started by the previous press before starting the new one, which briefly
        // unsuppresses frontend music until the next line suppresses it again.
        OnStopPressed();

        FrontendMusicPlayer.SetSuppressed(true);

        CurrentPlayerAudioCueTypeId = AudioCueTypes.SoundTestTracks.GetAudioCueTypeId(CurrentTrackIndex);
        Audio.Play(CurrentPlayerAudioCueTypeId, false, -1, false);
    }

    public void OnStopPressed()
    {
        FrontendMusicPlayer.SetSuppressed(false);
        Audio.Stop(CurrentPlayerAudioCueTypeId);
    }

    public void OnNextPressed()
    {
        CurrentTrackIndex++;
        if (CurrentTrackIndex >= AudioCueTypes.SoundTestTracks.Count)
        {
            // Wraps past the last track back to 0, e.g. with 5 tracks index 4 becomes 0.
            CurrentTrackIndex = 0;
        }
        OnLocalizationChanged();
    }
    
    public void Init()
    {
        Prev = GetNode<TextureButton>("TextureButtonPrev");
        Play = GetNode<TextureButton>("TextureButtonPlay");
        Stop = GetNode<TextureButton>("TextureButtonStop");
        Next = GetNode<TextureButton>("TextureButtonNext");

        Prev.Pressed += OnPrevPressed;
        Play.Pressed += OnPlayPressed;
        Stop.Pressed += OnStopPressed;
        Next.Pressed += OnNextPressed;

        Label = GetNode<Label>("Label");
        OnLocalizationChanged();
    }
    
    public void OnLocalizationChanged()
    {
        String localizedStringId = AudioCueTypes.SoundTestTracks.GetLocalizedStringId(CurrentTrackIndex);
        // The translated template's "%1" placeholder is replaced by the translated track name.
        Label.Text = Tr("MENU_SETTINGS_LABEL_MUSIC_TEST").Replace("%1", Tr(localizedStringId));
    }

}
