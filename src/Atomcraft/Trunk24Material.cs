/*
 * Holds a trunk segment that stays on TRUNK25 or directly on ROOT. Every 120 ticks it may add
 * TRUNK23 in a -1 cell above.
 */
using Godot;

namespace Atomcraft;
public class Trunk24Material : BaseMaterial
{
    public Trunk24Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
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
            field.Set(posX, posY - 1, Materials.TRUNK23);
            return true;
        }
        return false;
    }


    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var pixelD = field.Get(posX, posY + 1);
        // Both the base segment TRUNK25 and ROOT count as support below. Anything else converts
        // this cell to WOOD.
        if (pixelD < 0 || (pixelD != Materials.TRUNK25 && pixelD != Materials.ROOT))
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
