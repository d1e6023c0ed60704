/*
 * Shows a localized save-status label that can pulse while it is on a timer. Init caches the child
 * Label and hides the control. SetMessage stores the message kind and countdown, rebuilds the text
 * and shows the label. ShowForDuration starts a timer that Process, given elapsed seconds each
 * frame, counts down until it hides the control.
 */
using System;
using Godot;

namespace Atomcraft;

public partial class SavingGameMessage : Control
{
    Label Label;
    SavingGameMessageType SavingGameMessageType;
    int SecondsRemaining;
    float ShowDurationTotal;
    float ShowDuration;

    public SavingGameMessage Init()
    {
        Label = GetNode<Label>("Label");
        OnLocalizationChanged();
        Visible = false;
        return this;
    }

    public void OnLocalizationChanged()
    {
        // An about-to-save message with zero seconds, or any type not matched below, leaves the
        // label's text unchanged.
        if (SavingGameMessageType == SavingGameMessageType.AboutToSaveGame && SecondsRemaining > 0)
            Label.Text = Tr("NOTE_ABOUT_TO_SAVE_GAME").Replace("%1", SecondsRemaining.ToString());
        else if(SavingGameMessageType == SavingGameMessageType.Saved)
            Label.Text = Tr("NOTE_SAVED_GAME");
    }

    public void SetMessage(SavingGameMessageType savingGameMessageType, int secondsRemaining = 0)
    {
        SavingGameMessageType = savingGameMessageType;
        SecondsRemaining = secondsRemaining;
        OnLocalizationChanged();
        Visible = true;
    }

    public void ShowForDuration(float duration)
    {
        ShowDurationTotal = duration;
        ShowDuration = duration;
        Visible = true;
    }

    public void Process(float elapsed)
    {
        if (ShowDuration > 0)
        {
            ShowDuration -= elapsed;
            if(ShowDuration <= 0)
            {
                Visible = false;
                Scale = Vector2.One;
            }
            else
            {
                // t falls from 1 toward 0, so sin(t·π) rises to 1 at the midpoint and falls back.
                // With a duration of 2 and 1 second left, t is 0.5 and the scale peaks at 1.1.
                float t = ShowDuration / ShowDurationTotal;
                float pulse = 1 + (float)System.Math.Sin(t * Mathf.Pi) * 0.1f;
                Scale = Vector2.One * pulse;
            }
        }
    }
}
