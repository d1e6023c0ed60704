/*
 * Third trunk stage of a tree: it survives only while a TRUNK4 cell sits directly beneath it, and
 * otherwise hardens into WOOD. When the base step reports no change, on ticks divisible by 120 it
 * may extend the tree by one cell. It grows upward as TRUNK2, or sideways as a first-level branch
 * if the cell above is not empty.
 */
using Godot;

namespace Atomcraft;

public class Trunk3Material(short materialIndex, MaterialType materialType) : BaseMaterial(materialIndex, materialType)
{
    private new bool TryGrow(int posX, int posY, SimField field, int tick)
    {
        // Half of the eligible ticks are skipped by a roll seeded from position and tick.
        if (!RNG.RollPct(posX, posY, tick, 50)) return false;
        
        if (field.Get(posX, posY - 1) == Materials.EMPTY)
        {
            field.Set(posX, posY - 1, Materials.TRUNK2);
            return true;
        }
        
        // Only one cell is placed per call, and the left side is tried before the right.
        if (field.Get(posX-1, posY) == Materials.EMPTY)
        {
            field.Set(posX - 1, posY, Materials.LEFTBRANCH1);
            return true;
        }
        if (field.Get(posX+1, posY) == Materials.EMPTY)
        {
            field.Set(posX + 1, posY, Materials.RIGHTBRANCH1);
            return true;
        }
        
        return false;
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var belowParent = field.Get(posX, posY + 1);
        if (belowParent < 0 || belowParent != Materials.TRUNK4)
        {
            field.Set(posX, posY, Materials.WOOD);
            return true;
        }
        if (base.Step(posX, posY, field, tick))
            return true;
        
        return tick % 120 == 0 && TryGrow(posX, posY, field, tick);
    }
}
