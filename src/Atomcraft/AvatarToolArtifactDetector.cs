/*
 * An avatar tool whose pose never follows the aim, and whose Use and Process do nothing.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarToolArtifactDetector : Node2D, IAvatarTool
{
    private Sprite2D ArtifactDetectorSprite;

    public IAvatarTool Init(Avatar avatar)
    {
        ArtifactDetectorSprite = GetNode<Sprite2D>("Sprite2D");
        return this;
    }

    void IAvatarTool.SetVisible(bool visible) => SetVisible(visible);

    public void SetOrientation(float angle, ToolState state)
    {
        // It is always turned half a turn, whatever angle is passed.
        Rotation = Mathf.Pi;
    }

    public void Use(Vector2I targetTile) { }
    public void Process(float delta) { }
}
