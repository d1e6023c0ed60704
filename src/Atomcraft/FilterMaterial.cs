/*
 * Shared impact rule for filter blocks. OnImpactFilter lets an impacting material through only if
 * its MaterialState satisfies the chosen FilterMaterialType and the cell beyond the filter is
 * EMPTY, then swaps it there. Block variants pass every state except the named one, and Allow
 * variants pass only the named one. AllowAll, or any value not listed, passes everything.
 */
using Godot;

namespace Atomcraft
{
    public class FilterMaterial : StaticMaterial
    {
        public FilterMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType) {	}

        public static bool OnImpactFilter(int impacterPosX, int impacterPosY, int impactPosX, int impactPosY, SimField field, int tick, FilterMaterialType filterType)
        {
            var idx = field.Index(impacterPosX, impacterPosY);
            short movedInTypeId = field.Get(idx);

            // A cell whose type maps to no material never passes.
            BaseMaterial? baseMat = Utils.ToMaterial(movedInTypeId);
            if (baseMat is null)
                return false;

            bool passes;
            switch (filterType)
            {
                case FilterMaterialType.AllowSolids:
                    passes = baseMat.State == MaterialState.Solid;
                    break;
                case FilterMaterialType.AllowLiquids:
                    passes = baseMat.State == MaterialState.Liquid;
                    break;
                case FilterMaterialType.AllowGases:
                    passes = baseMat.State == MaterialState.Gas;
                    break;
                case FilterMaterialType.BlockSolids:
                    passes = baseMat.State != MaterialState.Solid;
                    break;
                case FilterMaterialType.BlockLiquids:
                    passes = baseMat.State != MaterialState.Liquid;
                    break;
                case FilterMaterialType.BlockGases:
                    passes = baseMat.State != MaterialState.Gas;
                    break;
                case FilterMaterialType.AllowAll:
                default:
                    passes = true;
                    break;
            }

            // Example: a liquid hitting a BlockLiquids filter fails here, while a gas passes and
            // continues to the destination check.
            if (!passes)
                return false;

            // check to pass through filter

            Utils.GetDirectionOffset(Utils.GetOppositeDirection(
                    Utils.GetDirectionOfPositionRelateToOrigin(impactPosX, impactPosY, impacterPosX, impacterPosY)), out int directionX,
                out int directionY);
        
            // The destination is one step past the impact cell along the reversed impact
            // direction. Only an EMPTY destination accepts the swap; anything else returns false.
            int toPosX = impactPosX + directionX;
            int toPosY = impactPosY + directionY;
            var toIdx = field.Index(toPosX, toPosY);
            if (field.Get(toIdx) == Materials.EMPTY)
            {
                BaseMaterial.SwapWithTarget(idx, impactPosX, impactPosY, toIdx, toPosX, toPosY, field, tick);
                return true;
            }

            return false;
        }
    
    }
}
