/*
 * Holds a trunk segment that stays only on TRUNK14. Every 120 ticks it may place TRUNK12 in a -1
 * cell above, subject to a 50 roll.
 */
using Godot;

namespace Atomcraft;
public class Trunk13Material : BaseMaterial
{
    public Trunk13Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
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
            field.Set(posX, posY - 1, Materials.TRUNK12);
            return true;
        }
        return false;
    }


    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var pixelD = field.Get(posX, posY + 1);
        // Anything below except TRUNK14 makes the segment WOOD, and true ends the step before
        // base.Step.
        if (pixelD < 0 || pixelD != Materials.TRUNK14)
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
