/*
 * Logs how much the managed heap grew between calls and tallies that growth under a label given by
 * the caller. StartFrame sets the baseline, and each TrackAllocation measures against the previous
 * call or the baseline. PrintAllocationSummary prints the totals, largest first, and then resets
 * them.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Linq;

public static class PreciseAllocationTracker
{
    private static long lastMemory = 0;
    private static Dictionary<string, long> allocationsByLocation = new Dictionary<string, long>();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void TrackAllocation(string location)
    {
        long currentMemory = GC.GetTotalMemory(false);
        // The difference can be negative after a collection. Drops and growth up to 1000 bytes are
        // not recorded, but the baseline still moves.
        long allocated = currentMemory - lastMemory;

        // Only track significant allocations (e.g., > 1KB)
        if (allocated > 1000)
        {
            if (allocationsByLocation.ContainsKey(location))
            {
                allocationsByLocation[location] += allocated;
            }
            else
            {
                allocationsByLocation[location] = allocated;
            }

            // Integer division floors the size, so 1500 bytes prints as 1KB.
            GD.Print($"ALLOCATION: {location} - {allocated / 1024}KB");
        }

        lastMemory = currentMemory;
    }

    public static void PrintAllocationSummary()
    {
        foreach (var kvp in allocationsByLocation.OrderByDescending(x => x.Value))
        {
            GD.Print($"{kvp.Key}: {kvp.Value / 1024}KB total");
        }
        allocationsByLocation.Clear();
    }

    public static void StartFrame()
    {
        lastMemory = GC.GetTotalMemory(false);
    }
}
