/*
 * Live wire: it first tries to pass its signal on, and runs the base step only when that attempt
 * reports no change.
 */
using Godot;

namespace Atomcraft;

public class WireOnMaterial(short materialIndex, MaterialType materialType) : StaticMaterial(materialIndex, materialType)
{
    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        if (TryConductSignal(true, posX, posY, field, tick))
        {
            return true;
        }
        return base.Step(posX, posY, field, tick);
    }
}
