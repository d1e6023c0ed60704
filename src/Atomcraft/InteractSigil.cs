using Godot;
using MessagePack;
using MessagePack.Resolvers;
using System.Collections.Concurrent;
using static Godot.MultiplayerApi;

namespace Atomcraft;

// Displayed when interacting requires holding an interact button

public partial class InteractSigil : TextureRect
{
    private static Avatar Avatar;

    private static Texture2D SigilTextureKB;
    private static Texture2D SigilTextureGamepad;

    const float STARTING_HEIGHT = 50;      // The initial vertical offset above the avatar, expressed in original, unscaled pixel coordinates.
    const float RISE_HEIGHT = 25;      // The total amount of vertical distance this travels, expressed in original, unscaled pixel coordinates.
    const float DURATION_TO_RISE = 0.185f; // The amount of time this will spend floating upward.
    static float DurationRemainingToRise = 0;

    private Vector2 CENTER_OFFSET = new Vector2(-20, -20);

    public static InteractSigil Instance { get; private set; }

    public InteractSigil Init()
    {
        Instance = this;
        SigilTextureKB = ResourceLoader.Load<Texture2D>("res://Art/UI/ui_interact_sigil_kb.png");
        SigilTextureGamepad = ResourceLoader.Load<Texture2D>("res://Art/UI/ui_interact_sigil_joypad.png");
        Visible = false;
        return this;
    }

    /// <summary>
    /// Any other device value leaves the current texture unchanged. Instance must already be set by
    /// Init.
    /// </summary>
    public static void OnInputDeviceChanged()
    {
        if (InputManager.Device == InputDevice.MouseAndKeyboard)
        {
            Instance.Texture = SigilTextureKB;
        }
        else if (InputManager.Device == InputDevice.Gamepad)
        {
            Instance.Texture = SigilTextureGamepad;
        }
    }

    public static void Show(bool show, Avatar avatar)
    {
        // Only a hidden-to-visible change restarts the rise and captures the avatar; repeated show
        // calls while visible keep the animation running.
        if (show && !Instance.Visible)
        {
            Instance.Visible = true;
            DurationRemainingToRise = 0;
            Avatar = avatar;
        }
        else if (!show && Instance.Visible)
        {
            Instance.Visible = false;
        }
    }

    public void Process(float elapsed)
    {
        if (!IsInstanceValid(Avatar) || Avatar.IsDead)
        {
            Instance.Visible = false;
            return;
        }

        // Despite its name this counts up from zero; Show resets it to zero each time the sigil
        // becomes visible, restarting the rise and fade.
        DurationRemainingToRise += elapsed;

        // Clamping keeps progress at most 1, so the sigil stops at full height and full opacity
        // instead of overshooting.
        if (DurationRemainingToRise >= DURATION_TO_RISE)
        {
            DurationRemainingToRise = DURATION_TO_RISE;
        }

        // Example: 0.0925s elapsed gives progress 0.5, so height is 50 + 25 * 0.5 = 62.5 and alpha
        // is 0.5.
        float progress = DurationRemainingToRise / DURATION_TO_RISE;

        // Update the position. We need to move directly on top of the avatar.
        // Assume the pivot is in the top-left.
        Vector2 avatarScreenPosition = Utils.ToScreenPosition(Avatar.GlobalPosition);
        float height = STARTING_HEIGHT + RISE_HEIGHT * progress;
        // Vector2.Up is negative Y in Godot, so a larger height places the sigil higher on screen;
        // CENTER_OFFSET then shifts the top-left pivot by (-20, -20).
        GlobalPosition = avatarScreenPosition + height * Vector2.Up + CENTER_OFFSET;

        // Update the alpha.
        Modulate = new Color(1, 1, 1, progress);
    }
}
