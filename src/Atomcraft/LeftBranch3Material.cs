/*
 * Holds one segment of a branch that grows leftward: it stays only while a trunk or branch pixel
 * sits to its right, and on ticks that are multiples of 120 it may place LEFTBRANCH2 to its left
 * or a LEAF above or below.
 */
using Godot;

namespace Atomcraft;
public class LeftBranch3Material : BaseMaterial
{
    public LeftBranch3Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {
    }

    /// <summary>
    /// If the RNG.RollPct roll at 50 fails, nothing is placed. Otherwise left, up and down are
    /// checked in that order, and only the first cell reading -1 is filled. Leaves therefore appear
    /// only once the left cell is taken.
    /// </summary>
    private bool TryGrow(int posX, int posY, SimField field, int tick)
    {
        if (!RNG.RollPct(posX, posY, tick, 50))
        {
            return false;
        }

        if (field.Get(posX - 1, posY) == -1)
        {
            field.Set(posX - 1, posY, Materials.LEFTBRANCH2);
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
        // A segment whose right-hand neighbour is no longer trunk or branch turns into WOOD. This
        // ends the step before base.Step runs.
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
