/*
 * Abstract base shared by immobile materials; it only passes construction on to BaseMaterial.
 */
using Godot;

namespace Atomcraft
{
    public abstract class StaticMaterial : BaseMaterial
    {
        public StaticMaterial(short materialIndex, MaterialType type) : base(materialIndex, type) { }
    }
}
