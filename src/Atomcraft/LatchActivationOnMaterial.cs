namespace Atomcraft;

/// <summary>
/// ACTIVATION mode ON state.
/// Left/right latch bits decode to direction:
/// - 00 = up
/// - 01 = right
/// - 10 = down
/// - 11 = left
///
/// Input: pixel in the opposite direction of output.
/// Output: wire "on" signal in the decoded direction (pixel swap only).
/// </summary>
public class LatchActivationOnMaterial : LatchActivationMaterial
{
    public LatchActivationOnMaterial(short materialIndex, MaterialType materialType)
        : base(materialIndex, materialType)
    {
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        // Input is the cell opposite the output, for example left of the latch when it faces
        // right.
        var inputPos = GetInputPositions(posX, posY, Direction);
        var outputPos = GetOutputPosition(posX, posY, Direction);

        // Always try to output wire "on" signal (restoration)
        TryOutput(field, outputPos, true);

        // While the input wire stays on, the latch keeps its activation pixel; when it drops it
        // settles into the on rest pixel.
        bool hasWireOn = Materials.IsWireOn(field.Get(inputPos.X, inputPos.Y));

        if (!hasWireOn)
        {
            field.Set(posX, posY, GetRestPixelForDirection(Direction, true));
            // Marked updated so the rest pixel does not act again within the same tick.
            field.SetUpdatedWithinCurrentTick(posX, posY);
        }

        return base.Step(posX, posY, field, tick);
    }
}
