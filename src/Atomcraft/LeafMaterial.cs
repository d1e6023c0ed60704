/*
 * A leaf stays a leaf only while one of its four orthogonal neighbours passes
 * Utils.IsTrunkOrBranchPixel. Otherwise Step turns it into FALLEN_LEAF at once and reports a
 * change. While it is attached, all further behaviour comes from the base step.
 */
using Godot;

namespace Atomcraft
{
    public class LeafMaterial : BaseMaterial
    {
        public LeafMaterial(short materialIndex, MaterialType materialType) : base(materialIndex,
            materialType)
        {
        }

        /// <summary>
        /// Checks right, up, left and then down, returning on the first match. Diagonal neighbours
        /// are never checked, so a leaf that touches a branch only at a corner counts as detached.
        /// </summary>
        private bool BranchPixelFound(int posX, int posY, SimField field, int tick)
        {
            int rightX = posX + 1;
            int rightY = posY;
            if (Utils.IsTrunkOrBranchPixel(field.Get(rightX, rightY)))
            {
                return true;
            }

            int topX = posX;
            int topY = posY - 1;
            if (Utils.IsTrunkOrBranchPixel(field.Get(topX, topY)))
            {
                return true;
            }

            int leftX = posX - 1;
            int leftY = posY;
            if (Utils.IsTrunkOrBranchPixel(field.Get(leftX, leftY)))
            {
                return true;
            }

            int bottomX = posX;
            int bottomY = posY + 1;
            if (Utils.IsTrunkOrBranchPixel(field.Get(bottomX, bottomY)))
            {
                return true;
            }

            return false;
        }

        public override bool Step(int posX, int posY, SimField field, int tick)
        {
            // The attachment test runs before base.Step, so a detached leaf is replaced before any
            // base behaviour runs.
            if (!BranchPixelFound(posX, posY, field, tick))
            {
                field.Set(posX, posY, Materials.FALLEN_LEAF);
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
