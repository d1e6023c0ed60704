/*
 * Holds the helpers shared by every latch pixel. They map a direction to the output neighbour and
 * to the input neighbour on the opposite side, and choose the activation or rest pixel id for a
 * direction and on/off state. TryOutput pushes a signal into the output cell by swapping it for
 * that cell material's TurnsOnInto or TurnsOffInto id. Derived latch steps first call TryOutput,
 * then read the input cell, and then replace their own pixel with an id from these helpers,
 * marking it updated for the current tick.
 */
using Godot;

namespace Atomcraft;

/// <summary>
/// Base class for static, impermeable, directional latch pixels.
/// Latches detect directional input pulses and create continuous wire signals.
/// </summary>
public class LatchMaterial : StaticMaterial
{
    public LatchMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {
    }

    /// <summary>
    /// The output is one cell in the latch's direction, with y growing downward, so Up means y - 1.
    /// Any direction other than the four orthogonal ones returns the latch's own cell.
    /// </summary>
    protected Vector2I GetOutputPosition(int posX, int posY, EightWayDirection direction)
    {
        switch (direction)
        {
            case EightWayDirection.Up: return new Vector2I(posX, posY - 1);
            case EightWayDirection.Right: return new Vector2I(posX + 1, posY);
            case EightWayDirection.Down: return new Vector2I(posX, posY + 1);
            case EightWayDirection.Left: return new Vector2I(posX - 1, posY);
            default: return new Vector2I(posX, posY);
        }
    }

    /// <summary>
    /// The input is always opposite the output. A Right latch at (5,5) reads (4,5) and writes
    /// (6,5). For unmapped directions both helpers return the latch's own cell.
    /// </summary>
    protected Vector2I GetInputPositions(int posX, int posY, EightWayDirection direction)
    {
        switch (direction)
        {
            case EightWayDirection.Up: return new Vector2I(posX, posY + 1);
            case EightWayDirection.Right: return new Vector2I(posX - 1, posY);
            case EightWayDirection.Down: return new Vector2I(posX, posY - 1);
            case EightWayDirection.Left: return new Vector2I(posX + 1, posY);
            default: return new Vector2I(posX, posY);
        }
    }

    /// <summary>
    /// Chooses the activation-mode id. Any direction other than the four mapped ones falls back to
    /// the Down variant.
    /// </summary>
    protected short GetActivationPixelForDirection(EightWayDirection direction, bool isOn)
    {
        switch (direction)
        {
            case EightWayDirection.Up: return isOn ? Materials.LATCH_UP_ON : Materials.LATCH_UP_OFF;
            case EightWayDirection.Right: return isOn ? Materials.LATCH_RIGHT_ON : Materials.LATCH_RIGHT_OFF;
            case EightWayDirection.Down: return isOn ? Materials.LATCH_DOWN_ON : Materials.LATCH_DOWN_OFF;
            case EightWayDirection.Left: return isOn ? Materials.LATCH_LEFT_ON : Materials.LATCH_LEFT_OFF;
            default: return isOn ? Materials.LATCH_DOWN_ON : Materials.LATCH_DOWN_OFF;
        }
    }

    /// <summary>
    /// Chooses the rest-mode id, with the same fallback to the Down variant as the activation ids.
    /// </summary>
    protected short GetRestPixelForDirection(EightWayDirection direction, bool isOn)
    {
        switch (direction)
        {
            case EightWayDirection.Up: return isOn ? Materials.LATCH_UP_ON_REST : Materials.LATCH_UP_OFF_REST;
            case EightWayDirection.Right: return isOn ? Materials.LATCH_RIGHT_ON_REST : Materials.LATCH_RIGHT_OFF_REST;
            case EightWayDirection.Down: return isOn ? Materials.LATCH_DOWN_ON_REST : Materials.LATCH_DOWN_OFF_REST;
            case EightWayDirection.Left: return isOn ? Materials.LATCH_LEFT_ON_REST : Materials.LATCH_LEFT_OFF_REST;
            default: return isOn ? Materials.LATCH_DOWN_ON_REST : Materials.LATCH_DOWN_OFF_REST;
        }
    }

    /// <summary>
    /// Does nothing when the output cell is -1 or has no material. It also leaves the cell
    /// untouched when the material defines no TurnsOnInto or TurnsOffInto id for the requested
    /// state.
    /// </summary>
    protected void TryOutput(SimField field, Vector2I outputPos, bool isOn)
    {
        short outputMaterialTypeId = field.Get(outputPos.X, outputPos.Y);

        if (outputMaterialTypeId == -1)
        {
            return;
        }

        var outputMaterial = Utils.ToMaterial(outputMaterialTypeId);
        if (outputMaterial == null)
        {
            return;
        }

        if (isOn)
        {
            if (outputMaterial.TurnsOnInto.HasValue)
            {
                field.Set(outputPos.X, outputPos.Y, outputMaterial.TurnsOnInto.Value);
                // The swapped output cell is flagged as updated within this tick.
                field.SetUpdatedWithinCurrentTick(outputPos.X, outputPos.Y);
            }
        }
        else
        {
            if (outputMaterial.TurnsOffInto.HasValue)
            {
                field.Set(outputPos.X, outputPos.Y, outputMaterial.TurnsOffInto.Value);
                // The off branch flags the swapped cell in the same way as the on branch.
                field.SetUpdatedWithinCurrentTick(outputPos.X, outputPos.Y);
            }
        }
    }
}
