/*
 * Drill tool for the avatar: Init caches its animated sprite and returns itself for chaining.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarToolDrill : Node2D, IAvatarTool
{
    AnimatedSprite2D DrillAnim;
    
    public IAvatarTool Init(Avatar avatar)
    {
        DrillAnim = GetNode<AnimatedSprite2D>("DrillAnim");
        return this;
    }
    
    public void SetOrientation(float angle, ToolState state)
    {
        // Adds a quarter turn to the aim, so an angle of 0 gives a rotation of Pi/2.
        Rotation = angle + Mathf.Pi / 2;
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
