/*
 * Static filter block that, when struck, lets an impacting material in any state but liquid step
 * through to an empty cell beyond, using FilterMaterial.OnImpactFilter with BlockLiquids.
 */
using Godot;

namespace Atomcraft
{
    public class BlockLiquidsMaterial : StaticMaterial
    {
        public BlockLiquidsMaterial(short materialIndex, MaterialType type)
            : base(materialIndex, type) { }

        public override bool OnImpact(int posX, int posY, int impactPosX, int impactPosY, SimField field, int tick)
        {
            return FilterMaterial.OnImpactFilter(posX, posY, impactPosX, impactPosY, field, tick, FilterMaterialType.BlockLiquids);
        }
    }

}
