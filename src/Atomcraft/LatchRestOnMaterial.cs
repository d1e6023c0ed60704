namespace Atomcraft;

/// <summary>
/// REST mode ON state.
/// Left/right latch bits decode to direction:
/// - 00 = up
/// - 01 = right
/// - 10 = down
/// - 11 = left
///
/// Input: pixel in the opposite direction of output.
/// Output: destructive "on" wire in the decoded direction (pixel swap only).
/// </summary>
public class LatchRestOnMaterial : LatchRestMaterial
{
    public LatchRestOnMaterial(short materialIndex, MaterialType materialType)
        : base(materialIndex, materialType)
    {
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var inputPos = GetInputPositions(posX, posY, Direction);
        var outputPos = GetOutputPosition(posX, posY, Direction);

        // Always try to output "on" signal (restoration)
        TryOutput(field, outputPos, true);

        // An input pulse makes the on latch enter activation mode in the off state, which flips
        // its output.
        if (Materials.IsWireOn(field.Get(inputPos.X, inputPos.Y)))
        {
            field.Set(posX, posY, GetActivationPixelForDirection(Direction, false));
            // Marked updated so the new activation pixel waits until the next tick before acting.
            field.SetUpdatedWithinCurrentTick(posX, posY);
        }

        return base.Step(posX, posY, field, tick);
    }
}
