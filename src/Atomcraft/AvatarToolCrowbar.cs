/*
 * Crowbar tool for the avatar: Init caches its child sprite and returns itself, and SetOrientation
 * rotates the whole node straight to the aim angle.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarToolCrowbar : Node2D, IAvatarTool
{
    Sprite2D CrowbarSprite;
    
    public IAvatarTool Init(Avatar avatar)
    {
        CrowbarSprite = GetNode<Sprite2D>("CrowbarSprite");
        return this;
    }
    
    public void SetOrientation(float angle, ToolState state)
    {
        Rotation = angle;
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
