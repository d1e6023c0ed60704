/*
 * Worm remains that decay into DIRT on a tick when the position-and-tick roll is a multiple of
 * 100; otherwise the base step runs.
 */
using Godot;

namespace Atomcraft;

public class WormDeadMaterial(short materialIndex, MaterialType materialType) : BaseMaterial(materialIndex, materialType)
{
    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var i = RNG.Roll(posX, posY, tick);
        if (i % 100 == 0)
        {
            field.Set(posX, posY, Materials.DIRT);
            return true;
        }
        
        return base.Step(posX, posY, field, tick);
    }
}
