/*
 * Seventh trunk stage: without TRUNK8 directly below, it becomes WOOD. Otherwise, after the base
 * step declines, it places TRUNK6 into an empty cell above and never branches.
 */
using Godot;

namespace Atomcraft;

public class Trunk7Material(short materialIndex, MaterialType materialType) : BaseMaterial(materialIndex, materialType)
{
    private new bool TryGrow(int posX, int posY, SimField field, int tick)
    {
        // There is no roll here, so together with the tick % 120 test in Step, growth can only
        // happen on ticks divisible by 600, such as 600 or 1200 but not 120.
        if (tick % 50 != 0) return false;
        
        if (field.Get(posX, posY - 1) == Materials.EMPTY)
        {
            field.Set(posX, posY - 1, Materials.TRUNK6);
            return true;
        }
        return false;
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var belowParent = field.Get(posX, posY + 1);
        if (belowParent < 0 || belowParent != Materials.TRUNK8)
        {
            field.Set(posX, posY, Materials.WOOD);
            return true;
        }
        if (base.Step(posX, posY, field, tick))
            return true;
        
        return tick % 120 == 0 && TryGrow(posX, posY, field, tick);
    }
}
