/*
 * Holds a trunk segment that accepts TRUNK24 or ROOT underneath. Every 120 ticks it may extend the
 * trunk upward with TRUNK22 after a 50 roll.
 */
using Godot;

namespace Atomcraft;
public class Trunk23Material : BaseMaterial
{
    public Trunk23Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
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
            field.Set(posX, posY - 1, Materials.TRUNK22);
            return true;
        }
        return false;
    }


    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var pixelD = field.Get(posX, posY + 1);
        // Unless the cell below is TRUNK24 or ROOT, the segment becomes WOOD and the step ends
        // before base.Step.
        if (pixelD < 0 || (pixelD != Materials.TRUNK24 && pixelD != Materials.ROOT))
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
