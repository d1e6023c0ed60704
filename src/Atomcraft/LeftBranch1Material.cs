/*
 * A left-growing branch cell that exists only while the cell on its right is trunk or branch; when
 * that support is gone, it becomes WOOD. While supported, it runs the base step first. Then, on
 * ticks that are multiples of 120, it may put a LEAF into the first EMPTY cell among left, up and
 * down.
 */
using Godot;

namespace Atomcraft
{
    public class LeftBranch1Material : BaseMaterial
    {
        public LeftBranch1Material(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
        {
        }

        /// <summary>
        /// The 50 percent roll comes before any neighbour is read, so half of the eligible ticks do
        /// nothing even when space is free. Left is tried first, so leaves fill sideways before
        /// above or below.
        /// </summary>
        private bool TryGrow(int posX, int posY, SimField field, int tick)
        {
            const int growProbability = 50;
            if (!RNG.RollPct(posX, posY, tick, growProbability))
            {
                return false;
            }

            int leftX = posX - 1;
            int leftY = posY;
            if (field.Get(leftX, leftY) == Materials.EMPTY)
            {
                field.Set(leftX, leftY, Materials.LEAF);
                return true;
            }

            int topX = posX;
            int topY = posY - 1;
            if (field.Get(topX, topY) == Materials.EMPTY)
            {
                field.Set(topX, topY, Materials.LEAF);
                return true;
            }

            int bottomX = posX;
            int bottomY = posY + 1;
            if (field.Get(bottomX, bottomY) == Materials.EMPTY)
            {
                field.Set(bottomX, bottomY, Materials.LEAF);
                return true;
            }

            return false;
        }

        public override bool Step(int posX, int posY, SimField field, int tick)
        {
            int rightX = posX + 1;
            int rightY = posY;
            // Support is judged only from the right. For example, a branch at (10,5) needs (11,5)
            // to be trunk or branch, or it turns to WOOD this step.
            if (!Utils.IsTrunkOrBranchPixel(field.Get(rightX, rightY)))
            {
                field.Set(posX, posY, Materials.WOOD);
                return true;
            }

            const int globalGrowthTickMod = 120;
            if (base.Step(posX, posY, field, tick))
            {
                return true;
            }

            // With tick 240, 240 % 120 == 0 and growth is tried; with tick 241 it is not. Growth
            // is attempted only when base.Step returned false.
            if ((tick % globalGrowthTickMod == 0) && TryGrow(posX, posY, field, tick))
            {
                return true;
            }

            return false;
        }
    }
}
