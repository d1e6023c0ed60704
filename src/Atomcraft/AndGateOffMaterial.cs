/*
 * AND gate in its off state. Each step it reads its two diagonal inputs and switches itself to the
 * on variant when both are powered wires. It also forces its output cell into that material's off
 * form.
 */
using System;
using Godot;
using Array = Godot.Collections.Array;

namespace Atomcraft;

public class AndGateOffMaterial : AndGateMaterial
{
    public AndGateOffMaterial(short materialIndex, MaterialType materialType)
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

        // Turn on if both inputs are on (AND behavior)
        var input1MaterialId = field.Get(input1Position.X, input1Position.Y);
        var input2MaterialId = field.Get(input2Position.X, input2Position.Y);
        if (Materials.IsWireOn(input1MaterialId) && Materials.IsWireOn(input2MaterialId))
        {
            field.Set(posX, posY, GetPixelForDirection(Direction, true));
            field.SetUpdatedWithinCurrentTick(posX, posY);
        }

        // Not tied to the branch above, so on the tick the gate switches on, its output is still
        // set to its off form here.
        if (outputMaterial != null && outputMaterial.TurnsOffInto != null)
        {
            field.Set(outputPosition.X, outputPosition.Y, outputMaterial.TurnsOffInto.Value);
        }

        return base.Step(posX, posY, field, tick);
    }
}
