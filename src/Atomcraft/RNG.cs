/*
 * Provides deterministic pseudo-random lookups from precomputed tables, plus one reseedable
 * non-deterministic generator. Init fills a 512×512×256 volume and a 4096-entry tick table from
 * fixed seeds, and builds 256 shuffled orderings of the eight neighbour offsets, so the same seeds
 * always give the same tables. Until Init or LoadFromFile has filled the tables, lookups fall back
 * to 0, false or min. The Roll methods index the volume by tile position and tick, wrapping each
 * coordinate with a power-of-two mask, while the time-only methods index by tick alone. SaveToFile
 * and LoadFromFile write and read both tables in one flat binary layout.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Godot;

namespace Atomcraft;

public static class RNG
{
    /// <summary>
    /// Length of the tick-indexed table; a power of two so that tick &amp; TIME_ONLY_MASK wraps any
    /// tick, negative ones included, into 0..4095.
    /// </summary>
    public const int RNG_TIME_ONLY = 4096; // 2^12
    public const int TIME_ONLY_MASK = RNG_TIME_ONLY - 1;

    public const int RNG_VOLUME_WIDTH = 512;  // 2^9
    public const int RNG_VOLUME_HEIGHT = 512; // 2^9
    /// <summary>
    /// Depth is the tick axis of the volume; with 512 by 512 for position the volume holds
    /// 67,108,864 ints, 256 MiB.
    /// </summary>
    public const int RNG_VOLUME_DEPTH = 256;
    /// <summary>
    /// One shuffled ordering of the eight neighbour offsets per entry, 256 entries, built by Init
    /// with seed 42.
    /// </summary>
    public static Vector2I[][] Permutations { get; private set; } = null!;

    private static int[] RNGTimeOnly = null!;
    private static int[] RNGVolume = null!;

    const int WIDTH_MASK = RNG_VOLUME_WIDTH - 1;
    const int HEIGHT_MASK = RNG_VOLUME_HEIGHT - 1;
    const int DEPTH_MASK = RNG_VOLUME_DEPTH - 1;

    /// <summary>
    /// Kept apart from the tables; SetNonDeterministicSeed replaces it, which makes
    /// RollNonDeterministic and RandomizeSpan repeatable for a given seed.
    /// </summary>
    private static Random NonDeterministicRandom = new();

    public static bool IsInitialized = false;

    public static void SetNonDeterministicSeed(int seed)
    {
        NonDeterministicRandom = new Random(seed);
    }

    public static int RollNonDeterministic()
    {
        // Next() returns a value from 0 up to int.MaxValue - 1.
        return NonDeterministicRandom.Next();
    }

    public static void Init()
    {
        // A second call only logs and returns, so Init never rebuilds the tables or Permutations.
        if (IsInitialized)
        {
            GD.PrintErr("RNG already initialized!");
            return;
        }

        GenerateRNGVolume();
        GenerateTimeOnlyRNGVolume();
        PrecomputePermutations(RNG_VOLUME_DEPTH, 42);
        IsInitialized = true;
    }

    static void GenerateRNGVolume()
    {
        GD.Print("Generating RNG volume...");
        var stopwatch = Stopwatch.StartNew();
        // Filled in the same x, y, z nesting as Roll's index formula, so consecutive Next() values
        // land in consecutive indices.
        RNGVolume = new int[512 * 512 * 256];

        // The fixed seed gives the same volume on every run of the same Random implementation; the
        // tick table uses this seed too, so RNGTimeOnly repeats RNGVolume's first 4096 values.
        var rng = new Random(12345);
        for (int x = 0; x < 512; x++)
        {
            for (int y = 0; y < 512; y++)
            {
                for (int z = 0; z < 256; z++)
                {
                    // Example: x=1, y=2, z=3 gives (512 + 2) * 256 + 3 = 131,587.
                    int index = (x * 512 + y) * 256 + z;
                    RNGVolume[index] = rng.Next();
                }
            }
        }

        stopwatch.Stop();
        GD.Print($"RNG volume generated in {stopwatch.ElapsedMilliseconds}ms");
    }

    static void GenerateTimeOnlyRNGVolume()
    {
        GD.Print("Generating Time-Only RNG volume...");
        var stopwatch = Stopwatch.StartNew();
        RNGTimeOnly = new int[RNG_TIME_ONLY];

        var rng = new Random(12345);
        for (int i = 0; i < RNG_TIME_ONLY; i++)
        {
            RNGTimeOnly[i] = rng.Next();
        }

        stopwatch.Stop();
        GD.Print($"Time-Only RNG volume generated in {stopwatch.ElapsedMilliseconds}ms");
    }

    static void PrecomputePermutations(int count, int seed)
    {
        // The eight neighbour offsets, with the centre (0,0) left out.
        var directions = new Vector2I[]
        {
            new(-1, -1), new(0, -1), new(1, -1),
            new(-1, 0), new(1, 0),
            new(-1, 1), new(0, 1), new(1, 1)
        };

        var rng = new Random(seed);
        var permutations = new Vector2I[count][];

        for (int i = 0; i < count; i++)
        {
            // Cloning leaves directions in its original order for the check below.
            var perm = (Vector2I[])directions.Clone();

            // Fisher-Yates shuffle
            rng.Shuffle(perm);

            permutations[i] = perm;
        }

        // Validate permutations
        for (int i = 0; i < count; i++)
        {
            var perm = permutations[i];
            // found[j] is set when the permutation contains directions[j]; a slot left false is
            // logged, but the permutation is still stored.
            var found = new bool[8];

            foreach (var dir in perm)
            {
                // Find matching direction
                for (int j = 0; j < directions.Length; j++)
                {
                    if (dir == directions[j])
                    {
                        found[j] = true;
                        break;
                    }
                }
            }

            // Check all directions are present
            for (int j = 0; j < found.Length; j++)
            {
                if (!found[j])
                {
                    GD.PrintErr($"Permutation {i} is missing direction {directions[j]}");
                }
            }
        }

        // Permutations is assigned only after every permutation has been built and checked.
        Permutations = permutations;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool RollLowerThanChanceOutOf1024_TimeOnly(int chance, int tick)
    {
        if (RNGTimeOnly == null) return false;
        // Any tick wraps through TIME_ONLY_MASK; for example, tick 4100 reads entry 4.
        int result = RNGTimeOnly[tick & TIME_ONLY_MASK];
        // Result is 0..1023, so chance 1024 or more always succeeds and 0 or less never does.
        return (result & 0b111111_1111) < chance;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int Roll(Vector2I pos, int tick)
    {
        if (RNGVolume == null) return 0;

        // Example: pos (513, -1) at tick 300 gives x=1, y=511, z=44 and index (512 + 511) * 256 +
        // 44 = 261,932; positions repeat every 512 tiles and ticks every 256.
        int x = pos.X & WIDTH_MASK;
        int y = pos.Y & HEIGHT_MASK;
        int z = tick & DEPTH_MASK;

        return RNGVolume[(x * 512 + y) * 256 + z];
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int Roll(int posX, int posY, int tick)
    {
        if (RNGVolume == null) return 0;

        // Same lookup as the Vector2I overload, with the coordinates passed separately.
        int x = posX & WIDTH_MASK;
        int y = posY & HEIGHT_MASK;
        int z = tick & DEPTH_MASK;

        return RNGVolume[(x * 512 + y) * 256 + z];
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int RollPctOutOfMax(int posX, int posY, int tick)
    {
        return Roll(posX, posY, tick);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int RollPct(int posX, int posY, int tick) => Roll(posX, posY, tick) & 0b0111_1111;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int RollPct(Vector2I pos, int tick) => Roll(pos, tick) & 0b0111_1111;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool RollPct(Vector2I pos, int tick, int chance)
    {
        int rng = Roll(pos, tick) & 0b0111_1111; // Mask to bring it in line with Explosion code
        // Succeeds with probability chance out of 128: chance 64 succeeds about half the time, 128
        // or more always, and 0 or less never.
        return rng < chance;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool RollPct(int posX, int posY, int tick, int chance)
    {
        int rng = Roll(posX, posY, tick) & 0b0111_1111; // Mask to bring it in line with Explosion code
        return rng < chance;
    }

    public static int RollIntWithinRange(int tick, int min, int max)
    {
        if (RNGTimeOnly == null) return min;

        // The index uses DEPTH_MASK, so the tick selects one of the table's first 256 entries;
        // tick 300 reads entry 44.
        int timeIndex = tick & DEPTH_MASK;
        int rngValue = RNGTimeOnly[timeIndex];

        // range counts both ends; values from Init are non-negative, so with min 3, max 5 (range
        // 3) a value of 10 gives 3 + 1 = 4, which stays within min..max when max >= min.
        int range = max - min + 1;
        return min + (rngValue % range);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int GetPositionalHash(int x, int y)
    {
        // Coordinates outside 0..6143 on either axis all hash to 0.
        if (x < 0 || x >= 6144
             || y < 0 || y >= 6144)
            return 0;

        // The multiplications wrap on overflow in the default unchecked context; (0,0) gives
        // 73856093.
        return 73856093 ^ (x * 19349663) ^ (y * 83492791);
    }

    public static Span<T> RandomizeSpan<T>(this Span<T> span)
    {
        // In-place Fisher-Yates from the end: j is drawn from 0..i, so a length-3 span swaps index
        // 2 with one of 0..2, then index 1 with one of 0..1; a span of length 0 or 1 comes back
        // unchanged.
        for (int i = span.Length - 1; i > 0; i--)
        {
            int j = NonDeterministicRandom.Next(i + 1);
            (span[i], span[j]) = (span[j], span[i]); // Swap elements
        }

        // Returns the same span so calls can be chained.
        return span;
    }

    public static void SaveToFile(string path = "user://rng_data.bin")
    {
        // Init or a successful LoadFromFile must come first, because RNGTimeOnly and RNGVolume are
        // read here without a null check.
        using var file = FileAccess.Open(path, FileAccess.ModeFlags.Write);
        if (file == null)
        {
            GD.PrintErr("Failed to open file for writing: ", FileAccess.GetOpenError());
            return;
        }

        // Save the 1D array (RNGTimeOnly)
        file.Store32((uint)RNGTimeOnly.Length); // Save the length of the array
        foreach (var value in RNGTimeOnly)
        {
            // Store32 keeps all 32 bits, so the uint cast round-trips through LoadFromFile's int
            // cast.
            file.Store32((uint)value); // Save each value
        }

        // Save the flattened 3D volume (RNGVolume)
        int xLength = RNG_VOLUME_WIDTH;
        int yLength = RNG_VOLUME_HEIGHT;
        int zLength = RNG_VOLUME_DEPTH;
        // After the tick table come the three dimensions, then every volume value in x, y, z
        // order, the same as the in-memory index, so LoadFromFile reads it back in one pass.
        file.Store32((uint)xLength); // Save the length of the x-dimension
        file.Store32((uint)yLength); // Save the length of the y-dimension
        file.Store32((uint)zLength); // Save the length of the z-dimension
        for (int x = 0; x < xLength; x++)
        {
            for (int y = 0; y < yLength; y++)
            {
                for (int z = 0; z < zLength; z++)
                {
                    file.Store32((uint)RNGVolume[(x * yLength + y) * zLength + z]); // Save each value
                }
            }
        }

        GD.Print("RNG data saved to file: ", path);
    }

    public static void LoadFromFile(string path = "user://rng_data.bin")
    {
        // If the file is missing or cannot be opened, the current tables are left as they are.
        if (!FileAccess.FileExists(path))
        {
            GD.PrintErr("File not found: ", path);
            return;
        }

        using var file = FileAccess.Open(path, FileAccess.ModeFlags.Read);
        if (file == null)
        {
            GD.PrintErr("Failed to open file for reading: ", FileAccess.GetOpenError());
            return;
        }

        // Load the 1D array (RNGTimeOnly)
        int length = (int)file.Get32(); // Read the length of the array
        // Reads must follow SaveToFile's order exactly; the lengths come from the file, not from
        // the constants.
        RNGTimeOnly = new int[length];
        for (int i = 0; i < length; i++)
        {
            RNGTimeOnly[i] = (int)file.Get32(); // Read each value
        }

        // Load the flattened 3D volume (RNGVolume)
        int xLength = (int)file.Get32(); // Read the length of the x-dimension
        int yLength = (int)file.Get32(); // Read the length of the y-dimension
        int zLength = (int)file.Get32(); // Read the length of the z-dimension
        RNGVolume = new int[xLength * yLength * zLength];
        for (int x = 0; x < xLength; x++)
        {
            for (int y = 0; y < yLength; y++)
            {
                for (int z = 0; z < zLength; z++)
                {
                    RNGVolume[(x * yLength + y) * zLength + z] = (int)file.Get32(); // Read each value
                }
            }
        }
    }
}
