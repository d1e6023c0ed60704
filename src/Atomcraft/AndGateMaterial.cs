/*
 * Shared geometry and pixel lookup for AND gate cells, used by the off and on gate subclasses. A
 * gate faces one of four directions. Its output is the orthogonal neighbour in that direction, and
 * its two inputs are the diagonal cells on the opposite side. The direction also picks which on or
 * off material id the gate cell is rewritten to.
 */
using System;
using Godot;
using Array = Godot.Collections.Array;

namespace Atomcraft;

public class AndGateMaterial : StaticMaterial
{
    public AndGateMaterial(short materialIndex, MaterialType materialType) 
        : base(materialIndex, materialType)
    {
    }

    /// <summary>
    /// Steps one cell toward the facing, with y growing downward (Up is posY - 1); any other
    /// direction returns the gate's own cell.
    /// </summary>
    protected Vector2I GetOutputPosition(int posX, int posY, EightWayDirection direction)
    {
        return direction switch
        {
            EightWayDirection.Up    => new Vector2I(posX, posY - 1),
            EightWayDirection.Right => new Vector2I(posX + 1, posY),
            EightWayDirection.Down  => new Vector2I(posX, posY + 1),
            EightWayDirection.Left  => new Vector2I(posX - 1, posY),

            _ => new Vector2I(posX, posY),
        };
    }

    /// <summary>
    /// Gives the two diagonals behind the output; for example, facing Right at (5,5) gives (4,4)
    /// and (4,6). Unhandled directions return the gate cell twice.
    /// </summary>
    protected (Vector2I, Vector2I) GetInputPositions(int posX, int posY, EightWayDirection direction)
    {
        return direction switch
        {
            EightWayDirection.Up    => (new Vector2I(posX - 1, posY + 1), new Vector2I(posX + 1, posY + 1)),
            EightWayDirection.Right => (new Vector2I(posX - 1, posY - 1), new Vector2I(posX - 1, posY + 1)),
            EightWayDirection.Down  => (new Vector2I(posX + 1, posY - 1), new Vector2I(posX - 1, posY - 1)),
            EightWayDirection.Left  => (new Vector2I(posX + 1, posY + 1), new Vector2I(posX + 1, posY - 1)),

            _ => (new Vector2I(posX, posY), new Vector2I(posX, posY)),
        };
    }

    /// <summary>
    /// Directions without their own gate material fall back to the Down variants.
    /// </summary>
    protected short GetPixelForDirection(EightWayDirection direction, bool isOn)
    {
        return direction switch
        {
            EightWayDirection.Up    => isOn ? Materials.AND_GATE_UP_ON : Materials.AND_GATE_UP_OFF,
            EightWayDirection.Right => isOn ? Materials.AND_GATE_RIGHT_ON : Materials.AND_GATE_RIGHT_OFF,
            EightWayDirection.Down  => isOn ? Materials.AND_GATE_DOWN_ON : Materials.AND_GATE_DOWN_OFF,
            EightWayDirection.Left  => isOn ? Materials.AND_GATE_LEFT_ON : Materials.AND_GATE_LEFT_OFF,
            _             => isOn ? Materials.AND_GATE_DOWN_ON : Materials.AND_GATE_DOWN_OFF,
        };
    }
}
