/*
 * Holds the outermost segment of a rightward branch. It stays only while trunk or branch lies to
 * its left, and instead of adding another segment it grows a LEAF to the right, above or below.
 */
using Godot;

namespace Atomcraft;
public class RightBranch1Material : BaseMaterial
{
    public RightBranch1Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {
    }

    /// <summary>
    /// Since this is the end of the chain, every branch of the three targets gets LEAF. Right is
    /// tried first, then up, then down, and only the first -1 cell is filled.
    /// </summary>
    private bool TryGrow(int posX, int posY, SimField field, int tick)
    {
        if (!RNG.RollPct(posX, posY, tick, 50))
        {
            return false;
        }

        if (field.Get(posX + 1, posY) == -1)
        {
            field.Set(posX + 1, posY, Materials.LEAF);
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
        // The support is checked at posX-1, mirroring the left branches. Without it the cell
        // becomes WOOD before base.Step or growth.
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
