/*
 * Follows the same on/off toggle pattern as the fill toggle, but Init loads its own on and off
 * textures instead of taking them as arguments; the state starts enabled and each button press
 * inverts it.
 */
using Godot;

namespace Atomcraft;

public partial class EditorToolOverwriteToggle : Control
{
    private TextureRect TextureRect;
    private Button Button;
    private Texture2D EnabledTexture;
    private Texture2D DisabledTexture;

    public bool IsEnabled { get; private set; }

    public EditorToolOverwriteToggle Init()
    {
        // CacheMode.Reuse returns the already cached resource when the same path has been loaded
        // before.
        Texture2D EnabledTexture = ResourceLoader.Load<Texture2D>("res://Art/UI/editor_tool_overwrite_on.png", cacheMode: ResourceLoader.CacheMode.Reuse);
        Texture2D DisabledTexture = ResourceLoader.Load<Texture2D>("res://Art/UI/editor_tool_overwrite_off.png", cacheMode: ResourceLoader.CacheMode.Reuse);

        TextureRect = GetNode<TextureRect>("TextureRect");
        Button = GetNode<Button>("Button");
        Button.Pressed += OnButtonPressed;

        // The locals shadow the fields, so this. is needed here to store them.
        this.EnabledTexture = EnabledTexture;
        this.DisabledTexture = DisabledTexture;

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
