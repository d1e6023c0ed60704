/*
 * Holds a leftward branch segment, as placed by Trunk12 beside the trunk. It survives only while
 * trunk or branch lies to its right, and every 120 ticks it may extend the branch with LEFTBRANCH3
 * or put a LEAF above or below.
 */
using Godot;

namespace Atomcraft;
public class LeftBranch4Material : BaseMaterial
{
    public LeftBranch4Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {
    }

    /// <summary>
    /// Tries the cells in a fixed order: left, then up, then down. The first one reading -1 is
    /// filled, so a passing roll makes at most one placement.
    /// </summary>
    private bool TryGrow(int posX, int posY, SimField field, int tick)
    {
        if (!RNG.RollPct(posX, posY, tick, 50))
        {
            return false;
        }

        if (field.Get(posX - 1, posY) == -1)
        {
            field.Set(posX - 1, posY, Materials.LEFTBRANCH3);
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
        // Losing the support on the right converts this cell to WOOD. Growth and base.Step are
        // then skipped for this call.
        if (!Utils.IsTrunkOrBranchPixel(field.Get(posX + 1, posY)))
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
