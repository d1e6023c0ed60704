/*
 * Holds a trunk segment resting on TRUNK21. Every 120 ticks it may place TRUNK19 above it in a -1
 * cell.
 */
using Godot;

namespace Atomcraft;
public class Trunk20Material : BaseMaterial
{
    public Trunk20Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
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
            field.Set(posX, posY - 1, Materials.TRUNK19);
            return true;
        }
        return false;
    }


    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var pixelD = field.Get(posX, posY + 1);
        // Anything but TRUNK21 below, including -1, turns this segment into WOOD before base.Step.
        if (pixelD < 0 || pixelD != Materials.TRUNK21)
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
