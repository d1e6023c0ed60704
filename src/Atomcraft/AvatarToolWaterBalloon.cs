/*
 * Shows a water balloon tool sprite on the avatar, tinted each frame by the inventory's current
 * material. Init looks up the child nodes and must run before SetSize or Process, which
 * dereference the sprite.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarToolWaterBalloon : Node2D, IAvatarTool
{
    private Sprite2D WaterBalloonSprite;
    private Node2D WaterBalloonOrigin;

    public IAvatarTool Init(Avatar avatar)
    {
        WaterBalloonSprite = GetNode<Sprite2D>("WaterBalloonSprite");
        WaterBalloonOrigin = GetNode<Node2D>("WaterBalloonOrigin");

        return this;
    }

    void IAvatarTool.SetVisible(bool visible)
    {
        Visible = visible;
    }

    public void SetOrientation(float angle, ToolState state)
    {
        // Offsets the aim angle by a quarter turn, so an angle of 0 gives a rotation of pi/2.
        Rotation = angle + 0.5f * Mathf.Pi;
    }

    public void SetSize(float size)
    {
        WaterBalloonSprite.Scale = Vector2.One * size;
    }

    public void Use(Vector2I targetTile)
    {

    }

    public void Process(float delta)
    {
        if (MaterialColorIndex.TryGetColor(Game.Inventory.CurrentMaterialTypeId, 0, 0, 0, out Color color))
        {
            WaterBalloonSprite.Modulate = color;
        }
        else
        {
            WaterBalloonSprite.Modulate = new Color(1, 1, 1, 0.5f);
        }
    }
}
