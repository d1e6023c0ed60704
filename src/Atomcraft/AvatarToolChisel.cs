/*
 * Animates a chisel stab: Use stores the target tile and starts a 0.15 second timer, and each
 * Process call moves the sprite out toward that tile and back.
 */
using Godot;
using MessagePack;

namespace Atomcraft;
public partial class AvatarToolChisel : Node2D, IAvatarTool
{
    private Avatar Avatar;
    private Sprite2D ChiselSprite;
    private Vector2I TargetTile;

    private const float DURATION_TOTAL = .15f;
    private float DurationRemaining;

    public IAvatarTool Init(Avatar avatar)
    {
        Avatar = avatar;
        ChiselSprite = GetNode<Sprite2D>("ChiselSprite");

        return this;
    }

    void IAvatarTool.SetVisible(bool visible)
    {
        base.SetVisible(visible);
    }

    public void SetOrientation(float angle, ToolState state)
    {
        Rotation = angle;
    }

    public void Use(Vector2I targetTile)
    {
        TargetTile = targetTile;
        DurationRemaining = DURATION_TOTAL;
    }

    public void Process(float delta)
    {
        // Animation
        if (DurationRemaining > 0)
        {
            // Because progress peaks at 0.5, the 1.5 scale moves the sprite at most three quarters
            // of the way to the target.
            Vector2 diff = (Utils.TileposToGlobal(TargetTile) - Utils.TileposToGlobal(Avatar.TilePos)) * 1.5f;

            float timeProgress = 1 - DurationRemaining / DURATION_TOTAL;
            // Folds progress into a rise and fall: 0.7 becomes 0.3, so the sprite returns during
            // the second half.
            if (timeProgress > .5f)
                timeProgress = 1 - timeProgress;

            ChiselSprite.GlobalPosition = GlobalPosition + diff * timeProgress;
            DurationRemaining -= delta;
            if (DurationRemaining <= 0)
            {
                // Snapping home on the last frame keeps the sprite from staying slightly offset.
                DurationRemaining = 0;
                ChiselSprite.GlobalPosition = GlobalPosition;
            }
        }
    }
}
