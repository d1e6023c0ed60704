/*
 * Holds one timed region of tiles centred on TilePos, whose circular footprint comes from
 * CircularMasks row spans. Process counts the lifetime down, and GridMasks drops the mask once
 * IsFinished is set.
 */
using Godot;

namespace Atomcraft;

public class GridMask
{
    private Vector2I TilePos;

    // Radius does not include the center tile
    // e.g. Radius 0 means just one tile in the size of a pixel
    private int Radius;
    private float Lifetime;

    /// <summary>
    /// Inclusive bounding box: radius 3 at (10,10) spans (7,7) to (13,13).
    /// </summary>
    public Vector2I MinTilePos => TilePos - new Vector2I(Radius, Radius);
    public Vector2I MaxTilePos => TilePos + new Vector2I(Radius, Radius);

    public int Diameter => Radius * 2;
    public bool IsFinished { get; private set; }

    public bool IsFilled(Vector2I offset)
    {
        RowSpan[] rows = CircularMasks.GetMask(Radius);
        // offset is relative to the centre, so Y = -Radius maps to row 0. Rows outside the mask
        // count as empty, and StartX and EndX bound each row inclusively.
        int rowIndex = offset.Y + Radius;
        if (rowIndex < 0 || rowIndex >= rows.Length)
            return false;

        RowSpan row = rows[rowIndex];
        return offset.X >= row.StartX && offset.X <= row.EndX;
    }


    private float TimeLeft;
    public GridMask(Vector2I tilePos, int radius, float lifetime)
    {
        TilePos = tilePos;
        Radius = radius;
        Lifetime = lifetime;
        TimeLeft = lifetime;
        IsFinished = false;
    }

    public void Process(float delta)
    {
        if (IsFinished)
            return;

        TimeLeft -= delta;
        if (TimeLeft <= 0)
        {
            IsFinished = true;
        }
    }

}
