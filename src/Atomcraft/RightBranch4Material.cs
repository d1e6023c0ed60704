/*
 * Holds the rightward branch segment that Trunk12 places. It lives while trunk or branch lies to
 * its left, and every 120 ticks it may grow RIGHTBRANCH3 outward or a LEAF above or below.
 */
using Godot;

namespace Atomcraft;
public class RightBranch4Material : BaseMaterial
{
    public RightBranch4Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {
    }

    /// <summary>
    /// The checks run in order: right, up, down. Only the first cell reading -1 receives a
    /// placement, and true is returned right away.
    /// </summary>
    private bool TryGrow(int posX, int posY, SimField field, int tick)
    {
        if (!RNG.RollPct(posX, posY, tick, 50))
        {
            return false;
        }

        if (field.Get(posX + 1, posY) == -1)
        {
            field.Set(posX + 1, posY, Materials.RIGHTBRANCH3);
            return true;
        }
        if (field.Get(posX, posY - 1) == -1)
        {
            field.Set(posX, posY - 1, Materials.LEAF);
            return true;
        }
        if (field.Get(posX, posY + 1) == -1)
        {
            field.Set(posX, posY + 1, Materials.LEAF);
            return true;
        }

        return false;
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        // When the cell at posX-1 is no longer trunk or branch, this segment becomes WOOD and
        // returns true.
        if (!Utils.IsTrunkOrBranchPixel(field.Get(posX - 1, posY)))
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
