/*
 * A gas that, on every step, reverts its cell to plain neon and flags it updated. It then runs the
 * gas base step at the same position.
 */
using Godot;

namespace Atomcraft;

public class NeonFadingMaterial : GasMaterial
{
    public NeonFadingMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {

    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        field.Set(posX, posY, Materials.NEON);
        field.SetUpdatedWithinCurrentTick(posX, posY);
        return base.Step(posX, posY, field, tick);
    }
}
