/*
 * Material with no behaviour of its own: each step defers entirely to BaseMaterial.Step.
 */
using Godot;

namespace Atomcraft
{
    public class ClockwiseMaterial : BaseMaterial {
        public ClockwiseMaterial(short materialIndex, MaterialType materialType) 
            : base(materialIndex, materialType) { }

        public override bool Step(int posX, int posY, SimField field, int tick) 
        {
            return base.Step(posX, posY, field, tick);
        }
    }
}
