/*
 * MinY and MaxY bound a band, paired with minimum and maximum dim colors and spotlight radii. Both
 * dim colors start transparent.
 */
using Godot;


public class ShadowStrata
{
    public float MinY;
    public float MaxY;
    public Color MinDimColor = Colors.Transparent;
    public Color MaxDimColor = Colors.Transparent;

    public float MinSpotlightRadius;
    public float MaxSpotlightRadius;
}
