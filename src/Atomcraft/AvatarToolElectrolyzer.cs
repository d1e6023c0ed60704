/*
 * Electrolyzer tool for the avatar: Init caches two child nodes, and SetOrientation rotates the
 * node to the aim, flipping the sprite when aiming leftward.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarToolElectrolyzer : Node2D, IAvatarTool
{
    private Sprite2D ElectrolyzerSprite;
    private Node2D ElectrolyzerOrigin;

    public IAvatarTool Init(Avatar avatar)
    {
        ElectrolyzerSprite = GetNode<Sprite2D>("ElectrolyzerSprite");
        ElectrolyzerOrigin = GetNode<Node2D>("ElectrolyzerOrigin");
        return this;
    }
    public void SetOrientation(float angle, ToolState state)
    {
        Rotation = angle;
        // For angles beyond a quarter turn, such as Pi, rotation alone draws the sprite upside
        // down, and the vertical flip keeps it upright.
        ElectrolyzerSprite.FlipV = Mathf.Abs(angle) > Mathf.Pi / 2;
    }

    void IAvatarTool.SetVisible(bool visible)
    {
        base.SetVisible(visible);
    }
    
    public void Use(Vector2I targetTile)
    {
    }

    public void Process(float delta)
    {
    }
}
