/*
 * Moves a hungry firefly around the grid. Each step it scans its eight neighbours: it eats the
 * first grass cell it finds and becomes fed, or turns to dirt when no neighbour is empty. If it
 * survives, the same roll may move it one cell.
 */
using System;
using System.Runtime.CompilerServices;
using MessagePack;
using Godot;

namespace Atomcraft;

public class FireflyHungryMaterial : BaseMaterial
{
    public FireflyHungryMaterial(short materialIndex, MaterialType materialType)
        : base(materialIndex, materialType)
    {

    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        // A move writes heldVariant at the new cell, so a firefly that ate in this same step
        // carries the fed variant with it, not the hungry one.
        short heldVariant = Materials.FIREFLY_HUNGRY;
        int roll = RNG.RollPct(posX, posY, tick);
        Span<Vector2I> adjacent = stackalloc Vector2I[8];
        Utils.GetAdjacent(posX, posY, adjacent);

        bool hasOpenSpace = true;
        foreach (Vector2I pos in adjacent)
        {
            short material = field.Get(pos.X, pos.Y);
            if (material == Materials.VOID)
            {
                // Any empty neighbour clears the flag. The cell turns to dirt only when none of
                // the eight neighbours is VOID and no grass was eaten.
                hasOpenSpace = false;
            }

            if (material == Materials.GRASS || material == Materials.GRASS2 || material == Materials.GRASS_CUT)
            {
                field.Set(pos.X, pos.Y, Materials.VOID);
                field.Set(posX, posY, Materials.FIREFLY_FED);
                heldVariant = Materials.FIREFLY_FED;
                hasOpenSpace = false;
                break;
            }
        }

        if (hasOpenSpace)
        {
            field.Set(posX, posY, Materials.DIRT);
            return true;
        }

        if (roll < 64)
        {
            return false;
        }

        // Here roll is at least 64, so roll % 4 is 0 to 3. For example, 70 gives 2, a step down.
        Vector2I direction = (roll % 4) switch
        {
            0 => Vector2I.Up,
            1 => Vector2I.Right,
            2 => Vector2I.Down,
            3 => Vector2I.Left,
            _ => Vector2I.Zero,
        };

        Vector2I targetPos = new Vector2I(posX, posY) + direction;
        short targetMaterial = field.Get(targetPos.X, targetPos.Y);
        // A move only happens into VOID. A blocked move leaves the cell where it is but still
        // returns true.
        if (targetMaterial == Materials.VOID)
        {
            field.Set(targetPos.X, targetPos.Y, heldVariant);
            field.Set(posX, posY, Materials.VOID);
            return true;
        }

        return true;
    }
}
