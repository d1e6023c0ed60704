/*
 * Static filter block that, when struck, lets an impacting material in any state but gas step
 * through to an empty cell beyond, using FilterMaterial.OnImpactFilter with BlockGases.
 */
using Godot;

namespace Atomcraft
{
    public class BlockGasesMaterial : StaticMaterial {

        public BlockGasesMaterial(short materialIndex, MaterialType type)
            : base(materialIndex, type) { }

        public override bool OnImpact(int posX, int posY, int impactPosX, int impactPosY, SimField field, int tick)
        {
            return FilterMaterial.OnImpactFilter(posX, posY, impactPosX, impactPosY, field, tick, FilterMaterialType.BlockGases);
        }
    }
}
