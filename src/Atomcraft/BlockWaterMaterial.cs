/*
 * Static block that acts on cells striking it vertically. A material whose composition is not
 * exactly "+H2O" plus one other element passes to the empty cell beyond. Such a two-part
 * composition is split instead: water stays behind and the other element goes through. Water and
 * steam never pass.
 */
using System.Collections.Generic;

namespace Atomcraft
{
    public class BlockWaterMaterial : StaticMaterial
    {
        public BlockWaterMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType) { }

        public override bool OnImpact(
            int impacterPosX, 
            int impacterPosY, 
            int impactPosX, 
            int impactPosY, 
            SimField field, 
            int tick)
        {
            // Impacts from the same row, that is sideways hits, are ignored.
            if (impacterPosY == impactPosY) 
                return false;

            // The destination is one step from the impact cell along the reversed impact
            // direction.
            Utils.GetDirectionOffset(Utils.GetOppositeDirection(
                    Utils.GetDirectionOfPositionRelateToOrigin(impactPosX, impactPosY, impacterPosX, impacterPosY)), 
                out int directionX, out int directionY);
            int toPosX = impactPosX + directionX;
            int toPosY = impactPosY + directionY;
        
            // 1. Get both materials
            short movedMaterialTypeId = field.Get(impacterPosX, impacterPosY);
            var movedMaterial = Utils.ToMaterial(movedMaterialTypeId);
            if (movedMaterial == null) 
                return false;

            // Only an EMPTY destination lets anything through. An occupied or out-of-bounds
            // destination leaves every cell unchanged.
            short blockedByMaterialTypeId = field.Get(toPosX, toPosY);

            // 2. Block from being destroyed 
            if (
                blockedByMaterialTypeId == Materials.OUT_OF_BOUNDS || 
                blockedByMaterialTypeId != Materials.EMPTY)
            {
                return false;
            }

            // 3. Prevent reaction with water
            if (movedMaterialTypeId == Materials.WATER ||
                movedMaterialTypeId == Materials.H2OSTEAM)
            {
                return false;
            }

            // 4. Water evaporation (but on instant time-scale)
            Composition? comp = movedMaterial.Composition;

            // Evaporation condition
            if (comp == null ||
                !comp.Elements.ContainsKey("+H2O") ||
                comp.Elements.Count != 2)
            {
                // Normal behavior: let it pass through
                field.Set(impacterPosX, impacterPosY, Materials.EMPTY);
                field.Set(toPosX, toPosY, movedMaterialTypeId);
                return true;
            }

            // Here the composition has exactly two keys, one of them "+H2O", so the first other
            // key is converted to a type id. The impacting cell becomes WATER and that element
            // lands in the destination.
            foreach (KeyValuePair<string, int> e in comp.Elements)
            {
                if (e.Key == "+H2O")
                    continue;
                short newTypeId = Materials.ToMaterialTypeId(e.Key);
                field.Set(impacterPosX, impacterPosY, Materials.WATER);
                field.Set(toPosX, toPosY, newTypeId);
                return true;
            }

            return false;
        }
    }
}
