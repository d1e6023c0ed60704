/*
 * Conveyor variant that moves along a vertical path: each step it calls TryConvey from the cell
 * below to the cell above. It returns true whether or not anything moved.
 */
using Godot;

namespace Atomcraft;

public class LifterMaterial : ConveyorMaterial
{
    public LifterMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {

    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        TryConvey(posX, posY + 1, posX, posY - 1, field, tick);

        return true;
    }
}
