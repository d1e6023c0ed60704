/*
 * Thin worm body cell. A dead neighbour makes it WORM_DEAD on any step. Otherwise, when the roll
 * is divisible by 64 and at most one neighbour is part of the worm, it crumbles into DIRT, so an
 * exposed end erodes back to soil.
 */
using System;
using Godot;

namespace Atomcraft;

public class WormSegmentMaterial(short materialIndex, MaterialType materialType) : BaseMaterial(materialIndex, materialType)
{
    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        Span<Vector2I> fourWayAdj = stackalloc Vector2I[4];
        Utils.GetFourWayAdjacent(posX, posY, fourWayAdj);
        
        var numberOfWormAdjacent = 0;
        foreach (var adjacent in fourWayAdj)
        {
            if (field.Get(adjacent) == Materials.WORM_DEAD)
            {
                field.Set(posX, posY, Materials.WORM_DEAD);
                return true;
            }
            if (field.Get(adjacent) == Materials.WORM_SEGMENT)
                numberOfWormAdjacent++;
            if (field.Get(adjacent) == Materials.WORM_THICK_SEGMENT)
                numberOfWormAdjacent++;
            if (field.Get(adjacent) == Materials.WORM_HEAD)
                numberOfWormAdjacent++;
        }

        var rng = RNG.Roll(posX, posY, tick);
        if (rng % 64 != 0) return true;

        if (numberOfWormAdjacent <= 1)
        {
            field.Set(posX, posY, Materials.DIRT);
            return true;
        }

        // Every path returns true, even when nothing changed.
        return true;
    }
    
}
