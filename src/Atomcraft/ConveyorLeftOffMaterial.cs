/*
 * Inactive left belt state; it adds nothing to ConveyorMaterial.
 */
using Godot;

namespace Atomcraft
{
    public class ConveyorLeftOffMaterial : ConveyorMaterial
    {
        public ConveyorLeftOffMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType) { }
    }
    
}
