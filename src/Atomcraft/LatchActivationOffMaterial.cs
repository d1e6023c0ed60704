namespace Atomcraft;

/// <summary>
/// ACTIVATION mode OFF state.
/// Left/right latch bits decode to direction:
/// - 00 = up
/// - 01 = right
/// - 10 = down
/// - 11 = left
///
/// Input: pixel in the opposite direction of output.
/// Output: wire "off" signal in the decoded direction (pixel swap only).
/// </summary>
public class LatchActivationOffMaterial : LatchActivationMaterial
{
    public LatchActivationOffMaterial(short materialIndex, MaterialType materialType)
        : base(materialIndex, materialType)
    {
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        // Input is the cell opposite the output, for example below the latch when it faces up.
        var inputPos = GetInputPositions(posX, posY, Direction);
        var outputPos = GetOutputPosition(posX, posY, Direction);

        // Always try to output wire "off" signal (restoration)
        TryOutput(field, outputPos, false);

        // The latch stays in activation mode only while its input wire is on; once the input drops
        // it returns to the off rest pixel.
        bool hasWireOn = Materials.IsWireOn(field.Get(inputPos.X, inputPos.Y));

        if (!hasWireOn)
        {
            field.Set(posX, posY, GetRestPixelForDirection(Direction, false));
            // Marking the cell updated stops the new rest pixel from also stepping within this
            // tick.
            field.SetUpdatedWithinCurrentTick(posX, posY);
        }

        return base.Step(posX, posY, field, tick);
    }
}
