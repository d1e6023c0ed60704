/*
 * Holds the trunk segment just under the top. It needs TRUNK3 below, and every 120 ticks it may
 * place TRUNK1 above it, which then grows the leaves.
 */
using Godot;

namespace Atomcraft;
public class Trunk2Material : BaseMaterial
{
    public Trunk2Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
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
            field.Set(posX, posY - 1, Materials.TRUNK1);
            return true;
        }
        return false;
    }


    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var pixelD = field.Get(posX, posY + 1);
        // Any value below other than TRUNK3 turns this segment into WOOD, skipping base.Step and
        // growth.
        if (pixelD < 0 || pixelD != Materials.TRUNK3)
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
