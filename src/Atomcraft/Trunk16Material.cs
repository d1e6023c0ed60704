/*
 * Holds a trunk segment that needs TRUNK17 below. Every 120 ticks it may add TRUNK15 above when
 * that cell reads -1.
 */
using Godot;

namespace Atomcraft;
public class Trunk16Material : BaseMaterial
{
    public Trunk16Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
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
            field.Set(posX, posY - 1, Materials.TRUNK15);
            return true;
        }
        return false;
    }


    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var pixelD = field.Get(posX, posY + 1);
        // Any support other than TRUNK17 converts this segment to WOOD and skips base.Step and
        // growth.
        if (pixelD < 0 || pixelD != Materials.TRUNK17)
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
