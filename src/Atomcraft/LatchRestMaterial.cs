using Godot;

namespace Atomcraft;

/// <summary>
/// Base class for latch-input pixels in REST mode.
/// These receive permanent outputs and detect pulses to toggle them.
/// </summary>
public class LatchRestMaterial : LatchMaterial
{
    /// <summary>
    /// Adds no behaviour of its own; the On and Off subclasses implement the stepping.
    /// </summary>
    public LatchRestMaterial(short materialIndex, MaterialType materialType)
        : base(materialIndex, materialType)
    {
    }
}
