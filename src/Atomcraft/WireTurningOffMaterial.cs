/*
 * Wire between on and off. Each step conducts an off signal, then, once nothing around it is on,
 * becomes its TurnsOffInto material and is marked updated for this tick.
 */
using Godot;

namespace Atomcraft;

public class WireTurningOffMaterial(short materialIndex, MaterialType materialType) : StaticMaterial(materialIndex, materialType)
{
    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        TryConductSignal(false, posX, posY, field, tick);
        if (NothingIsOnAroundCoords(posX, posY, field))
        {
            // TurnsOffInto must be non-null for this material, or .Value throws.
            field.Set(posX, posY, TurnsOffInto!.Value);
            field.SetUpdatedWithinCurrentTick(posX, posY);
        }
        return base.Step(posX, posY, field, tick);
    }
}
