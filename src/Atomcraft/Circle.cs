/*
 * Precomputes, for every radius from 0 to MAX_RADIUS, a filled disc as one horizontal span per
 * row, plus its pixel count. Init must run before GetMask or GetPixelCount, because both lists
 * start empty.
 */
using System.Collections.Generic;
using Godot;


namespace Atomcraft;



/// <summary>
/// The span is inclusive at both ends, so StartX -2 and EndX 2 give a Length of 5.
/// </summary>
public struct RowSpan
{
    public int StartX;
    public int EndX;

    public int Length => EndX - StartX + 1;
}


public static class CircularMasks
{
    public const int MAX_RADIUS = 96;
    const int STARTING_INDEX = 0;

    static List<RowSpan[]> Masks = new List<RowSpan[]>();
    static List<int> PixelCounts = new List<int>();

    public static RowSpan[] GetMask(int radius)
    {
        if (radius < 0 || radius > MAX_RADIUS)
        {
            GD.PrintErr("Invalid radius: " + radius);
            return null;
        }


        return Masks[radius];
    }

    /// <summary>
    /// There is no range check here, unlike GetMask.
    /// </summary>
    public static int GetPixelCount(int radius)
    {
        return PixelCounts[radius];
    }

    public static void Init()
    {
        Masks = new List<RowSpan[]>();
        PixelCounts = new List<int>();

        for (int r = 0; r <= MAX_RADIUS; r++)
        {
            // Row offset -r is stored at index 0 and row r at index 2r.
            RowSpan[] maskRows = new RowSpan[r * 2 + 1];
            int pixelCount = 0;
            int rSquared = r * r;

            for (int rowIndex = -r; rowIndex <= r; rowIndex++)
            {
                // The float square root can land one off, so the two loops adjust xmax to the
                // largest value with xmax² + row² ≤ r². For r=1, rows -1, 0 and 1 give xmax 0, 1
                // and 0, which is 5 pixels.
                int xmax = Mathf.FloorToInt(Mathf.Sqrt(rSquared - rowIndex * rowIndex));

                while (xmax * xmax + rowIndex * rowIndex > rSquared)
                {
                    xmax--;
                }

                while ((xmax + 1) * (xmax + 1) + rowIndex * rowIndex <= rSquared)
                {
                    xmax++;
                }

                maskRows[rowIndex + r] = new RowSpan
                {
                    StartX = -xmax,
                    EndX = xmax,
                };

                pixelCount += xmax * 2 + 1;
            }

            Masks.Add(maskRows);
            PixelCounts.Add(pixelCount);
        }
    }
}
