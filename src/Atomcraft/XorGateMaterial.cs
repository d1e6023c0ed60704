/*
 * Directional XOR gate built from an off material and an on material for each facing. Each gate
 * reads two input cells diagonally behind it and writes to the single cell ahead. The off gate
 * drives that cell to its TurnsOffInto material and switches itself on when exactly one input is a
 * live wire. The on gate drives the cell to TurnsOnInto and switches off for zero or two live
 * inputs. Neither acts while the output cell is empty.
 */
using Godot;

namespace Atomcraft;

public class XorGateMaterial(short materialIndex, MaterialType materialType)
    : StaticMaterial(materialIndex, materialType)
{
    /// <summary>
    /// Facings other than the four straight ones map to the gate's own cell.
    /// </summary>
    protected Vector2I GetOutputPosition(int posX, int posY, EightWayDirection direction)
        => direction switch
        {
            EightWayDirection.Up    => new Vector2I(posX,     posY - 1),
            EightWayDirection.Right => new Vector2I(posX + 1, posY),
            EightWayDirection.Down  => new Vector2I(posX,     posY + 1),
            EightWayDirection.Left  => new Vector2I(posX - 1, posY),
            _                       => new Vector2I(posX, posY)
        };

    /// <summary>
    /// The inputs are the two diagonals behind the facing; for example, a gate facing Up at (5,5)
    /// reads (4,6) and (6,6).
    /// </summary>
    protected (Vector2I, Vector2I) GetInputPositions(int posX, int posY, EightWayDirection direction)
        => direction switch
        {
            EightWayDirection.Up    => (new Vector2I(posX - 1, posY + 1), new Vector2I(posX + 1, posY + 1)),
            EightWayDirection.Right => (new Vector2I(posX - 1, posY - 1), new Vector2I(posX - 1, posY + 1)),
            EightWayDirection.Down  => (new Vector2I(posX + 1, posY - 1), new Vector2I(posX - 1, posY - 1)),
            EightWayDirection.Left  => (new Vector2I(posX + 1, posY + 1), new Vector2I(posX + 1, posY - 1)),
            _                       => (new Vector2I(posX, posY), new Vector2I(posX, posY))
        };

    /// <summary>
    /// Diagonal facings fall back to the Down variants.
    /// </summary>
    protected short GetPixelForDirection(EightWayDirection direction, bool isOn)
        => direction switch
        {
            EightWayDirection.Up    => isOn ? Materials.XOR_GATE_UP_ON    : Materials.XOR_GATE_UP_OFF,
            EightWayDirection.Right => isOn ? Materials.XOR_GATE_RIGHT_ON : Materials.XOR_GATE_RIGHT_OFF,
            EightWayDirection.Down  => isOn ? Materials.XOR_GATE_DOWN_ON  : Materials.XOR_GATE_DOWN_OFF,
            EightWayDirection.Left  => isOn ? Materials.XOR_GATE_LEFT_ON  : Materials.XOR_GATE_LEFT_OFF,
            _                       => isOn ? Materials.XOR_GATE_DOWN_ON  : Materials.XOR_GATE_DOWN_OFF
        };
}

public class XorGateOffMaterial(short materialIndex, MaterialType materialType)
    : XorGateMaterial(materialIndex, materialType)
{
    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var (input1, input2) = GetInputPositions(posX, posY, Direction);
        var outputPos = GetOutputPosition(posX, posY, Direction);

        var outputMat = field.Get(outputPos.X, outputPos.Y);
        // An empty output cell returns before the inputs are read, so the gate cannot switch on
        // until something sits ahead of it.
        if (outputMat == Materials.EMPTY) return base.Step(posX, posY, field, tick);

        var b = Utils.ToMaterial(outputMat);
        // Output materials with no off form, or unknown to Utils.ToMaterial, are left as they are,
        // but the inputs are still evaluated.
        if (b != null && b.TurnsOffInto != null)
        {
            field.Set(outputPos.X, outputPos.Y, b.TurnsOffInto.Value);
            field.SetUpdatedWithinCurrentTick(outputPos.X, outputPos.Y);
        }

        var onCount = 0;
        if (Materials.IsWireOn(field.Get(input1.X, input1.Y))) onCount++;
        if (Materials.IsWireOn(field.Get(input2.X, input2.Y))) onCount++;
        
        // Exactly one live input is the XOR condition; with inputs on/on or off/off the gate stays
        // off.
        if (onCount == 1)
        {
            field.Set(posX, posY, GetPixelForDirection(Direction, true));
            field.SetUpdatedWithinCurrentTick(posX, posY);
        }
        

        return base.Step(posX, posY, field, tick);
    }
}

public class XorGateOnMaterial(short materialIndex, MaterialType materialType)
    : XorGateMaterial(materialIndex, materialType)
{
    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var (input1, input2) = GetInputPositions(posX, posY, Direction);
        var outputPos = GetOutputPosition(posX, posY, Direction);

        var outputMat = field.Get(outputPos.X, outputPos.Y);
        // As in the off gate, an empty output cell blocks both driving the output and switching
        // state.
        if (outputMat == Materials.EMPTY) return base.Step(posX, posY, field, tick);

        var b = Utils.ToMaterial(outputMat);
        if (b != null && b.TurnsOnInto != null)
        {
            field.Set(outputPos.X, outputPos.Y, b.TurnsOnInto.Value);
            field.SetUpdatedWithinCurrentTick(outputPos.X, outputPos.Y);
        }
        
        var onCount = 0;
        if (Materials.IsWireOn(field.Get(input1.X, input1.Y))) onCount++;
        if (Materials.IsWireOn(field.Get(input2.X, input2.Y))) onCount++;

        // Zero or two live inputs, for example both wires on, switch the gate back to the off
        // variant of the same facing.
        if (onCount != 1)
        {
            field.Set(posX, posY, GetPixelForDirection(Direction, false));
            field.SetUpdatedWithinCurrentTick(posX, posY);
        }

        return base.Step(posX, posY, field, tick);
    }
}
