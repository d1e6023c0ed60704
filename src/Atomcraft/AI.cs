/*
 * A frame-animated pixel sprite placed at a grid position. CurrentFrameIndex picks a frame from
 * Frames, and Rect and GetPixel read that frame's size and pixels in world coordinates. Step is an
 * empty hook for subclasses.
 */
using System.Collections.Generic;
using Godot;
namespace Atomcraft;

public class AI
{
    public Vector2I Position;
    public List<AIFrame> Frames;
    public int CurrentFrameIndex;
    public int TicksWithinCurrentFrame;

    public AIFrame CurrentFrame => Frames[CurrentFrameIndex];
    public int CurrentFrameDuration => CurrentFrame.DurationInTicks;
    public RectInt Rect => new(Position.X, Position.Y, CurrentFrame.Pixels.GetLength(0), CurrentFrame.Pixels.GetLength(1));
    public int GetPixel(int x, int y)
    {
        // World coordinates are shifted by Position before indexing and must lie inside Rect; e.g.
        // Position (10,4) with x=12, y=5 reads Pixels[2,1].
        return CurrentFrame.Pixels[x - Position.X, y - Position.Y];
    }
    public int GetPixel(Vector2I targetpos)
    {
        Vector2I relpos = targetpos - Position;
        return CurrentFrame.Pixels[relpos.X, relpos.Y];
    }

    public AI(Vector2I position)
    {
        Position = position;
        CurrentFrameIndex = 0;
        TicksWithinCurrentFrame = 0;
    }

    public virtual void Step(SimSnapshot state) { }
}
