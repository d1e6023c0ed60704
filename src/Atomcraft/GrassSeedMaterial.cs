/*
 * Germinates a grass seed resting on dirt or loam into one of two root variants, chosen by tick
 * parity. Otherwise it acts as a BaseMaterial.
 */
using System.Runtime.CompilerServices;
using MessagePack;
using Godot;

namespace Atomcraft;

public class GrassSeedMaterial : BaseMaterial
{
    public GrassSeedMaterial(short materialIndex, MaterialType materialType)
        : base(materialIndex, materialType)
    {
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        // Check below for dirt to germinate
        int belowX = posX;
        int belowY = posY + 1;
        short below = field.Get(belowX, belowY);

        if (below == Materials.DIRT || below == Materials.LOAM)
        {
            // Even ticks give GRASS_ROOTS and odd ticks give GRASS2_ROOTS; for example, tick 7
            // yields GRASS2_ROOTS.
            short GrowsInto = tick % 2 == 0
                ? Materials.GRASS_ROOTS
                : Materials.GRASS2_ROOTS;
            field.Set(posX, posY, GrowsInto);
            return true;
        }

        bool didStuff = base.Step(posX, posY, field, tick);
        if (didStuff)
        {
            return true;
        }

        return false;
    }
}
