/*
 * Tints only the suit layer of a minimap avatar. Init looks up both child textures, so it must run
 * before SetColor, and it resets the tint to white.
 */
using Godot;

public partial class MinimapAvatar : Control
{
    private TextureRect Uncolored;
    private TextureRect Suit;

    private Color Color;
    public void SetColor(Color color)
    {
        this.Color = color;
        this.Suit.Modulate = Color;
    }

    public void Init()
    {
        this.Uncolored = GetNode<TextureRect>("Uncolored");
        this.Suit = GetNode<TextureRect>("Suit");
        SetColor(new Color(1f, 1f, 1f));
    }
}
