/*
 * Base for liquids. It overrides impact handling to return false without acting, so the base
 * class's impact behaviour never runs for these materials.
 */
using Godot;

namespace Atomcraft;

public class LiquidMaterial : BaseMaterial
{
    public LiquidMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {

    }

    public override bool OnImpact(int posX, int posY, int impactPosX, int impactPosY, SimField field, int tick)
    {
        return false;
    }
}
