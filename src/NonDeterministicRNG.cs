/*
 * Random ranges drawn from one shared System.Random.
 */
using Godot;
using System;

public static class NonDeterministicRNG
{
    private static Random random = new Random();

    // randi_range
    public static int RandiRange(int min, int max)
    {
        // Next excludes its upper bound, so max + 1 makes max itself reachable; for example, (1,
        // 3) yields 1, 2 or 3.
        return random.Next(min, max + 1);
    }

    // randf_range
    public static float RandfRange(float min, float max)
    {
        return (float)(random.NextDouble() * (max - min) + min);
    }
}
