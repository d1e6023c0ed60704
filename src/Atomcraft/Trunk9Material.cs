/*
 * Ninth trunk stage: without TRUNK10 directly below, it becomes WOOD. Otherwise, after the base
 * step declines, ticks divisible by 120 that pass a 50 percent roll grow one cell: TRUNK8 above
 * when that cell is empty, else a third-level branch on the left, else one on the right.
 */
using Godot;

namespace Atomcraft;

public class Trunk9Material(short materialIndex, MaterialType materialType) : BaseMaterial(materialIndex, materialType)
{
    private new bool TryGrow(int posX, int posY, SimField field, int tick)
    {
        if (!RNG.RollPct(posX, posY, tick, 50)) return false;
        
        if (field.Get(posX, posY - 1) == Materials.EMPTY)
        {
            field.Set(posX, posY - 1, Materials.TRUNK8);
            return true;
        }
        if (field.Get(posX-1, posY) == Materials.EMPTY)
        {
            field.Set(posX - 1, posY, Materials.LEFTBRANCH3);
            return true;
        }
        if (field.Get(posX+1, posY) == Materials.EMPTY)
        {
            field.Set(posX + 1, posY, Materials.RIGHTBRANCH3);
            return true;
        }
        return false;
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var belowParent = field.Get(posX, posY + 1);
        if (belowParent < 0 || belowParent != Materials.TRUNK10)
        {
            field.Set(posX, posY, Materials.WOOD);
            return true;
        }
        // Growth runs only after base.Step returns false, so base behaviour takes priority.
        if (base.Step(posX, posY, field, tick))
            return true;
        
        return tick % 120 == 0 && TryGrow(posX, posY, field, tick);
    }
}
