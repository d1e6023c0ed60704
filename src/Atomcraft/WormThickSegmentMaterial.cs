/*
 * Thick worm body cell left where the head tunnelled through soil. A dead neighbour turns it
 * WORM_DEAD immediately. Otherwise it acts only on rolls divisible by 64: it dies when no worm
 * cell touches it, and thins to WORM_SEGMENT when exactly one does.
 */
using System;
using Godot;

namespace Atomcraft;

public class WormThickSegmentMaterial(short materialIndex, MaterialType materialType) : BaseMaterial(materialIndex, materialType)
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
            if (field.Get(adjacent) == Materials.WORM_HEAD)
                numberOfWormAdjacent++;
            if (field.Get(adjacent) == Materials.WORM_THICK_SEGMENT)
                numberOfWormAdjacent++;
            if (field.Get(adjacent) == Materials.WORM_SEGMENT)
                numberOfWormAdjacent++;
        }
        
        var rng = RNG.Roll(posX, posY, tick);
        if (rng % 64 != 0) return true;
        
        if (numberOfWormAdjacent == 0)
        {
            field.Set(posX, posY, Materials.WORM_DEAD);
            return true;
        }
        if (numberOfWormAdjacent == 1)
        {
            field.Set(posX, posY, Materials.WORM_SEGMENT);
            return true;
        }

        // With two or more worm neighbours it is mid-body, stays thick and returns false.
        return false;
    }
    
}
