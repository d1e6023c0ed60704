namespace Atomcraft;

/// <summary>
/// A range of floats from min to max, e.g. new RangeF(5, 7) for a duration of 5 to 7 seconds.
/// </summary>
public struct RangeF(float min, float max)
{
    /// <summary>
    /// A uniformly random value from min to max. It is not reproducible across runs or peers.
    /// </summary>
    public readonly float Random() => NonDeterministicRNG.RandfRange(min, max);
}
