/*
 * A tutorial row that shows one subgoal's localized text and a checkmark, and pulses the checkmark
 * for one second after the subgoal is marked complete. Init must run first to bind the child
 * nodes. SetSubgoal then stores the settings, clears completion and fills the label. Process is
 * driven each frame to animate.
 */
namespace Atomcraft;

using System;
using Godot;

public partial class TutorialSubgoal : Godot.Control {
    public TutorialSubgoalId Id => Settings.Id;
    public bool CompletesGoal => Settings.CompletesGoal;
    public bool IsComplete { get; private set; } = false;

    private TextureRect Checkmark;
    private Label LabelGoal;

    private TutorialSubgoalSettings Settings;
    private string SubgoalLocalizedText;
    /// <summary>
    /// The Game.Time reading taken on completion, from which Process measures the pulse.
    /// </summary>
    private float SubgoalCompletedTime;

    private const float SubgoalCompletedPulseDuration = 1f;

    public TutorialSubgoal Init() {
        Checkmark = GetNode<TextureRect>("Checkmark");
        LabelGoal = GetNode<Label>("Label");
        return this;
    }

    public void SetSubgoal(TutorialSubgoalSettings settings) {
        Settings = settings;
        SetCompleted(false);
        Refresh();
    }

    public void SetCompleted(bool complete) {
        IsComplete = complete;
        if (complete) {
            // Every call with true restarts the pulse and replays the chime, even if the subgoal
            // was already complete.
            SubgoalCompletedTime = Game.Time;
            Audio.Play(AudioCueTypes.CHIME_SUCCESS, true, -1f, false);
        }

        Checkmark.Visible = complete;
    }

    public void Refresh() {
        SubgoalLocalizedText = Tr(Settings.LocId);
        if (Settings.ReplacementFunc != null) {
            var text = Settings.ReplacementFunc();
            // Every "%1" in the translated text is replaced with the function's result.
            LabelGoal.Text = SubgoalLocalizedText.Replace("%1", text);
        } else {
            LabelGoal.Text = SubgoalLocalizedText;
        }
    }

    public void Process(float elapsed) {
        if (!IsComplete) return;

        float timeSinceSubgoalComplete = Game.Time - SubgoalCompletedTime;
        if (timeSinceSubgoalComplete > SubgoalCompletedPulseDuration) {
            Checkmark.Modulate = Colors.White;
            return;
        }

        // The sine covers half a period over the pulse. At 0.5s t is 1, which gives a colour
        // halfway to yellow and a scale of 1.5. At 0s and 1s t is 0.5.
        float t = (float)Math.Sin(timeSinceSubgoalComplete / SubgoalCompletedPulseDuration * Math.PI) * 0.5f + 0.5f;
        Color color = Colors.White.Lerp(Colors.Yellow, t * 0.5f);
        Checkmark.Modulate = color;
        float scale = 1 + t * 0.5f;
        Checkmark.Scale = new Vector2(scale, scale);
    }
}
