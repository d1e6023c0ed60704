/*
 * Shows a wrench sprite that turns with the aim angle unchanged; Init caches the sprite node,
 * while Use and Process do nothing.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarToolWrench : Node2D, IAvatarTool
{
    private Sprite2D WrenchSprite;

    public IAvatarTool Init(Avatar avatar)
    {
        WrenchSprite = GetNode<Sprite2D>("WrenchSprite");

        return this;
    }

    void IAvatarTool.SetVisible(bool visible)
    {
        Visible = visible;
    }

    public void SetOrientation(float angle, ToolState state)
    {
        Rotation = angle;
    }

    public void Use(Vector2I targetTile)
    {
        
    }

    public void Process(float delta)
    {
        
    }
}
