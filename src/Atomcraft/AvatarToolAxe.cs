/*
 * An avatar tool that only turns toward the aim angle, while Use and Process do nothing.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarToolAxe : Node2D, IAvatarTool
{
    private Sprite2D AxeSprite;

    public IAvatarTool Init(Avatar avatar)
    {
        AxeSprite = GetNode<Sprite2D>("AxeSprite");
        return this;
    }

    void IAvatarTool.SetVisible(bool visible) => SetVisible(visible);

    public void SetOrientation(float angle, ToolState state)
    {
        // The angle is applied directly in radians, and the tool state is ignored.
        Rotation = angle;
    }

    public void Use(Vector2I targetTile) { }
    public void Process(float delta) { }
}
