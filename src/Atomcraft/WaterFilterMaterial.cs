/*
 * Static block that separates water from materials striking it vertically. Plain water and steam
 * are moved through to the cell opposite the impact. A material whose composition has exactly two
 * entries, one of them "+H2O", is replaced in place by the other entry's material, while WATER
 * appears in that opposite cell.
 */
using Godot;

namespace Atomcraft;

public class WaterFilterMaterial(short materialIndex, MaterialType materialType) : StaticMaterial(materialIndex, materialType)
{
    public override bool OnImpact(int impacterPosX, int impacterPosY, int impactPosX, int impactPosY, SimField field,
        int tick)
    {
        // Impacts from the same row are ignored.
        if (impacterPosY == impactPosY) return false;
        
        Utils.GetDirectionOffset(Utils.GetOppositeDirection(Utils.GetDirectionOfPositionRelateToOrigin(impactPosX, impactPosY, impacterPosX, impacterPosY)), out var offsetX, out var offsetY);
        var offsetPosX = impactPosX + offsetX;
        var offsetPosY = impactPosY + offsetY;
        
        // The material examined is the one at the impacter's position, not the filter's own cell.
        var impactedMaterial = field.Get(impacterPosX, impacterPosY);
        var impactedMat = Utils.ToMaterial(impactedMaterial);
        if (impactedMat is null) return false;
        var relatedComposition = impactedMat.Composition;
        var offsetedMat = field.Get(offsetPosX, offsetPosY);

        // With these constant patterns, any value other than EMPTY, UNKNOWN included, stops the
        // filter.
        if (offsetedMat is Materials.UNKNOWN or not Materials.EMPTY) return false;

        if (impactedMaterial == Materials.WATER)
        {
            field.Set(impacterPosX, impacterPosY, Materials.EMPTY);
            field.Set(offsetPosX, offsetPosY, Materials.WATER);
            return true;
        }

        if (impactedMaterial == Materials.H2OSTEAM)
        {
            field.Set(impacterPosX, impacterPosY, Materials.EMPTY);
            field.Set(offsetPosX, offsetPosY, Materials.H2OSTEAM);
            return true;
        }

        if (relatedComposition is null ||
            !relatedComposition.Elements.TryGetValue("+H2O", out var _)) return false;
        // With exactly two entries, the loop below finds the single non-water entry; any other
        // count leaves the impacter untouched.
        if (relatedComposition.Elements.Count != 2) return false;
        
        foreach (var elementType in relatedComposition.Elements)
        {
            if (elementType.Key == "+H2O") continue;
            var elementTypeId = Materials.ToMaterialTypeId(elementType.Key, false);
            field.Set(impacterPosX, impacterPosY, elementTypeId);
            break;
        }
        field.Set(offsetPosX, offsetPosY, Materials.WATER);
        return true;
    }
}
