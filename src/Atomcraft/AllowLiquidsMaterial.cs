/*
 * Static filter block for liquids: impacts go straight to FilterMaterial.OnImpactFilter in
 * AllowLiquids mode, and its result is returned as is.
 */
using Godot;

namespace Atomcraft;

public class AllowLiquidsMaterial : StaticMaterial
{
    public AllowLiquidsMaterial(
        short materialIndex,
        MaterialType type)
        : base(materialIndex, type)
    {
    }

    public override bool OnImpact(
        int posX,
        int posY,
        int impactPosX,
        int impactPosY,
        SimField field,
        int tick)
    {
        return FilterMaterial.OnImpactFilter(
            posX, posY,
            impactPosX, impactPosY,
            field, tick,
            FilterMaterialType.AllowLiquids);
    }
}
