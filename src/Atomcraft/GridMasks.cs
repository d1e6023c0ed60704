/*
 * Keeps the live list of GridMask instances. AddMask builds a mask from a GridMaskSettings value.
 * Once Init has created the list, Process first drops masks that are already finished and then
 * advances the rest by delta.
 */
using System.Collections.Generic;
using Godot;
using MessagePack;

namespace Atomcraft;

public struct GridMaskSettings
{
    public Vector2I TilePos { get; set; }
    public int Radius { get; set; }
    public float Lifetime { get; set; }
}

public static class GridMasks
{
    public static List<GridMask> Masks { get; private set; }
    private static bool IsActive = false;

    public static void Init()
    {
        Masks = new();
    }

    public static void AddMask(GridMaskSettings settings)
    {
        var mask = new GridMask(settings.TilePos, settings.Radius, settings.Lifetime);
        Masks.Add(mask);
        IsActive = true;
    }

    public static void Process(float delta)
    {
        // Walking backwards keeps removal by index valid. A mask that finishes during this pass
        // stays listed until the next Process.
        for (int i = Masks.Count - 1; i >= 0; i--)
        {
            if (Masks[i].IsFinished)
            {
                Masks.RemoveAt(i);
                if (Masks.Count == 0)
                {
                    IsActive = false;
                }
            }
        }

        for (int i = 0; i < Masks.Count; i++)
        {
            Masks[i].Process(delta);
        }
    }
}
