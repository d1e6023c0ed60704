/*
 * Holds a trunk segment that stays only while TRUNK19 lies directly below. Every 120 ticks it may
 * grow TRUNK17 into a -1 cell above.
 */
using Godot;

namespace Atomcraft;
public class Trunk18Material : BaseMaterial
{
    public Trunk18Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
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
            field.Set(posX, posY - 1, Materials.TRUNK17);
            return true;
        }
        return false;
    }


    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var pixelD = field.Get(posX, posY + 1);
        // Without TRUNK19 beneath it, the segment turns to WOOD before base.Step gets a chance.
        if (pixelD < 0 || pixelD != Materials.TRUNK19)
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
