/*
 * Holds the first rightward branch segment, as placed by Trunk15. It stays attached only while
 * trunk or branch sits to its left, and every 120 ticks it may add RIGHTBRANCH4 or a LEAF above or
 * below.
 */
using Godot;

namespace Atomcraft;
public class RightBranch5Material : BaseMaterial
{
    public RightBranch5Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {
    }

    /// <summary>
    /// RIGHTBRANCH4 goes to the right if that cell reads -1. Otherwise a LEAF is tried above and
    /// then below, and a failed 50 roll ends the attempt first.
    /// </summary>
    private bool TryGrow(int posX, int posY, SimField field, int tick)
    {
        if (!RNG.RollPct(posX, posY, tick, 50))
        {
            return false;
        }

        if (field.Get(posX + 1, posY) == -1)
        {
            field.Set(posX + 1, posY, Materials.RIGHTBRANCH4);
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
        // Without trunk or branch on the left, the segment turns into WOOD. Neither base.Step nor
        // growth then runs.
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
