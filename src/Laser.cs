using Godot;

/// <summary>
/// Defines properties of and related functions for Quantum Beamer.
/// </summary>
public static class Laser
{
    /// <summary>
    /// Returns the color of the laser depending on the strength.
    /// </summary>
    public static Color GetColor(int strength)
    {
        // Strengths 1 to 7 map to rainbow order ending in white; any other value is transparent.
        switch (strength)
        {
            case 1:
                return Colors.Red;
            case 2:
                return Colors.Orange;
            case 3:
                return Colors.Yellow;
            case 4:
                return Colors.Green;
            case 5:
                return Colors.Blue;
            case 6:
                return Colors.Purple;
            case 7:
                return Colors.White;
            default:
                return Colors.Transparent;
        }
    }
    
    public static int GetBarAnimLevel(float chargeFrac)
    {
        // Maps a charge fraction to levels 0 to 7; a fraction of 1.0 would give 8, so it is
        // clamped to 7, and negatives clamp to 0.
        return Mathf.Clamp(Mathf.FloorToInt(chargeFrac * 8), 0, 7);
    }
}
