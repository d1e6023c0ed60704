namespace Atomcraft;

/// <summary>
/// REST mode OFF state.
/// Left/right latch bits decode to direction:
/// - 00 = up
/// - 01 = right
/// - 10 = down
/// - 11 = left
///
/// Input: pixel in the opposite direction of output.
/// Output: destructive "off" wire in the decoded direction (pixel swap only).
/// </summary>
public class LatchRestOffMaterial : LatchRestMaterial
{
    public LatchRestOffMaterial(short materialIndex, MaterialType materialType)
        : base(materialIndex, materialType)
    {
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var inputPos = GetInputPositions(posX, posY, Direction);
        var outputPos = GetOutputPosition(posX, posY, Direction);

        // Always try to output "off" signal (restoration)
        TryOutput(field, outputPos, false);

        // An input pulse makes the off latch enter activation mode in the on state, which flips
        // its output.
        if (Materials.IsWireOn(field.Get(inputPos.X, inputPos.Y)))
        {
            field.Set(posX, posY, GetActivationPixelForDirection(Direction, true));
            // Marked updated so the new activation pixel waits until the next tick before acting.
            field.SetUpdatedWithinCurrentTick(posX, posY);
        }

        return base.Step(posX, posY, field, tick);
    }
}
