/*
 * Grows the roots of the second grass variant. On growth ticks it pushes GRASS2 into an empty cell
 * above when dirt lies below, or reverts to dirt when something other than grass covers it. Step
 * runs BaseMaterial.Step first.
 */
using System;
using System.Runtime.CompilerServices;
using MessagePack;
using Godot;

namespace Atomcraft;

public class Grass2RootsMaterial : BaseMaterial
{
    public Grass2RootsMaterial(short materialIndex, MaterialType materialType)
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
        // If there's empty space above, turn to grass
        int aboveX = posX;
        int aboveY = posY - 1;
        int belowX = posX;
        int belowY = posY + 1;

        bool emptyAbove = field.Get(aboveX, aboveY) == Materials.VOID;
        bool grassAbove =
            field.Get(aboveX, aboveY) == Materials.GRASS ||
            field.Get(aboveX, aboveY) == Materials.GRASS2;
        bool dirtBelow = field.Get(belowX, belowY) == Materials.DIRT;

        // There are three outcomes. An empty cell above with dirt below grows GRASS2 while the
        // root stays. A cover that is neither VOID, GRASS nor GRASS2 kills it. Grass above, or an
        // empty cell above without dirt below, changes nothing and returns false.
        if (emptyAbove && dirtBelow)
        {
            // Keepin on growing
            field.Set(aboveX, aboveY, Materials.GRASS2);
            didStuff = true;
        }
        else if (!emptyAbove && !grassAbove)
        {
            // Void has been filled, die
            field.Set(posX, posY, Materials.DIRT);
            didStuff = true;
        }

        return didStuff;
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        bool didStuff = base.Step(posX, posY, field, tick);
        if (didStuff)
        {
            return true;
        }

        // Growth is tried only on ticks divisible by 120, and only when base.Step did nothing.
        bool grew = (tick % 120 == 0) && TryGrow(posX, posY, field, tick);
        if (grew)
        {
            return true;
        }

        return false;
    }
}
