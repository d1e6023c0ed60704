/*
 * Holds a trunk segment standing on TRUNK18. On ticks 0, 120, 240 and so on it may place TRUNK16
 * above it after a 50 roll.
 */
using Godot;

namespace Atomcraft;
public class Trunk17Material : BaseMaterial
{
    public Trunk17Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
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
            field.Set(posX, posY - 1, Materials.TRUNK16);
            return true;
        }
        return false;
    }


    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var pixelD = field.Get(posX, posY + 1);
        // A -1 cell or a material other than TRUNK18 below makes this segment WOOD, and true is
        // returned.
        if (pixelD < 0 || pixelD != Materials.TRUNK18)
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
