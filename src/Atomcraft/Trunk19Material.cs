/*
 * Holds a trunk segment that needs TRUNK20 under it. It may extend the trunk upward with TRUNK18
 * on ticks that are multiples of 120.
 */
using Godot;

namespace Atomcraft;
public class Trunk19Material : BaseMaterial
{
    public Trunk19Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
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
            field.Set(posX, posY - 1, Materials.TRUNK18);
            return true;
        }
        return false;
    }


    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var pixelD = field.Get(posX, posY + 1);
        // Any value below except TRUNK20 turns this cell into WOOD and returns true at once.
        if (pixelD < 0 || pixelD != Materials.TRUNK20)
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
