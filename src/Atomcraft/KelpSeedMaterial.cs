/*
 * Germinates a kelp seed into its material's GrowsInto when it rests on sand or silt and at least
 * one of its eight neighbours is seawater. Otherwise BaseMaterial.Step runs.
 */
using System;
using System.Runtime.CompilerServices;
using MessagePack;
using Godot;

namespace Atomcraft;

public class KelpSeedMaterial : BaseMaterial
{
    public KelpSeedMaterial(short materialIndex, MaterialType materialType)
        : base(materialIndex, materialType)
    {
    }

    /// <summary>
    /// Returns true at the first seawater neighbour found, and false if none of the eight is
    /// seawater.
    /// </summary>
    private bool IsSeawaterAdjacent(int posX, int posY, SimField field)
    {
        Span<Vector2I> adjacent = stackalloc Vector2I[8];
        Utils.GetAdjacent(posX, posY, adjacent);

        foreach (Vector2I pos in adjacent)
        {
            if (field.Get(pos.X, pos.Y) == Materials.SEAWATER)
            {
                return true;
            }
        }

        return false;
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        // Check below for soil to germinate
        int belowX = posX;
        int belowY = posY + 1;
        short below = field.Get(belowX, belowY);

        // The && short-circuits, so the neighbour scan only runs over sand or silt. A seed on that
        // soil whose material has no GrowsInto returns false without running base.Step.
        if ((below == Materials.SAND || below == Materials.SILT)
            && IsSeawaterAdjacent(posX, posY, field))
        {
            short materialId = field.Get(posX, posY);
            BaseMaterial? material = Utils.ToMaterial(materialId);
            if (material == null)
            {
                return false;
            }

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
