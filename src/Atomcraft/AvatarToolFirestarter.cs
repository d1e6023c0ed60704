/*
 * Firestarter tool for the avatar: Init caches its animated sprite and returns itself, and
 * SetOrientation rotates the node directly to the aim angle with no offset.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarToolFirestarter : Node2D, IAvatarTool
{
    AnimatedSprite2D FirestarterAnim;
    
    public IAvatarTool Init(Avatar avatar)
    {
        FirestarterAnim = GetNode<AnimatedSprite2D>("FirestarterAnim");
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
