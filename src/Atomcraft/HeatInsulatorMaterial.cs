/*
 * Pins its own heatmap cell to the ambient value every step, then runs the StaticMaterial step.
 */
using System.Runtime.CompilerServices;
using MessagePack;
using Godot;

namespace Atomcraft;

public class HeatInsulatorMaterial : StaticMaterial
{
    public HeatInsulatorMaterial(
        short materialIndex,
        MaterialType materialType)
        : base(materialIndex, materialType)
    {
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        field.SetHeatmapToAmbientValue(posX, posY);

        return base.Step(posX, posY, field, tick);
    }
}
