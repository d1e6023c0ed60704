/*
 * Inactive right belt state; it adds nothing to ConveyorMaterial.
 */
using Godot;

namespace Atomcraft
{
    public class ConveyorRightOffMaterial : ConveyorMaterial
    {
        public ConveyorRightOffMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType) { }
    }
    
}
