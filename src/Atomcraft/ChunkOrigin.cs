/*
 * Integer chunk coordinates with value equality and a matching hash, so they can serve as
 * dictionary keys. MessagePack serializes them with field names as keys.
 */
using System;
using MessagePack;
using Godot;

namespace Atomcraft;

[Serializable]
[MessagePackObject(keyAsPropertyName: true)]
public struct ChunkOrigin
{
    public int X;
    public int Y;

    public ChunkOrigin(int x, int y)
    {
        X = x;
        Y = y;
    }

    public ChunkOrigin(Vector2I vector)
    {
        X = vector.X;
        Y = vector.Y;
    }

    /// <summary>
    /// The cast truncates toward zero, so (-1.5, 2.7) becomes (-1, 2).
    /// </summary>
    public ChunkOrigin(Vector2 vector)
    {
        X = (int)vector.X;
        Y = (int)vector.Y;
    }

    public override string ToString() => $"({X},{Y})";

    public static Vector2I operator +(ChunkOrigin a, Vector2I b) => new(a.X + b.X, a.Y + b.Y);
    public static bool operator ==(ChunkOrigin a, ChunkOrigin b) => a.X == b.X && a.Y == b.Y;
    public static bool operator !=(ChunkOrigin a, ChunkOrigin b) => a.X != b.X || a.Y != b.Y;

    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        ChunkOrigin other = (ChunkOrigin)obj;
        return this == other;
    }

    /// <summary>
    /// With XOR, (a,b) and (b,a) get the same hash, and every (x,x) hashes to 0.
    /// </summary>
    public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode();


    public Vector2I ToPlanetSegmentOrigin()
    {
        // Integer division truncates toward zero, so X=200 gives 192 and Y=-10 gives 0, not -128.
        int planetX = (X / 192) * 192;
        int planetY = (Y / 128) * 128;
        return new Vector2I(planetX, planetY);
    }

    public Vector2I ToVector2I() => new(X, Y);
}
