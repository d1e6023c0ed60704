/*
 * Keeps its heatmap cell at 2000 or more, sends an on signal through TryConductSignal, then runs
 * the StaticMaterial step.
 */
using System.Runtime.CompilerServices;
using MessagePack;
using Godot;

namespace Atomcraft;

public class HeatingElementMaterial_2000 : StaticMaterial
{
    public HeatingElementMaterial_2000(
        short materialIndex,
        MaterialType materialType
    ) : base(materialIndex, materialType)
    {
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        // The heat is only raised: 1500 becomes 2000, while 2400 stays 2400.
        if (field.GetHeatmap(posX, posY) < 2000)
        {
            field.SetHeatmap(posX, posY, 2000);
        }

        TryConductSignal(true, posX, posY, field, tick);

        return base.Step(posX, posY, field, tick);
    }
}
