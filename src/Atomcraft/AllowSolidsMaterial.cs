/*
 * Static filter block for solids: impacts go straight to FilterMaterial.OnImpactFilter in
 * AllowSolids mode, and its result is returned as is.
 */
using Godot;

namespace Atomcraft;

public class AllowSolidsMaterial : StaticMaterial
{
    public AllowSolidsMaterial(short materialIndex, MaterialType materialType)
        : base(materialIndex, materialType)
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
            FilterMaterialType.AllowSolids);
    }
}
