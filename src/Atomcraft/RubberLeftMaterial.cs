/*
 * A rubber cell travelling left. Each step it tries TryShift one cell left. When blocked, it calls
 * OnImpact on the material it hit. If it is still RUBBER_LEFT afterwards, it picks a new direction
 * from the cells above and below: RUBBER_DOWN when only above is solid or static, RUBBER_UP when
 * only below is, and RUBBER_RIGHT otherwise.
 */
using Godot;
using System.Runtime.CompilerServices;

namespace Atomcraft
{
    /// <summary>
    /// as the name suggests...
    /// </summary>
    public class RubberLeftMaterial : BaseMaterial
    {
        public RubberLeftMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType) { }

        public override bool Step(int posX, int posY, SimField field, int tick)
        {
            var shifted = TryShift(posX, posY, EightWayDirection.Left, field, tick);

            if (!shifted)
            {
                int leftX = posX - 1;
                int leftY = posY;
                // Here the current cell is passed as the striker and the left cell as the target,
                // so the hit material can react, for instance by taking or changing this cell.
                Utils.ToMaterial(field.Get(leftX, leftY)).OnImpact(posX, posY, leftX, leftY, field, tick);

                // If the impact replaced or removed this cell, the bounce is skipped and false is
                // returned.
                if (field.Get(posX, posY) != Materials.RUBBER_LEFT)
                {
                    return false;
                }

                int upY = posY - 1;
                int downY = posY + 1;
                short matUp = field.Get(posX, upY);
                short matDown = field.Get(posX, downY);
                bool upIsSolidOrStatic = Utils.IsSolidOrStatic(matUp);
                bool downIsSolidOrStatic = Utils.IsSolidOrStatic(matDown);

                // Example: a ceiling above and open space below gives RUBBER_DOWN. When both sides
                // or neither side is blocked, the cell simply reverses.
                if (upIsSolidOrStatic && !downIsSolidOrStatic)
                {
                    field.Set(posX, posY, Materials.RUBBER_DOWN);
                    // The updated-this-tick flag is visible to checks such as
                    // GetUpdatedWithinCurrentTick, which SwitchOffMaterial uses to ignore cells
                    // that already changed in this tick.
                    field.SetUpdatedWithinCurrentTick(posX, posY);
                    return true;
                }
                else if (!upIsSolidOrStatic && downIsSolidOrStatic)
                {
                    field.Set(posX, posY, Materials.RUBBER_UP);
                    field.SetUpdatedWithinCurrentTick(posX, posY);
                    return true;
                }

                field.Set(posX, posY, Materials.RUBBER_RIGHT);
                field.SetUpdatedWithinCurrentTick(posX, posY);
                return true;
            }

            // A successful shift counts as a change.
            return true;
        }

        /// <summary>
        /// Something running into a rubber cell leaves it untouched and reports no change.
        /// </summary>
        public override bool OnImpact(int posX, int posY, int impactPosX, int impactPosY, SimField field, int tick)
        {
            return false;
        }
    }
}
