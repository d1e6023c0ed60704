/*
 * Holds a trunk segment that needs TRUNK12 directly below it. On ticks 0, 120, 240 and so on it
 * may grow TRUNK10 upward after a 50 roll.
 */
using Godot;

namespace Atomcraft;
public class Trunk11Material : BaseMaterial
{
    public Trunk11Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {
    }

    private bool TryGrow(int posX, int posY, SimField field, int tick)
    {
        if (!RNG.RollPct(posX, posY, tick, 50))
        {
            return false;
        }
        if (field.Get(posX, posY - 1) == -1)
        {
            field.Set(posX, posY - 1, Materials.TRUNK10);
            return true;
        }
        return false;
    }


    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var pixelD = field.Get(posX, posY + 1);
        // Any value below other than TRUNK12, including -1, turns this cell into WOOD and returns
        // true.
        if (pixelD < 0 || pixelD != Materials.TRUNK12)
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
