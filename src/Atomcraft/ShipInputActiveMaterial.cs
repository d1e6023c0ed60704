/*
 * A static intake. When a cell strikes it, OnImpact receives the striker's position, adds one unit
 * of that material to Game.LocalSpaceship and clears the striking cell to -1. When
 * ExtinguishBurningMaterialsOnPickup is on and the material names a fire extinguish target that
 * resolves to an id, the ship receives that id instead.
 */
using Godot;

namespace Atomcraft
{
    public class ShipInputActiveMaterial : StaticMaterial
    {
        public ShipInputActiveMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
        {
        }

        public override bool OnImpact(int posX, int posY, int impactPosX, int impactPosY, SimField field, int tick)
        {
            var materialTypeId = field.Get(posX, posY);
            
            // skip if empty
            if (materialTypeId == -1)
            {
                return false;
            }
            
            // An id with no matching material leaves the striker in place and reports no change.
            BaseMaterial materialBase = Materials.TryGetBaseMaterial(materialTypeId);

            if (materialBase == null)
            {
                return false;
            }

            // add extinguished material if applicable setting is enabled
            if (Game.DeviceSettings.ExtinguishBurningMaterialsOnPickup && materialBase.MaterialType.Fire != null && 
                materialBase.MaterialType.Fire.ExtinguishTargetMaterialName != null &&
            Materials.TryGetBaseMaterialId(materialBase.MaterialType.Fire.ExtinguishTargetMaterialName, out short extinguishedMaterial))
            {
                // Example: with the setting on, a burning material whose Fire names an extinguish
                // target is stored as that target's id, and the burning cell itself is still
                // cleared below.
                materialTypeId = extinguishedMaterial;
            }

            Game.LocalSpaceship.AddMaterial(materialTypeId, 1);
            // Clearing the striker after AddMaterial moves the pixel into the ship inventory
            // rather than copying it.
            field.Set(posX, posY, (short)-1);
            return true;
        }
    }
}
