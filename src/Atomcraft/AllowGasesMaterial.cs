/*
 * Static filter block for gases: impact handling is handed entirely to
 * FilterMaterial.OnImpactFilter in AllowGases mode, and that result is returned unchanged.
 */
using TileData = Godot.TileData;
using Array = Godot.Collections.Array;
using Godot;

namespace Atomcraft;

public class AllowGasesMaterial : StaticMaterial
{
    public AllowGasesMaterial(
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
        // Both the block's own cell and the impacting cell are passed through.
        return FilterMaterial.OnImpactFilter(
            posX, posY,
            impactPosX, impactPosY,
            field, tick,
            FilterMaterialType.AllowGases);
    }
}
