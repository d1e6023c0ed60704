/*
 * Gathers its SparklingStar children into a static pool on Init. Any code can then light one at a
 * tile through static TriggerStar, and Process advances every star's timer. Init must run before
 * either is used.
 */
using System.Collections.Generic;
using Godot;

namespace Atomcraft;

public partial class SparklingStars : Node2D
{
    static List<SparklingStar> Stars;

    public SparklingStars Init()
    {
        Stars = new List<SparklingStar>();
        foreach (var child in GetChildren())
        {
            if (child is SparklingStar star)
            {
                star.Init();
                Stars.Add(star);
            }
        }
        GD.Print($"SparklingStars initialized with {Stars.Count} stars");

        return this;
    }

    public static void TriggerStar(int x, int y)
    {
        foreach (var star in Stars)
        {
            // Takes the first hidden star. If every star is visible, the request is dropped.
            if (star.Visible == false)
            {
                star.Appear(x, y);
                break;
            }
        }
    }

    public void Process(float elapsed)
    {
        foreach (var star in Stars)
        {
            star.Process(elapsed);
        }
    }
}
