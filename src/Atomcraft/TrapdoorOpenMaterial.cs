/*
 * An open trapdoor. Each step it passes the pair TRAPDOOR and TRAPDOOR_OPEN to
 * TryConductSpecificPair. Interacting with it turns it into TRAPDOOR_CLOSING, and impacts are
 * delegated to FilterMaterial.OnImpactFilter with FilterMaterialType.AllowAll.
 */
using Godot;

namespace Atomcraft 
{
    public class TrapdoorOpenMaterial : StaticMaterial
    {
        public TrapdoorOpenMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
        {
        }

        public override bool Step(int posX, int posY, SimField field, int tick)
        {
            // A successful conduct ends the step before base.Step runs.
            if (TryConductSpecificPair(posX, posY, field, tick, Materials.TRAPDOOR, Materials.TRAPDOOR_OPEN))
            {
                return true;
            }
            
            return base.Step(posX, posY, field, tick);
        }

        public override bool OnInteract(Vector2I pos, SimField field, int tick)
        {
            // The cell becomes TRAPDOOR_CLOSING rather than TRAPDOOR, so TrapdoorClosingMaterial
            // can pass the closing on to adjacent open cells.
            field.Set(pos, Materials.TRAPDOOR_CLOSING);
            field.SetUpdatedWithinCurrentTick(pos);
            return true;
        }
        
        public override bool OnImpact(int posX, int posY, int impactPosX, int impactPosY, SimField field, int tick)
        {
            return FilterMaterial.OnImpactFilter(posX, posY, impactPosX, impactPosY, field, tick, FilterMaterialType.AllowAll);
        }
    }
}
