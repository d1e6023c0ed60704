/*
 * Germinates a seed resting on dirt, loam, GRASS or GRASS2 by replacing it with the GrowsInto of
 * its own cell's material. Off that soil it falls back to BaseMaterial.Step.
 */
using System.Runtime.CompilerServices;
using MessagePack;
using Godot;

namespace Atomcraft;

public class GenericSeedMaterial : BaseMaterial
{
    public GenericSeedMaterial(short materialIndex, MaterialType materialType)
        : base(materialIndex, materialType)
    {
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        // Check below for dirt/loam/grass to germinate
        int belowX = posX;
        int belowY = posY + 1;
        short below = field.Get(belowX, belowY);

        if (below == Materials.DIRT || below == Materials.LOAM ||
            below == Materials.GRASS || below == Materials.GRASS2)
        {
            short materialId = field.Get(posX, posY);
            BaseMaterial? material = Utils.ToMaterial(materialId);

            if (material == null)
            {
                return false;
            }

            // A null GrowsInto maps to -1, so a missing target returns false. On soil, base.Step
            // is then not run this step either.
            short GrowsInto = material.GrowsInto ?? -1;
            if (GrowsInto < 0)
            {
                return false;
            }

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
