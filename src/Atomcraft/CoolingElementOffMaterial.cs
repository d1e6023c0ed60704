/*
 * Inactive cooling element; it adds nothing to StaticMaterial.
 */
using Godot;

namespace Atomcraft
{
    public class CoolingElementOffMaterial : StaticMaterial 
    {
        public CoolingElementOffMaterial(short materialIndex, MaterialType materialType) 
            : base(materialIndex, materialType) { }
    }
}
