/// <summary>
/// Directions in clockwise order starting from up, with values 0 through 3.
/// </summary>
public enum CardinalDirection
{
    Up,
    Right,
    Down,
    Left
}
