/*
 * Shows the jetpack's body and flame animations for each input frame, choosing animation names
 * from the JetpackSpeed upgrade level. Init must run first, because it looks up the two child
 * sprites that every other method uses. Refresh is then called every frame and does nothing while
 * Mode holds the enum's default value.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarJetpack : Node2D
{
    public bool IsOn => Mode != default;
    public JetpackMode Mode { get; private set; } = JetpackMode.Impulse;

    protected AnimatedSprite2D JetpackFlame;
    protected AnimatedSprite2D JetpackSprite;

    public void SetMode(JetpackMode mode)
    {
        Mode = mode;
    }

    public AvatarJetpack Init()
    {
        JetpackFlame = GetNode<AnimatedSprite2D>("JetpackFlame");
        JetpackFlame.Play("off");

        JetpackSprite = GetNode<AnimatedSprite2D>("JetpackSprite");
        return this;
    }

    public void OnPaused()
    {
        JetpackFlame.Pause();
    }

    public void OnUnpaused()
    {
        // Play with no name resumes the animation that Pause stopped.
        JetpackFlame.Play();
    }

    public void Refresh(InputFrame inputFrame)
    {
        if (!IsOn)
            return;

        // Upgrade levels 0 to 3 map to the animations "1" to "4", and any other level, such as 7,
        // falls back to "1".
        switch (Utils.GetUpgradeLevelOrDefault("JetpackSpeed"))
        {
            case 0: JetpackSprite.Play("1"); break;
            case 1: JetpackSprite.Play("2"); break;
            case 2: JetpackSprite.Play("3"); break;
            case 3: JetpackSprite.Play("4"); break;
            default: JetpackSprite.Play("1"); break;
        }

        // In Impulse mode the flame shows only while jump is held; releasing jump switches the
        // flame to "off" and skips the sound cue.
        if (Mode == JetpackMode.Impulse)
        {
            JetpackFlame.Visible = inputFrame.JumpHeld;

            if (!inputFrame.JumpHeld)
            {
                JetpackFlame.Play("off");
                return;
            }

            switch (Utils.GetUpgradeLevelOrDefault("JetpackSpeed"))
            {
                case 0: JetpackFlame.Play("1"); break;
                case 1: JetpackFlame.Play("2"); break;
                case 2: JetpackFlame.Play("3"); break;
                case 3: JetpackFlame.Play("4"); break;
                default: JetpackFlame.Play("1"); break;
            }

            if (inputFrame.JumpJustPressed)
                Audio.Play(AudioCueTypes.JUMP_GRASS);
        }
        else if (Mode == JetpackMode.Hover)
        {
            // Hover keeps the flame lit whatever the jump input is.
            JetpackFlame.Visible = true;

            switch (Utils.GetUpgradeLevelOrDefault("JetpackSpeed"))
            {
                case 0: JetpackFlame.Play("1"); break;
                case 1: JetpackFlame.Play("2"); break;
                case 2: JetpackFlame.Play("3"); break;
                case 3: JetpackFlame.Play("4"); break;
                default: JetpackFlame.Play("1"); break;
            }
        }
    }
}
