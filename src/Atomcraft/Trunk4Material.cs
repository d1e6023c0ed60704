/*
 * Fourth trunk stage: without TRUNK5 directly below, it turns into WOOD at once. If the base step
 * reports no change, then on ticks divisible by 120 a 50 percent roll lets it place TRUNK3 into an
 * empty cell above. It never branches.
 */
using Godot;

namespace Atomcraft;

public class Trunk4Material(short materialIndex, MaterialType materialType) : BaseMaterial(materialIndex, materialType)
{
    private new bool TryGrow(int posX, int posY, SimField field, int tick)
    {
        if (!RNG.RollPct(posX, posY, tick, 50)) return false;
        
        if (field.Get(posX, posY - 1) == Materials.EMPTY)
        {
            field.Set(posX, posY - 1, Materials.TRUNK3);
            return true;
        }
        return false;
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var belowParent = field.Get(posX, posY + 1);
        if (belowParent < 0 || belowParent != Materials.TRUNK5)
        {
            field.Set(posX, posY, Materials.WOOD);
            return true;
        }
        if (base.Step(posX, posY, field, tick))
            return true;
        
        return tick % 120 == 0 && TryGrow(posX, posY, field, tick);
    }
}
