/*
 * Holds the first leftward branch segment that Trunk15 places. It needs trunk or branch on its
 * right to stay alive, and every 120 ticks it may add LEFTBRANCH4 further left or a LEAF above or
 * below.
 */
using Godot;

namespace Atomcraft;
public class LeftBranch5Material : BaseMaterial
{
    public LeftBranch5Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {
    }

    /// <summary>
    /// LEFTBRANCH4 goes left when that cell reads -1. A LEAF is tried above and then below only
    /// when the left cell is occupied. A failed roll skips all three checks.
    /// </summary>
    private bool TryGrow(int posX, int posY, SimField field, int tick)
    {
        if (!RNG.RollPct(posX, posY, tick, 50))
        {
            return false;
        }

        if (field.Get(posX - 1, posY) == -1)
        {
            field.Set(posX - 1, posY, Materials.LEFTBRANCH4);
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
        // Anything other than trunk or branch at posX+1 turns this segment into WOOD and returns
        // true at once.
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
