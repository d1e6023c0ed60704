/*
 * Keeps its heatmap cell at 1500 or more, sends an on signal through TryConductSignal, then runs
 * the StaticMaterial step.
 */
using System.Runtime.CompilerServices;
using MessagePack;
using Godot;

namespace Atomcraft;

public class HeatingElementMaterial_1500 : StaticMaterial
{
    public HeatingElementMaterial_1500(
        short materialIndex,
        MaterialType materialType
    ) : base(materialIndex, materialType)
    {
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        // The heat is only raised: 900 becomes 1500, while 1800 stays 1800.
        if (field.GetHeatmap(posX, posY) < 1500)
        {
            field.SetHeatmap(posX, posY, 1500);
        }

        TryConductSignal(true, posX, posY, field, tick);

        return base.Step(posX, posY, field, tick);
    }
}
