using Godot;

namespace Atomcraft;

/// <summary>
/// Base class for latch-input pixels in ACTIVATION mode.
/// These receive wire signals and relay them as wire signals.
/// </summary>
public class LatchActivationMaterial : LatchMaterial
{
    /// <summary>
    /// Adds no behaviour of its own; the On and Off subclasses implement the stepping.
    /// </summary>
    public LatchActivationMaterial(short materialIndex, MaterialType materialType)
        : base(materialIndex, materialType)
    {
    }
}
