/*
 * Shows a tool's upgraded toolbar icon, tints and animates a child laser charge bar, and plays a
 * short scale pulse. Init must run first because it fetches the LaserBar child that
 * RefreshLaserBar uses. Process is a plain method, so the caller must pass it each frame's delta.
 */
using Godot;
using Godot.Collections;
using static Godot.WebSocketPeer;

namespace Atomcraft;

public partial class ToolIcon : TextureRect
{
    private AnimatedSprite2D LaserBar;
    private ToolType ToolType;

    /// <summary>
    /// Seconds left in the current pulse; at zero or below, Process returns at once.
    /// </summary>
    private float PulseTimeRemaining = 0f;
    private const float PULSE_DURATION = 0.2f;
    private const float PULSE_MAX_MODIFIER = 1.1f;
    private const float BASE_SCALE = 5f;

    public ToolIcon Init(ToolType toolType)
    {
        ToolType = toolType;
        LaserBar = GetNode<AnimatedSprite2D>("LaserBar");
        Refresh();
        return this;
    }

    public void SetToolType(ToolType toolType)
    {
        ToolType = toolType;

        Refresh();
    }

    public void Refresh()
    {
        if (ToolType != null)
        {
            Texture = ToolType.GetUpgradedToolbarIcon();
        }
        else
        {
            Texture = null;
        }
    }

    public void RefreshLaserBar()
    {
        // The bar animation is picked by name, from the bar level of the charge fraction turned
        // into a number string.
        LaserBar.Play(Strings.GetNumberString(Laser.GetBarAnimLevel(Simulation.ElectricityChargeFrac)), 1f);
        LaserBar.Modulate = Laser.GetColor(InputManager.LaserStrength);
    }

    public void StartPulseEffect()
    {
        PulseTimeRemaining = PULSE_DURATION;
    }

    public void Process(float delta)
    {
        if (PulseTimeRemaining <= 0)
            return;

        PulseTimeRemaining -= delta;
        // Progress runs from 0 to 1 over the pulse, so the sine rises and falls once and the
        // modifier peaks at 1.1 halfway.
        float progress = Mathf.Clamp(1f - (PulseTimeRemaining / PULSE_DURATION), 0f, 1f);
        float pulseModifier = 1f + (PULSE_MAX_MODIFIER - 1f) * Mathf.Sin(progress * Mathf.Pi);
        // Example: at progress 0.5 the modifier is 1.1, and Lerp(5, 5.5, 1.1) gives 5.55.
        float newScale = Mathf.Lerp(BASE_SCALE, BASE_SCALE * 1.1f, pulseModifier);
        this.Scale = Vector2.One * newScale;

        // Snap back to the base scale so the last frame's overshoot of the timer leaves no
        // leftover scale.
        if (PulseTimeRemaining <= 0)
        {
            PulseTimeRemaining = 0f;
            this.Scale = new Vector2(BASE_SCALE, BASE_SCALE);
        }
    }
}
