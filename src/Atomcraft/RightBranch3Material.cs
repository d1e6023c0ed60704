/*
 * Holds a middle segment of a rightward branch. It stays only while its left neighbour is trunk or
 * branch, and on ticks 0, 120, 240 and so on it may extend to RIGHTBRANCH2 or sprout a LEAF above
 * or below.
 */
using Godot;

namespace Atomcraft;
public class RightBranch3Material : BaseMaterial
{
    public RightBranch3Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {
    }

    /// <summary>
    /// The right cell takes priority. Leaves above and then below are tried only when it is already
    /// occupied, and a failed roll makes no placement at all.
    /// </summary>
    private bool TryGrow(int posX, int posY, SimField field, int tick)
    {
        if (!RNG.RollPct(posX, posY, tick, 50))
        {
            return false;
        }

        if (field.Get(posX + 1, posY) == -1)
        {
            field.Set(posX + 1, posY, Materials.RIGHTBRANCH2);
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
        // Detachment is checked first. WOOD replaces the segment, and the step ends before
        // base.Step.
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
