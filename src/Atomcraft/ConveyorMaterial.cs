/*
 * Shared base for belt cells. TryConvey performs a single belt move. It rejects cells already
 * flagged this tick, sealed diagonals and unmovable sources, and routes filter targets through
 * TryMatchFilter. An occupied target is notified via OnImpact; otherwise source and target are
 * swapped and both are flagged.
 */
using Godot;

namespace Atomcraft
{
    public class ConveyorMaterial : StaticMaterial
    {
        public ConveyorMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType) { }

        public static bool TryConvey(int sourceX, int sourceY, int targetX, int targetY, SimField field, int tick, 
            bool ignoreUpdatedFlag = false)
        {
            int srcIdx = field.Index(sourceX, sourceY);
            int tgtIdx = field.Index(targetX, targetY);
            
            // Setting ignoreUpdatedFlag skips this guard, letting a cell that was moved earlier in
            // the tick move again.
            if (!ignoreUpdatedFlag)
            {
                if (field.GetUpdatedWithinCurrentTick(srcIdx)) 
                    return false;
                if (field.GetUpdatedWithinCurrentTick(tgtIdx)) 
                    return false;
            }
            
            // The offset is target minus source; for example, source (5, 3) to target (4, 2) is
            // checked as (-1, -1).
            if (BaseMaterial.IsDiagonalSealed(sourceX, sourceY, targetX - sourceX, targetY - sourceY, field))
                return false;
            
            short sourceTypeId = field.Get(srcIdx);
            if (sourceTypeId == Materials.OUT_OF_BOUNDS)
                return false;
            if (sourceTypeId == Materials.EMPTY)
                return false;
            if (!BaseMaterial.IsNormal(sourceTypeId)) 
                return false;
            if (Materials.IsStatic(sourceTypeId)) 
                return false;
            
            short targetTypeId = field.Get(tgtIdx);
            // Filter targets take precedence over the occupancy check. Only a successful filter
            // pass returns true.
            if (BaseMaterial.IsMatchFilterOffset(targetTypeId)
                && BaseMaterial.TryMatchFilter(true, sourceX, sourceY, targetX, targetY, field, tick))
                return true;
            if (BaseMaterial.IsNonMatchFilterOffset(targetTypeId)
                && BaseMaterial.TryMatchFilter(false, sourceX, sourceY, targetX, targetY, field, tick))
                return true;
            
            if (targetTypeId != Materials.EMPTY &&
                targetTypeId != Materials.OUT_OF_BOUNDS)
            {
                // Target has actual material - not sourcing / Call OnImpact if target is here, and move on
                BaseMaterial? targetMat = Materials.GetBaseMaterial(targetTypeId);
                // The target is told that the source struck it, with the source as impacter and
                // the target as the impact position.
                targetMat?.OnImpact(sourceX, sourceY, targetX, targetY, field, tick);
                return false; // nothing to do here.
            }
                
            // Successful conveyer
            BaseMaterial.SwapWithTarget(srcIdx, sourceX, sourceY, tgtIdx, targetX, targetY, field, tick);
            field.SetUpdatedWithinCurrentTick(srcIdx);
            field.SetUpdatedWithinCurrentTick(tgtIdx);
      
            // A plain move reports false, just like a blocked one, so callers cannot tell them
            // apart by the result.
            return false;
        }
        
    }
}
