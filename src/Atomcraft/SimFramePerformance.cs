/*
 * Collects per-frame timing statistics keyed by material type id, plus a total frame time, and
 * formats them as a fixed-width text report. Reset empties all the dictionaries and zeroes the
 * total, so one instance can be reused for each frame.
 */
using System.Collections.Generic;

namespace Atomcraft;

public class SimFramePerformance
{
    public Dictionary<short, int> MaterialTypeCounts = new();
    public Dictionary<short, float> MaterialTypeProcessingTimeAvg = new();
    public Dictionary<short, float> MaterialTypeProcessingTimeMin = new();
    public Dictionary<short, float> MaterialTypeProcessingTimeMax = new();
    public Dictionary<short, float> MaterialTypeProcessingTimeTotal = new();
    public float FrameTimeTotal;

    public void Reset()
    {
        MaterialTypeCounts.Clear();
        MaterialTypeProcessingTimeAvg.Clear();
        MaterialTypeProcessingTimeMin.Clear();
        MaterialTypeProcessingTimeMax.Clear();
        MaterialTypeProcessingTimeTotal.Clear();
        FrameTimeTotal = 0;
    }

    public override string ToString()
    {
        // The loop runs over the counts and looks up the other four dictionaries by the same key.
        // Every id in MaterialTypeCounts must therefore also be in the other four, or the indexer
        // throws KeyNotFoundException.
        string output = $"Frame Time: {FrameTimeTotal}ms\n";
        foreach (var typeCount in MaterialTypeCounts)
        {
            var materialTypeId = typeCount.Key;
            var count = typeCount.Value;
            var avg = MaterialTypeProcessingTimeAvg[materialTypeId];
            var min = MaterialTypeProcessingTimeMin[materialTypeId];
            var max = MaterialTypeProcessingTimeMax[materialTypeId];
            var total = MaterialTypeProcessingTimeTotal[materialTypeId];
            var name = Utils.ToMaterial(materialTypeId).Name;
            // A negative alignment left-justifies the text and pads it to at least that width; for
            // example, -15 pads each label and value to 15 characters.
            output += $"{"Material Type " + name,-30} {"Count: " + count,-15} {"Avg Time: " + avg,-20} {"Min Time: " + min,-15} {"Max Time: " + max,-15} {"Total Time: " + total,-15}\n";
        }
        return output;
    }
}
