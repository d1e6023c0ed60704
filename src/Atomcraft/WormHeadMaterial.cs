/*
 * Head of a burrowing worm that moves by leaving body cells behind it. With no dirt or loam next
 * to it and an empty cell below, it falls one cell each step and leaves WORM_SEGMENT. Otherwise it
 * acts only when a roll is divisible by 64: it tunnels into neighbouring soil and leaves
 * WORM_THICK_SEGMENT, else crawls into an empty neighbour and leaves WORM_SEGMENT. If neither is
 * possible it becomes WORM_DEAD.
 */
using System;
using Godot;

namespace Atomcraft;

public class WormHeadMaterial(short materialIndex, MaterialType materialType) : BaseMaterial(materialIndex, materialType)
{
    private bool DoesSpaceCountAsDirt(Vector2I pos, SimField field)
    {
        var mat = field.Get(pos);
        return mat == Materials.DIRT || mat == Materials.LOAM;
    }
    /// <summary>
    /// A target qualifies when fewer than two of its four neighbours are worm cells; the head
    /// itself is one, so a move never places the head against its own body.
    /// </summary>
    private bool SpaceIsNotAdjacentToWorm(Vector2I pos, SimField field)
    {
        Span<Vector2I> fourWayAdj = stackalloc Vector2I[4];
        Utils.GetFourWayAdjacent(pos.X, pos.Y, fourWayAdj);
        var numberOfWormConnections = 0;
        foreach (var adjPos in fourWayAdj)
        {
            var mat = field.Get(adjPos);
            if (mat == Materials.WORM_HEAD || mat == Materials.WORM_THICK_SEGMENT || mat == Materials.WORM_SEGMENT)
                numberOfWormConnections++;
        }

        return numberOfWormConnections < 2;
    }
    
    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        Span<Vector2I> fourWayAdj = stackalloc Vector2I[4];
        var pos = new Vector2I(posX, posY);
        Utils.GetFourWayAdjacent(posX, posY, fourWayAdj);
        
        var numberOfAdjacentDirt = 0;
        var numberOfAdjacentEmpty = 0;
        foreach (var adjacent in fourWayAdj)
        {
            if (DoesSpaceCountAsDirt(adjacent, field))
                numberOfAdjacentDirt++;
            if (field.Get(adjacent) == Materials.EMPTY)
                numberOfAdjacentEmpty++;
        }
        // Falling is checked on every step, before the roll.
        if (numberOfAdjacentDirt == 0)
        {
            var straightDownIsEmptySpace = field.Get(Vector2I.Down + pos) == Materials.EMPTY;
            if (straightDownIsEmptySpace)
            {
                field.Set(Vector2I.Down + pos, Materials.WORM_HEAD);
                field.Set(pos, Materials.WORM_SEGMENT);
                return true;
            }
            
        }
        
        var rng = RNG.Roll(posX, posY, tick);
        // On rolls not divisible by 64 the head stays put but still returns true.
        if (rng % 64 != 0) return true;
        
        if (numberOfAdjacentDirt > 0)
        {
            // The pick counts every dirt neighbour, but only qualifying ones decrement it. For
            // example, with three dirt neighbours and rng 128, randomPick is 2, which chooses the
            // third qualifying cell in adjacency order. If only two qualify, no move is made here
            // and the empty-cell branch is tried.
            var randomPick = rng / 64 % numberOfAdjacentDirt;
            foreach (var adjacent in fourWayAdj)
            {
                var dirtSpace = DoesSpaceCountAsDirt(adjacent, field);
                var adjIsNotAdjacentTooWorm = SpaceIsNotAdjacentToWorm(adjacent, field);

                if (dirtSpace && adjIsNotAdjacentTooWorm)
                {
                    if (randomPick == 0)
                    {
                        field.Set(adjacent, Materials.WORM_HEAD);
                        field.Set(posX, posY, Materials.WORM_THICK_SEGMENT);
                        return true;
                    }
                    randomPick--;
                }
            }
        }

        if (numberOfAdjacentEmpty > 0)
        {
            var randomPick = rng / 64 % numberOfAdjacentEmpty;
            foreach (var adjacent in fourWayAdj)
            {
                var spaceIsEmpty = field.Get(adjacent) == Materials.EMPTY;
                var adjIsNotAdjacentTooWorm = SpaceIsNotAdjacentToWorm(adjacent, field);
            
                if (spaceIsEmpty && adjIsNotAdjacentTooWorm)
                {
                    if (randomPick == 0)
                    {
                        field.Set(adjacent, Materials.WORM_HEAD);
                        field.Set(posX, posY, Materials.WORM_SEGMENT);
                        return true;
                    }
                    randomPick--;
                }
            }
        }
        
        // Reached when no qualifying dirt or empty neighbour was picked.
        field.Set(posX, posY, Materials.WORM_DEAD);
        return true;
    }
}
