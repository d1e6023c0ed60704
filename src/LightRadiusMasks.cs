using Godot;
using System.Collections.Generic;

/// <summary>
/// LightRadiusMasks provides masks indicating brightness distribution,
/// centered and of the correct size for lights of various radii.
/// </summary>
public static class LightRadiusMasks
{
    /// <summary>
    /// Radii from 2 to this value inclusive each get a precomputed mask.
    /// </summary>
    public const int MAX_LIGHT_RANGE_FROM_PIXEL = 64;
    private const int STARTING_INDEX = 2;
    
    private static List<float[,]> Masks = new List<float[,]>();
    
    public static float[,] GetMask(int radius)
    {
        if (radius < 2 || radius > MAX_LIGHT_RANGE_FROM_PIXEL)
        {
            GD.PrintErr($"Invalid radius: {radius}");
            return null;
        }
        // Masks begin at radius 2, so radius 2 is index 0 and radius 64 is index 62.
        int index = radius - STARTING_INDEX;
        return Masks[index];
    }

    /// <summary>
    /// Initialize the masks for all radii.
    /// </summary>
    public static void Init()
    {
        // Rebuilt from scratch so calling Init again does not append duplicate masks.
        Masks = new List<float[,]>();

        // Create masks
        for (int radius = STARTING_INDEX; radius <= MAX_LIGHT_RANGE_FROM_PIXEL; radius++)
        {
            // Side length 2r+1 centres the light on the middle cell, e.g. radius 2 gives a 5 by 5
            // mask.
            float[,] mask = new float[radius * 2 + 1, radius * 2 + 1];

            // Loop through each pixel in the mask, calculate distance from center, then
            // lerp between 0 and 1 brightness depending on distance.
            for (int y = -radius; y <= radius; y++)
            {
                for (int x = -radius; x <= radius; x++)
                {
                    float distance = Mathf.Sqrt(x * x + y * y);
                    // Falls linearly from 1 at the centre to 0 at the radius; at distance 1 of
                    // radius 4 it is 0.75.
                    float brightness = 1 - (distance / radius);
                    if (distance <= radius)
                    {
                        mask[y + radius, x + radius] = brightness;
                    }
                    else
                    {
                        // Corner cells beyond the radius would give negative brightness, so they
                        // are set to zero.
                        mask[y + radius, x + radius] = 0;
                    }
                }
            }
            Masks.Add(mask);
        }
    }
}
