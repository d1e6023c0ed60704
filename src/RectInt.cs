/*
 * Integer rectangle stored as a corner plus a size and treated as half-open: it covers X up to but
 * not including X + width, and likewise for Y. Containment, the intersection test, overlap,
 * bounding union and clamping all follow that convention. ToRect2 converts it to Godot's float
 * rectangle.
 */
using Godot;

public struct RectInt
{
    public int X;
    public int Y;
    public int width;
    public int height;
    
    public Vector2I min => new Vector2I(X, Y);
    /// <summary>
    /// max is the exclusive corner, one past the last covered cell.
    /// </summary>
    public Vector2I max => new Vector2I(X + width, Y + height);

    // Constructor
    public RectInt(int X, int Y, int width, int height)
    {
        this.X = X;
        this.Y = Y;
        this.width = width;
        this.height = height;
    }

    public Rect2 ToRect2()
    {
        return new Rect2(X, Y, width, height);
    }
    
    // Check if point is inside rectangle
    public bool Contains(Vector2I point)
    {
        return point.X >= X && point.X < (X + width) && point.Y >= Y && point.Y < (Y + height);
    }
    
    // Alternative contains method with individual coordinates
    public bool Contains(int X, int Y)
    {
        return X >= this.X && X < (this.X + width) && Y >= this.Y && Y < (this.Y + height);
    }
    
    // Check if this rectangle intersects with another
    public bool Intersects(RectInt other)
    {
        // Strict comparisons mean rectangles that only share an edge do not intersect, for example
        // (0,0,2,2) and (2,0,2,2).
        return X < (other.X + other.width) && (X + width) > other.X &&
               Y < (other.Y + other.height) && (Y + height) > other.Y;
    }
    
    // Get intersection rectangle (overlapping area)
    public RectInt Intersection(RectInt other)
    {
        int left = Mathf.Max(X, other.X);
        int top = Mathf.Max(Y, other.Y);
        int right = Mathf.Min(X + width, other.X + other.width);
        int bottom = Mathf.Min(Y + height, other.Y + other.height);
        
        // With no overlap the width or height comes out zero or negative: (0,0,2,2) with (5,0,2,2)
        // gives left 5 and right 2, so width -3. Intersects tells whether the result is
        // meaningful.
        return new RectInt(left, top, right - left, bottom - top);
    }
    
    // Get union rectangle (bounding box containing both rectangles)
    public RectInt Union(RectInt other)
    {
        int left = Mathf.Min(X, other.X);
        int top = Mathf.Min(Y, other.Y);
        int right = Mathf.Max(X + width, other.X + other.width);
        int bottom = Mathf.Max(Y + height, other.Y + other.height);
        
        // The result also spans any gap between the two rectangles, so (0,0,1,1) with (3,3,1,1)
        // gives (0,0,4,4).
        return new RectInt(left, top, right - left, bottom - top);
    }
    
    // Clamp point to rectangle bounds
    public Vector2I Clamp(Vector2I point)
    {
        // The upper limit is the last covered cell, X + width - 1, so (0,0,10,10) clamps (15,-3)
        // to (9,0).
        int clampedX = Mathf.Clamp(point.X, X, X + width - 1);
        int clampedY = Mathf.Clamp(point.Y, Y, Y + height - 1);
        return new Vector2I(clampedX, clampedY);
    }
    
    public override string ToString()
    {
        return $"RectInt({X}, {Y}, {width}, {height})";
    }
}
