/*
 * Seed that sprouts when resting on soil with empty cells on both sides. On DIRT it becomes
 * WHEAT_STALK_LOW_1, while on LOAM it becomes WHEAT_STALK_1 and turns the loam beneath into DIRT.
 * Otherwise the base step runs.
 */
using Godot;

namespace Atomcraft;

public class WheatSeedMaterial(short materialIndex, MaterialType materialType) : BaseMaterial(materialIndex, materialType)
{
    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var downMat = field.Get(posX, posY + 1);
        // Called only after the soil test matches, so the side cells are read only for seeds
        // resting on soil.
        bool SidesClear()
        {
            var left = field.Get(posX - 1, posY);
            var right = field.Get(posX + 1, posY);
            return left == Materials.EMPTY && right == Materials.EMPTY;
        }

        if (downMat == Materials.DIRT && SidesClear())
        {
            field.Set(posX, posY, Materials.WHEAT_STALK_LOW_1);
            return true;
        }
        if (downMat == Materials.LOAM && SidesClear())
        {
            field.Set(posX, posY + 1, Materials.DIRT);
            field.Set(posX, posY, Materials.WHEAT_STALK_1);
            return true;
        }
        
        if (base.Step(posX, posY, field, tick)) return true;
        return false;
    }
}
