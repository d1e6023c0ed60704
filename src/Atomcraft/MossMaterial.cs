/*
 * Moss spreads slowly. On ticks that are multiples of 120, after the base step declines to act, a
 * 4 percent roll lets it scan its eight neighbours. The first water cell found with limestone
 * orthogonally next to it is turned into moss, so at most one cell converts per call.
 */
using Godot;
using System;

namespace Atomcraft;

public class MossMaterial : BaseMaterial
{
    public MossMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {

    }

    private bool TryGrow(int posX, int posY, SimField field, int tick)
    {
        const int percentToAct = 4;

        // The roll depends on position and tick, so each moss cell rolls independently.
        if (!RNG.RollPct(posX, posY, tick, percentToAct))
        {
            return false;
        }

        Span<Vector2I> adjacents = stackalloc Vector2I[8];
        Utils.GetAdjacent(posX, posY, adjacents);

        foreach (var adjacent in adjacents)
        {
            var adjaPos = adjacent;
            // Only WATER qualifies; any other liquid is never colonised.
            if (field.Get(adjaPos.X, adjaPos.Y) == Materials.WATER)
            {
                foreach (var offset in Utils.OrthogonalOffsets)
                {
                    Vector2I offsetPos = adjaPos + offset;
                    var offsetMaterialTypeId = field.Get(offsetPos.X, offsetPos.Y);

                    if (offsetMaterialTypeId == Materials.LIMESTONE)
                    {
                        // Returns at the first match, so the neighbour order from
                        // Utils.GetAdjacent decides which water cell wins.
                        field.Set(adjaPos.X, adjaPos.Y, Materials.MOSS);
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        if (base.Step(posX, posY, field, tick))
        {
            return true;
        }

        // The && short-circuits, so growth rolls happen only on ticks divisible by 120.
        return ((tick % 120) == 0) && TryGrow(posX, posY, field, tick);
    }
}
