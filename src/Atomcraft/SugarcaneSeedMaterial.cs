/*
 * A seed that takes root on soil when both horizontal neighbours are EMPTY. On DIRT it becomes
 * SUGAR_CANE_STALK_3. On LOAM it turns the LOAM into DIRT and becomes SUGAR_CANE_STALK_1.
 * Otherwise the base step runs.
 */
using Godot;

namespace Atomcraft
{
    public class SugarcaneSeedMaterial : BaseMaterial
    {
        public SugarcaneSeedMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
        {
        }

        public override bool Step(int posX, int posY, SimField field, int tick)
        {
            int belowX = posX;
            int belowY = posY + 1;
            int leftX = posX - 1;
            int rightX = posX + 1;

            // A local function, so the side cells are read only after the soil test passes. A seed
            // with any neighbour on either side never takes root.
            bool SidesClear()
            {
                short SideLeft = field.Get(leftX, posY);
                short SideRight = field.Get(rightX, posY);
                return SideLeft == Materials.EMPTY && SideRight == Materials.EMPTY;
            }

            short below = field.Get(belowX, belowY);
            if (below == Materials.DIRT && SidesClear()) 
            { 
                field.Set(posX, posY, Materials.SUGAR_CANE_STALK_3); 
                return true; 
            }
            if (below == Materials.LOAM && SidesClear()) 
            { 
                // Planting on LOAM turns it into DIRT, and the stalk starts at SUGAR_CANE_STALK_1
                // rather than _3.
                field.Set(belowX, belowY, Materials.DIRT);
                field.Set(posX, posY, Materials.SUGAR_CANE_STALK_1);
                return true; 
            }

            if (base.Step(posX, posY, field, tick))
            {
                return true;
            }

            return false;
        }
    }
}
