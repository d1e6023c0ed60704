/*
 * Tracks a part's orientation as quarter turns plus a mirror flag, with rotate and flip operations
 * that keep Rotation in 0 to 3.
 */
namespace Atomcraft;

public class OrientationState
{
    public int Rotation; // 0, 1, 2, 3
    public bool Flipped;

    public CardinalDirection GetDirection()
    {
        CardinalDirection direction = CardinalDirection.Up;
        // Starting from Up, Utils.Rotate is applied once per quarter turn.
        for (var i = 0; i < Rotation; i++)
        {
            direction = Utils.Rotate(direction);
        }
        return direction;
    }

    public void Rotate90()
    {
        Rotation = (Rotation + 1) % 4;
    }

    public void FlipX()
    {
        // Mirroring swaps the values 1 and 3 and leaves 0 and 2 unchanged.
        Rotation = (4 - Rotation) % 4;
        Flipped = !Flipped;
    }

    public void FlipY()
    {
        // (6 - r) % 4 swaps the values 0 and 2 and leaves 1 and 3 unchanged.
        Rotation = (4 - Rotation + 2) % 4;
        Flipped = !Flipped;
    }

    public void RotateNeg90()
    {
        // Adding 3 instead of subtracting 1 avoids a negative remainder, so 0 becomes 3.
        Rotation = (Rotation + 3) % 4;
    }
}
