/*
 * Holds the topmost trunk segment. It needs TRUNK2 below it, and every 120 ticks it may sprout a
 * LEAF above, to its left or to its right instead of growing more trunk.
 */
using Godot;

namespace Atomcraft;
public class Trunk1Material : BaseMaterial
{
    public Trunk1Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {
    }

    /// <summary>
    /// After a 50 roll, up, left and right are tried in that order, and only the first cell reading
    /// -1 gets a LEAF. A crown therefore fills over several growth ticks.
    /// </summary>
    private bool TryGrow(int posX, int posY, SimField field, int tick)
    {
        if (!RNG.RollPct(posX, posY, tick, 50))
        {
            return false;
        }

        if (field.Get(posX, posY - 1) == -1)
        {
            field.Set(posX, posY - 1, Materials.LEAF);
            return true;
        }
        if (field.Get(posX - 1, posY) == -1)
        {
            field.Set(posX - 1, posY, Materials.LEAF);
            return true;
        }
        if (field.Get(posX + 1, posY) == -1)
        {
            field.Set(posX + 1, posY, Materials.LEAF);
            return true;
        }
        return false;
    }


    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var pixelD = field.Get(posX, posY + 1);
        // A missing TRUNK2 below converts the top segment to WOOD, and true is returned.
        if (pixelD < 0 || pixelD != Materials.TRUNK2)
        {
            field.Set(posX, posY, Materials.WOOD);
            return true;
        }

        if (base.Step(posX, posY, field, tick))
        {
            return true;
        }

        if (tick % 120 == 0 && TryGrow(posX, posY, field, tick))
        {
            return true;
        }

        return false;
    }
}
