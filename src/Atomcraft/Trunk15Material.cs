/*
 * Holds the trunk segment where the lower side branches start. It needs TRUNK16 beneath it, and
 * every 120 ticks it may grow TRUNK14 upward, or LEFTBRANCH5 or RIGHTBRANCH5 once the cell above
 * is occupied.
 */
using Godot;

namespace Atomcraft;
public class Trunk15Material : BaseMaterial
{
    public Trunk15Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {
    }

    /// <summary>
    /// Only one placement happens per passing roll, in the order up, left, right. For example, with
    /// a trunk above and an empty left cell, LEFTBRANCH5 is placed and the right is not checked.
    /// </summary>
    private bool TryGrow(int posX, int posY, SimField field, int tick)
    {
        if (!RNG.RollPct(posX, posY, tick, 50))
        {
            return false;
        }
        if (field.Get(posX, posY - 1) == -1)
        {
            field.Set(posX, posY - 1, Materials.TRUNK14);
            return true;
        }

        if (field.Get(posX - 1, posY) == -1)
        {
            field.Set(posX - 1, posY, Materials.LEFTBRANCH5);
            return true;
        }
        if (field.Get(posX + 1, posY) == -1)
        {
            field.Set(posX + 1, posY, Materials.RIGHTBRANCH5);
            return true;
        }
        return false;
    }


    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var pixelD = field.Get(posX, posY + 1);
        // Losing TRUNK16 below turns this cell to WOOD. That also removes the trunk support the
        // two branch segments check for.
        if (pixelD < 0 || pixelD != Materials.TRUNK16)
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
