/*
 * Shared helper for dispensers. On every nth tick only, OnImpactDispense moves the cell that
 * struck a dispenser one step along the reversed impact direction. It does so only if that
 * material's CanShiftToTarget allows the move, and then uses SwapWithTarget.
 */
using Godot;

namespace Atomcraft
{
    public class DispenserMaterial : StaticMaterial 
    {
        public DispenserMaterial(short materialIndex, MaterialType materialType) 
            : base(materialIndex, materialType) { }

        public static bool OnImpactDispense(int impacterPosX, int impacterPosY, int impactPosX, int impactPosY, 
            SimField field, int tick, int nth_tick)
        {
            
            // The mover's material is looked up from the impacting cell, not from the dispenser.
            BaseMaterial? dispenserMaterial = Utils.ToMaterial(field.Get(impacterPosX, impacterPosY));

            // Example: nth_tick 4 lets ticks 0, 4 and 8 through and rejects tick 5.
            if (tick % nth_tick != 0)
                return false;
            
            EightWayDirection fromDirection = Utils.GetOppositeDirection(
                Utils.GetDirectionOfPositionRelateToOrigin(impactPosX, impactPosY, impacterPosX, impacterPosY));
            Utils.GetDirectionOffset(fromDirection, out int ox, out int oy);
            
            // The target is one step from the impacting cell, not from the impact cell.
            var targetPosX = impacterPosX + ox;
            var targetPosY = impacterPosY + oy;
            
            var targetIdx = field.Index(targetPosX, targetPosY);
            var srcIdx = field.Index(impacterPosX, impacterPosY);

            // Dispensers are non-mining. Only dispense if the target cell is still empty.
            bool canMove = dispenserMaterial.CanShiftToTarget(
                targetIdx, field, fromDirection, tick);
            if (canMove)
            {
                
                BaseMaterial.SwapWithTarget(srcIdx, impacterPosX, impacterPosY, targetIdx, targetPosX, targetPosY, field, tick);
                return true;
            }

            return false;
          
        }
    }

}
