/*
 * Wire junction block whose Step reads its eight surrounding cells but takes its result, and any
 * change to the field, only from StaticMaterial.Step.
 */
using Godot;

namespace Atomcraft;

public class WireJunctionMaterial(short materialIndex, MaterialType materialType) : StaticMaterial(materialIndex, materialType)
{
    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var leftMat = field.Get(posX - 1, posY);
        var rightMat = field.Get(posX + 1, posY);
        var upMat = field.Get(posX, posY - 1);
        var downMat = field.Get(posX, posY + 1);
        var upLeftMat = field.Get(posX - 1, posY - 1);
        var upRightMat = field.Get(posX + 1, posY - 1);
        var downLeftMat = field.Get(posX - 1, posY + 1);
        var downRightMat = field.Get(posX + 1, posY + 1);
        
        // The neighbour values read above do not affect this return.
        return base.Step(posX, posY, field, tick);
    }
}
