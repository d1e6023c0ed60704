/*
 * Holds the base of the trunk, which SeedMaterial creates on top of a new ROOT. It must keep ROOT
 * below it, and every 120 ticks it may grow TRUNK24 upward.
 */
using Godot;

namespace Atomcraft;
public class Trunk25Material : BaseMaterial
{
    public Trunk25Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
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
            field.Set(posX, posY - 1, Materials.TRUNK24);
            return true;
        }
        return false;
    }


    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var pixelD = field.Get(posX, posY + 1);
        // Only ROOT below keeps the base alive. If the root cell changes, this segment turns to
        // WOOD and returns true.
        if (pixelD < 0 || pixelD != Materials.ROOT)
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
