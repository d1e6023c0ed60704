/*
 * A static material that adds no behaviour beyond what StaticMaterial provides.
 */
using Godot;

namespace Atomcraft
{
    public class SparkerMaterial : StaticMaterial
    {
        public SparkerMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
        {
        }
    }
}
