/*
 * Holds one trunk segment in a chain counted down from TRUNK25 at the base. It survives only on
 * top of TRUNK11, and every 120 ticks it may place TRUNK9 in a cell above that reads -1.
 */
using Godot;

namespace Atomcraft;
public class Trunk10Material : BaseMaterial
{
    public Trunk10Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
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
            field.Set(posX, posY - 1, Materials.TRUNK9);
            return true;
        }
        return false;
    }


    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var pixelD = field.Get(posX, posY + 1);
        // A -1 cell or any material other than TRUNK11 below means the support is gone. The
        // segment becomes WOOD before base.Step runs.
        if (pixelD < 0 || pixelD != Materials.TRUNK11)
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
