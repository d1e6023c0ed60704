/*
 * AND gate in its on state. Each step it falls back to the off variant as soon as either input is
 * not a powered wire. Otherwise it powers its output cell: it runs the output material's OnTurnOn
 * hook, then replaces the cell with that material's on form.
 */
using System;
using Godot;
using Array = Godot.Collections.Array;

namespace Atomcraft;

public class AndGateOnMaterial : AndGateMaterial
{
    public AndGateOnMaterial(short materialIndex, MaterialType materialType)
        : base(materialIndex, materialType)
    {
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var (input1Position, input2Position) = this.GetInputPositions(posX, posY, Direction);

        var outputPosition = this.GetOutputPosition(posX, posY, Direction);

        var outputMaterialId = field.Get(outputPosition.X, outputPosition.Y);
        // A -1 output cell skips all gate logic and only runs the base step.
        if (outputMaterialId == -1) return base.Step(posX, posY, field, tick);

        var outputMaterial = Utils.ToMaterial(outputMaterialId);

        // Turn off unless both inputs are on (AND behavior)
        var input1MaterialId = field.Get(input1Position.X, input1Position.Y);
        var input2MaterialId = field.Get(input2Position.X, input2Position.Y);
        // Either input unpowered means the AND fails. The early return keeps the output from being
        // powered on the same step the gate switches off.
        if (!Materials.IsWireOn(input1MaterialId) || !Materials.IsWireOn(input2MaterialId))
        {
            field.Set(posX, posY, GetPixelForDirection(Direction, false));
            field.SetUpdatedWithinCurrentTick(posX, posY);

            return base.Step(posX, posY, field, tick);
        }

        if (outputMaterial != null && outputMaterial.TurnsOnInto != null)
        {
            // Only trigger turn-on behavior (e.g. laser shooting) when gate transitions
            // from off to on, which means the output is currently off
            outputMaterial.OnTurnOn(outputPosition.X, outputPosition.Y, field, tick);
            // OnTurnOn is called on the material the cell held before, and it runs before that
            // cell is overwritten with the on form.
            field.Set(outputPosition.X, outputPosition.Y, outputMaterial.TurnsOnInto.Value);
            // The output cell is flagged for this tick, just as the gate cell is when it changes
            // state.
            field.SetUpdatedWithinCurrentTick(outputPosition.X, outputPosition.Y);
        }

        return base.Step(posX, posY, field, tick);
    }
}
