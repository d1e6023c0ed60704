/*
 * Holds the trunk segment where the upper side branches start. It needs TRUNK13 below, and every
 * 120 ticks it may grow TRUNK11 upward or, if that cell is taken, LEFTBRANCH4 or RIGHTBRANCH4 to
 * its sides.
 */
using Godot;

namespace Atomcraft;
public class Trunk12Material : BaseMaterial
{
    public Trunk12Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {
    }

    /// <summary>
    /// Up is tried first. Left and then right are tried only when the cell above is occupied, so
    /// side branches appear once the trunk has grown past this height, one per passing roll.
    /// </summary>
    private bool TryGrow(int posX, int posY, SimField field, int tick)
    {
        if (!RNG.RollPct(posX, posY, tick, 50))
        {
            return false;
        }
        if (field.Get(posX, posY - 1) == -1)
        {
            field.Set(posX, posY - 1, Materials.TRUNK11);
            return true;
        }

        if (field.Get(posX - 1, posY) == -1)
        {
            field.Set(posX - 1, posY, Materials.LEFTBRANCH4);
            return true;
        }
        if (field.Get(posX + 1, posY) == -1)
        {
            field.Set(posX + 1, posY, Materials.RIGHTBRANCH4);
            return true;
        }
        return false;
    }


    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var pixelD = field.Get(posX, posY + 1);
        // A missing TRUNK13 below converts this segment to WOOD. The branches it placed then lose
        // their trunk neighbour.
        if (pixelD < 0 || pixelD != Materials.TRUNK13)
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
