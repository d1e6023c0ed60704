/*
 * Lit neon passes its glow on and fades. Each step it turns at most one plain-neon neighbour into
 * glowing neon. It then always becomes fading neon itself before running the gas base step.
 */
using Godot;
using System;

namespace Atomcraft;

public class NeonOnMaterial : GasMaterial
{
    public NeonOnMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {

    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        Span<Vector2I> adjacents = stackalloc Vector2I[8];
        Utils.GetAdjacent(posX, posY, adjacents);

        foreach (var adjacent in adjacents)
        {
            if (field.Get(adjacent) == Materials.NEON)
            {
                field.Set(adjacent, Materials.NEON_GLOWING);
                field.SetUpdatedWithinCurrentTick(adjacent);
                // The break limits lighting to one neighbour per step, chosen by the order
                // Utils.GetAdjacent fills the span.
                break;
            }
        }

        // The cell fades whether or not a neighbour was lit.
        field.Set(posX, posY, Materials.NEON_FADING);
        field.SetUpdatedWithinCurrentTick(posX, posY);
        return base.Step(posX, posY, field, tick);
    }
}
