/*
 * Holds a rightward branch segment that needs trunk or branch on its left. Every 120 ticks it may
 * place RIGHTBRANCH1 to its right, or a LEAF above or below when the right cell is taken.
 */
using Godot;

namespace Atomcraft;
public class RightBranch2Material : BaseMaterial
{
    public RightBranch2Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {
    }

    /// <summary>
    /// After a passing 50 roll from RNG.RollPct, the cells are tried right, up, down. The first
    /// cell reading -1 gets the new material, and the method returns true.
    /// </summary>
    private bool TryGrow(int posX, int posY, SimField field, int tick)
    {
        if (!RNG.RollPct(posX, posY, tick, 50))
        {
            return false;
        }

        if (field.Get(posX + 1, posY) == -1)
        {
            field.Set(posX + 1, posY, Materials.RIGHTBRANCH1);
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
        // A missing left-hand support converts the segment to WOOD, and true is returned without
        // any growth.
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
