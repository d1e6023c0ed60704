/*
 * An upward-travelling rubber cell. It tries TryShift one cell up, and when blocked it calls
 * OnImpact on the cell above. If it survives as RUBBER_UP, it inspects its left and right
 * neighbours: RUBBER_RIGHT when only the left is solid or static, RUBBER_LEFT when only the right
 * is, and RUBBER_DOWN when both or neither are.
 */
using Godot;
using System.Runtime.CompilerServices;

namespace Atomcraft
{
    /// <summary>
    /// as the name suggests...
    /// </summary>
    public class RubberUpMaterial : BaseMaterial
    {
        public RubberUpMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType) { }

        public override bool Step(int posX, int posY, SimField field, int tick)
        {
            var shifted = TryShift(posX, posY, EightWayDirection.Up, field, tick);

            if (!shifted)
            {
                int upX = posX;
                int upY = posY - 1;
                // The cell above receives this cell as the striker, so its OnImpact may replace or
                // remove this rubber cell.
                Utils.ToMaterial(field.Get(upX, upY)).OnImpact(posX, posY, upX, upY, field, tick);

                // If the impact changed this cell, no bounce is applied and false is returned.
                if (field.Get(posX, posY) != Materials.RUBBER_UP)
                {
                    return false;
                }

                int leftX = posX - 1;
                int rightX = posX + 1;
                short matLeft = field.Get(leftX, posY);
                short matRight = field.Get(rightX, posY);
                bool leftIsSolidOrStatic = Utils.IsSolidOrStatic(matLeft);
                bool rightIsSolidOrStatic = Utils.IsSolidOrStatic(matRight);

                // Example: a wall on the left and open space on the right turns the cell into
                // RUBBER_RIGHT, away from the wall.
                if (leftIsSolidOrStatic && !rightIsSolidOrStatic)
                {
                    field.Set(posX, posY, Materials.RUBBER_RIGHT);
                    // The updated-this-tick flag lets tick-aware checks, such as the switch impact
                    // handlers, see this change.
                    field.SetUpdatedWithinCurrentTick(posX, posY);
                    return true;
                }
                else if (!leftIsSolidOrStatic && rightIsSolidOrStatic)
                {
                    field.Set(posX, posY, Materials.RUBBER_LEFT);
                    field.SetUpdatedWithinCurrentTick(posX, posY);
                    return true;
                }

                // With symmetric sides, the cell reverses its vertical direction.
                field.Set(posX, posY, Materials.RUBBER_DOWN);
                field.SetUpdatedWithinCurrentTick(posX, posY);
                return true;
            }

            return true;
        }

        /// <summary>
        /// Being struck does nothing to a rubber cell.
        /// </summary>
        public override bool OnImpact(int posX, int posY, int impactPosX, int impactPosY, SimField field, int tick)
        {
            return false;
        }
    }
}
