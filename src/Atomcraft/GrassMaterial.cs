/*
 * Grows the first grass variant on ticks that are multiples of 120, once RNG.RollPct passes with 4
 * and BaseMaterial.Step has done nothing. A covered cell dies to dirt. Otherwise it roots downward
 * as GRASS_ROOTS and spreads into neighbouring dirt as GRASS2, so the two grass variants seed each
 * other.
 */
using System;
using System.Runtime.CompilerServices;
using MessagePack;
using Godot;

namespace Atomcraft;

public class GrassMaterial : BaseMaterial
{
    public GrassMaterial(short materialIndex, MaterialType materialType)
        : base(materialIndex, materialType)
    {

    }

    private bool TryGrow(int posX, int posY, SimField field, int tick)
    {
        if (!RNG.RollPct(posX, posY, tick, 4))
        {
            return false;
        }

        bool didStuff = false;
        // If there's no empty space above, turn to dirt
        int aboveX = posX;
        int aboveY = posY - 1;
        int belowX = posX;
        int belowY = posY + 1;

        bool emptyAbove = field.Get(aboveX, aboveY) == Materials.VOID;
        bool dirtBelow = field.Get(belowX, belowY) == Materials.DIRT;

        // Any non-VOID cell above, not only dirt, turns this grass back to dirt before any
        // spreading is tried.
        if (!emptyAbove)
        {
            // Void has been filled, die
            field.Set(posX, posY, Materials.DIRT);
            return true;
        }

        // Prefer to spread to the area below, then higher diagonal, then to the sides
        if (dirtBelow)
        {
            field.Set(belowX, belowY, Materials.GRASS_ROOTS);
            return true;
        }

        int upLeftX = posX - 1;
        int upLeftY = posY - 1;
        int upRightX = posX + 1;
        int upRightY = posY - 1;

        // Dirt is converted in a fixed order: below, up-left, up-right, left, right, then the
        // cells one row lower on each side. The first match ends the call, so at most one cell
        // changes per growth.
        bool upLeftDirt = field.Get(upLeftX, upLeftY) == Materials.DIRT;
        bool upRightDirt = field.Get(upRightX, upRightY) == Materials.DIRT;

        if (upLeftDirt)
        {
            field.Set(upLeftX, upLeftY, Materials.GRASS2);
            return true;
        }
        else if (upRightDirt)
        {
            field.Set(upRightX, upRightY, Materials.GRASS2);
            return true;
        }

        int leftX = posX - 1;
        int leftY = posY;
        int rightX = posX + 1;
        int rightY = posY;

        bool leftDirt = field.Get(leftX, leftY) == Materials.DIRT;
        bool rightDirt = field.Get(rightX, rightY) == Materials.DIRT;

        if (leftDirt)
        {
            field.Set(leftX, leftY, Materials.GRASS2);
            return true;
        }
        else if (rightDirt)
        {
            field.Set(rightX, rightY, Materials.GRASS2);
            return true;
        }

        // Check diagonal spots up -> slightly down instead of next to
        bool leftSkyVoid = field.Get(leftX, leftY) == Materials.VOID;
        bool rightSkyVoid = field.Get(rightX, rightY) == Materials.VOID;

        int upLeftX2 = leftX;
        int upLeftY2 = leftY + 1;
        int upRightX2 = rightX;
        int upRightY2 = rightY + 1;

        bool skyLeftGroundDirt = field.Get(upLeftX2, upLeftY2) == Materials.DIRT;
        bool skyRightGroundDirt = field.Get(upRightX2, upRightY2) == Materials.DIRT;

        if (leftSkyVoid && skyLeftGroundDirt)
        {
            field.Set(upLeftX2, upLeftY2, Materials.GRASS2);
            return true;
        }
        else if (rightSkyVoid && skyRightGroundDirt)
        {
            field.Set(upRightX2, upRightY2, Materials.GRASS2);
            return true;
        }

        // No branch sets didStuff, so a passed roll that finds nothing to do returns false.
        return didStuff;
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        bool didStuff = base.Step(posX, posY, field, tick);
        if (didStuff)
        {
            return true;
        }

        // Because && short-circuits, the roll inside TryGrow is only taken on ticks divisible by
        // 120, such as 0, 120 or 240.
        bool grew = (tick % 120 == 0) && TryGrow(posX, posY, field, tick);
        if (grew)
        {
            return true;
        }

        return false;
    }
}
