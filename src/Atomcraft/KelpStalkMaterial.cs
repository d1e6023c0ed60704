/*
 * Kelp stalk cells either collapse when nothing holds them up, or, after the base step declines to
 * act, try every 120 ticks to grow one new kelp cell above them. Growth picks up, up-left or
 * up-right from a position-and-tick roll. The target must be seawater whose other neighbours are
 * neither kelp nor empty. The new cell becomes a stalk end on roughly one roll in seven and a
 * plain stalk otherwise.
 */
using Godot;
using System;

namespace Atomcraft;

public class KelpStalkMaterial : BaseMaterial
{
    public KelpStalkMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {

    }

    /// <summary>
    /// Returns true only when the target cell holds the wanted material and none of its eight
    /// neighbours, apart from the growing source cell, is kelp stalk, kelp end or -1.
    /// </summary>
    private bool DoTargetAndAdjacentMatchMaterial(int srcX, int srcY, int posX, int posY, SimField field, short targetMaterialTypeId)
    {
        short t1 = field.Get(posX, posY);
        if (t1 == Materials.KELP_STALK || t1 == Materials.KELP_STALK_END || t1 != targetMaterialTypeId)
        {
            return false;
        }

        Span<Vector2I> adjacents = stackalloc Vector2I[8];
        Utils.GetAdjacent(posX, posY, adjacents);

        foreach (Vector2I adjacent in adjacents)
        {
            int exposedPosX = adjacent.X;
            int exposedPosY = adjacent.Y;

            // The source is itself kelp, so without this skip every candidate would be rejected by
            // its own parent.
            if ((exposedPosX == srcX) && (exposedPosY == srcY))
            {
                continue;
            }

            short exposedMaterialTypeId = field.Get(exposedPosX, exposedPosY);
            if (exposedMaterialTypeId == Materials.KELP_STALK)
            {
                return false;
            }
            if (exposedMaterialTypeId == Materials.KELP_STALK_END)
            {
                return false;
            }

            // Empty neighbours (-1) also block growth, so new kelp only appears where the target
            // is fully enclosed.
            if (exposedMaterialTypeId == -1)
            {
                return false;
            }
        }

        return true;
    }

    private void Grow(int targetX, int targetY, SimField field, int tick)
    {
        // A roll divisible by 7 ends the stalk: a roll of 14 gives KELP_STALK_END and 15 gives
        // KELP_STALK.
        int decision = RNG.Roll(targetX, targetY, tick);
        field.Set(targetX, targetY, decision % 7 == 0 ? Materials.KELP_STALK_END : Materials.KELP_STALK);
    }

    private bool TryGrow(int posX, int posY, SimField field, int tick)
    {
        int decision = RNG.Roll(posX, posY, tick);

        Vector2I UP = new Vector2I(posX, posY - 1);
        Vector2I UP_LEFT = new Vector2I(posX - 1, posY - 1);
        Vector2I UP_RIGHT = new Vector2I(posX + 1, posY - 1);
        short targetLiquid = Materials.SEAWATER;

        // For example, a roll of 7 gives 7 % 3 = 1, so growth goes up-right. The discard arm sends
        // any other remainder, such as one from a negative roll, straight up.
        Vector2I targetPosition = (decision % 3) switch
        {
            0 => UP_LEFT,
            1 => UP_RIGHT,
            2 => UP,
            _ => UP
        };

        if (DoTargetAndAdjacentMatchMaterial(posX, posY, targetPosition.X, targetPosition.Y, field, targetLiquid))
        {
            Grow(targetPosition.X, targetPosition.Y, field, tick);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Support is a kelp stalk directly or diagonally below, or sand or silt directly below. A
    /// stalk end underneath does not count.
    /// </summary>
    private bool IsKelpUnsupported(int posX, int posY, SimField field)
    {
        Vector2I DOWN = new Vector2I(posX, posY + 1);
        Vector2I DOWN_LEFT = new Vector2I(posX - 1, posY + 1);
        Vector2I DOWN_RIGHT = new Vector2I(posX + 1, posY + 1);
        if (field.Get(DOWN.X, DOWN.Y) != Materials.KELP_STALK
            && field.Get(DOWN_LEFT.X, DOWN_LEFT.Y) != Materials.KELP_STALK
            && field.Get(DOWN_RIGHT.X, DOWN_RIGHT.Y) != Materials.KELP_STALK
            && field.Get(DOWN.X, DOWN.Y) != Materials.SAND
            && field.Get(DOWN.X, DOWN.Y) != Materials.SILT
        )
        {
            return true;
        }

        return false;
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        // Support is checked before anything else, so an unsupported stalk is mined and ends its
        // step without moving or growing.
        if (IsKelpUnsupported(posX, posY, field))
        {
            Simulation.Mine(field, posX, posY, int.MaxValue, false, -1);
            return true;
        }
        if (base.Step(posX, posY, field, tick))
        {
            return true;
        }
        // The && short-circuits, so TryGrow only rolls on ticks that are multiples of 120 and only
        // when the base step did nothing.
        return ((tick % 120) == 0) && TryGrow(posX, posY, field, tick);
    }
}
