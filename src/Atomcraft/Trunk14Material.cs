/*
 * Holds a trunk segment resting on TRUNK15. On ticks that are multiples of 120 it may extend the
 * trunk upward with TRUNK13.
 */
using Godot;

namespace Atomcraft;
public class Trunk14Material : BaseMaterial
{
    public Trunk14Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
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
            field.Set(posX, posY - 1, Materials.TRUNK13);
            return true;
        }
        return false;
    }


    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var pixelD = field.Get(posX, posY + 1);
        // When the cell below is -1 or not TRUNK15, this segment turns to WOOD and returns true
        // immediately.
        if (pixelD < 0 || pixelD != Materials.TRUNK15)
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
