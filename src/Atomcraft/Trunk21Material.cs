/*
 * Holds a trunk segment that may stand either on TRUNK22 or directly on ROOT. Every 120 ticks it
 * may grow TRUNK20 upward.
 */
using Godot;

namespace Atomcraft;
public class Trunk21Material : BaseMaterial
{
    public Trunk21Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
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
            field.Set(posX, posY - 1, Materials.TRUNK20);
            return true;
        }
        return false;
    }


    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var pixelD = field.Get(posX, posY + 1);
        // Both TRUNK22 and ROOT count as support. For example, a cell of this material sitting on
        // ROOT survives, while one on LEAF becomes WOOD.
        if (pixelD < 0 || (pixelD != Materials.TRUNK22 && pixelD != Materials.ROOT))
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
