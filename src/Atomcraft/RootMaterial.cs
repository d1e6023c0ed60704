/*
 * Holds a root cell. Each step gives base.Step the first chance to act, and on ticks that are
 * multiples of 120 TryGrow is called. Neighbour positions come from Utils.GetAdjacent, which fills
 * an eight-entry buffer.
 */
using System;
using Godot;

namespace Atomcraft;
public class RootMaterial : BaseMaterial
{
    public RootMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {
    }

    /// <summary>
    /// Counts how many of the eight surrounding cells read ROOT. For example, a root with other
    /// roots directly above and to its left returns 2.
    /// </summary>
    private int GetAdjacentPlantCount(int posX, int posY, SimField field, int tick)
    {
        // stackalloc keeps the eight-entry neighbour buffer on the stack, so this count allocates
        // nothing on the heap.
        Span<Vector2I> neighbors = stackalloc Vector2I[8];
        Utils.GetAdjacent(posX, posY, neighbors);

        int count = 0;
        foreach (var neighbor in neighbors)
        {
            short mat = field.Get(neighbor);
            if (mat == Materials.ROOT)
            {
                count++;
            }
        }
        return count;
    }

    private bool TryGrow(int posX, int posY, SimField field, int tick)
    {
        Span<Vector2I> neighbors = stackalloc Vector2I[8];
        Utils.GetAdjacent(posX, posY, neighbors);

        // A root that already touches more than two other roots returns false here, before any
        // neighbour is examined.
        if (GetAdjacentPlantCount(posX, posY, field, tick) > 2)
        {
            return false;
        }
        foreach (Vector2I neighbor in neighbors)
        {
            short mat = field.Get(neighbor);
            if (mat == Materials.DIRT)
            {
                if (GetAdjacentPlantCount(neighbor.X, neighbor.Y, field, tick) <= 1)
                {
                    foreach (Vector2I offset in Utils.AdjacentOffsets)
                    {
                        var targetPos = neighbor + offset;

                        short targetMat = field.Get(targetPos);
                        if (targetPos.X != posX && targetPos.Y != posY && targetMat == Materials.ROOT)
                        {
                            break;
                        }
                    }
                }
            }
        }

        return false;
    }


    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        // base.Step runs first. If it reports a change, the growth attempt is skipped for this
        // tick.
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
