using Godot;

namespace Atomcraft;

public partial class AvatarToolBlenderGun : Node2D, IAvatarTool
{
    private AnimatedSprite2D BlenderGunAnim;

    public IAvatarTool Init(Avatar avatar)
    {
        BlenderGunAnim = GetNode<AnimatedSprite2D>("BlenderGunAnim");
        return this;
    }

    void IAvatarTool.SetVisible(bool visible) => SetVisible(visible);

    /// <summary>
    /// The gun follows the aim angle, offset by a quarter turn for its mount.
    /// </summary>
    public void SetOrientation(float angle, ToolState state)
    {
        Rotation = angle + Mathf.Pi / 2; // Pi/2 is needed to line up the horizontal gun with the vertical gun shoulder mount
        // Beyond a quarter turn either way the gun points backwards, so the sprite is mirrored
        // vertically.
        BlenderGunAnim.FlipV = Mathf.Abs(angle) > Mathf.Pi / 2; // If the gun is swinging "backwards", we need to flip it vertically so it's not upside-down
    }

    public void Use(Vector2I targetTile) { }
    public void Process(float delta) { }
}
