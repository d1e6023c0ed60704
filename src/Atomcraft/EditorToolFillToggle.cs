/*
 * Shows a two-state fill toggle: a child Button flips IsEnabled, and a child TextureRect shows
 * whichever of two caller-supplied textures matches that state.
 */
using Godot;

namespace Atomcraft;

public partial class EditorToolFillToggle : Control
{
    private TextureRect TextureRect;
    private Button Button;
    private Texture2D EnabledTexture;
    private Texture2D DisabledTexture;

    public bool IsEnabled { get; private set; }

    /// <summary>
    /// Must run before SetEnabled or any press, since it resolves the child nodes and hooks the
    /// click handler; it returns this so it can be chained.
    /// </summary>
    public EditorToolFillToggle Init(Texture2D enabledTexture, Texture2D disabledTexture)
    {
        TextureRect = GetNode<TextureRect>("TextureRect");
        Button = GetNode<Button>("Button");
        Button.Pressed += OnButtonPressed;

        EnabledTexture = enabledTexture;
        DisabledTexture = disabledTexture;

        IsEnabled = true;
        TextureRect.Texture = EnabledTexture;
        return this;
    }

    public void SetEnabled(bool enabled)
    {
        IsEnabled = enabled;
        TextureRect.Texture = IsEnabled ? EnabledTexture : DisabledTexture;
    }

    private void OnButtonPressed()
    {
        IsEnabled = !IsEnabled;
        TextureRect.Texture = IsEnabled ? EnabledTexture : DisabledTexture;
    }
}
