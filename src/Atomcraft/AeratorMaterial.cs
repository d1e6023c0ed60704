/*
 * Static aerator block whose step does work only on every fourth tick. On those ticks it takes its
 * eight neighbours, skips unknown and static materials, and counts water cells and gas cells among
 * the rest. The step reports false on every path.
 */
using System;
using Godot;
using Array = Godot.Collections.Array;

namespace Atomcraft;

public class AeratorMaterial : StaticMaterial
{
    public AeratorMaterial(
        short materialIndex,
        MaterialType materialType)
        : base(materialIndex, materialType)
    {
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        // Only ticks divisible by 4 (0, 4, 8, ...) go past this check; every other tick returns at
        // once.
        if (tick % 4 != 0)
        {
            return false;
        }

        // The spans are stackalloc'd, so a step allocates nothing on the heap.
        Span<Vector2I> adjacentPositions = stackalloc Vector2I[8];
        Utils.GetAdjacent(posX, posY, adjacentPositions);
        
        Span<Vector2I> allPositions = stackalloc Vector2I[8];
        Span<Vector2I> gasPositions = stackalloc Vector2I[8];

        var targetPositionCount = 0;
        var gasCount = 0;
        
        foreach (var adjacent in adjacentPositions)
        {
            var adjacentMaterialId = field.Get(adjacent);
            
            // A -2 from field.Get is skipped before any material lookup.
            if (adjacentMaterialId == -2)
            {
                continue;
            }

            var adjacentMaterial = Materials.TryGetBaseMaterial(adjacentMaterialId);
            // Unknown ids and static neighbours are passed over, so only moving materials reach
            // the counts.
            if (adjacentMaterial == null || adjacentMaterial.State == MaterialState.Static)
            {
                continue;
            }

            if (adjacentMaterialId == Materials.WATER)
            {
                targetPositionCount++;
            }

            if (adjacentMaterial.State == MaterialState.Gas)
            {
                gasCount++;
            }
        }

        return false;
    }
}
