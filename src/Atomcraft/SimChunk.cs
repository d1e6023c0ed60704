/*
 * Models a rectangular block of simulation cells with value equality, perimeter tests and a
 * four-way quadrant split.
 */
using System.Text.Json.Serialization;
using Godot;

namespace Atomcraft;

public struct SimChunk(int x, int y, int width, int height)
{
    public int X = x;
    public int Y = y;
    public int width = width;
    public int height = height;
    /// <summary>
    /// Exclusive bounds set once at construction; later edits to X, Y, width or height leave them
    /// stale.
    /// </summary>
    public int MaxX = x + width;
    public int MaxY = y + height;
    public Vector2I min => new Vector2I(X, Y);
    public Vector2I max => new Vector2I(MaxX, MaxY);

    public ChunkOrigin GetChunkOrigin() {
        return new(X, Y);
    }

    /// <summary>
    /// For a 4x4 chunk at the origin, (3, 1) is on the border and (1, 1) is not.
    /// </summary>
    public bool IsBorder(int x, int y) {
        if (y >= Y && y < MaxY) {
            if (x == X || x == MaxX - 1) return true;
        }
        if (x >= X && x < MaxX) {
            if (y == Y || y == MaxY - 1) return true;
        }
        return false;
    }

    /// <summary>
    /// Quadrants run row by row: 1 and 3 take the right half, 2 and 3 the higher-Y half; odd sizes
    /// drop the last row or column.
    /// </summary>
    public RectInt GetQuadrant(int quadrant) {
        int x = X + (quadrant % 2) * (width / 2);
        int y = Y + (quadrant / 2) * (height / 2);
        return new(x, y, width / 2, height / 2);
    }
    /// <summary>
    /// w and h come out as exclusive end coordinates, not sizes.
    /// </summary>
    public void GetQuadrantExtents(int quadrant, out int x, out int y, out int w, out int h) {
        x = X + (quadrant % 2) * (width / 2);
        y = Y + (quadrant / 2) * (height / 2);
        w = x + (width / 2);
        h = y + (height / 2);
    }
    
    public override bool Equals(object obj) {
        if (obj is SimChunk other) {
            return X == other.X && Y == other.Y && width == other.width && height == other.height;
        }
        return false;
    }
    
    public static bool operator ==(SimChunk a, SimChunk b) {
        return a.X == b.X && a.Y == b.Y && a.width == b.width && a.height == b.height;
    }

    public static bool operator !=(SimChunk a, SimChunk b) {
        return !(a == b);
    }
    
    /// <summary>
    /// Hashes the fields Equals compares, so equal chunks hash alike.
    /// </summary>
    public override int GetHashCode() {
        unchecked {
            int hash = 17;
            hash = hash * 23 + X.GetHashCode();
            hash = hash * 23 + Y.GetHashCode();
            hash = hash * 23 + width.GetHashCode();
            hash = hash * 23 + height.GetHashCode();
            return hash;
        }
    }
}
