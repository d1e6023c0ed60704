/*
 * Turns a seed into a tree once it rests on DIRT or LOAM: the soil below becomes ROOT and the seed
 * becomes TRUNK25. Otherwise it falls back to base.Step.
 */
using Godot;

namespace Atomcraft;
public class SeedMaterial : BaseMaterial
{
    public SeedMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        short pixelD = field.Get(posX, posY + 1);
        if (pixelD == Materials.DIRT || pixelD == Materials.LOAM)
        {
            // ROOT is written first, so the new TRUNK25, which needs ROOT beneath it, finds its
            // support.
            field.Set(posX, posY + 1, Materials.ROOT);
            field.Set(posX, posY, Materials.TRUNK25);
            return true;
        }
        if (base.Step(posX, posY, field, tick))
        {
            return true;
        }

        return false;
    }
}
