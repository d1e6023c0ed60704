/*
 * The right-travelling rubber cell mirrors RUBBER_LEFT. It tries TryShift one cell right, and when
 * blocked it calls OnImpact on the right neighbour. If it is still RUBBER_RIGHT after that, it
 * chooses a new direction: RUBBER_DOWN when only the cell above is solid or static, RUBBER_UP when
 * only the cell below is, and RUBBER_LEFT otherwise.
 */
using Godot;
using System.Runtime.CompilerServices;

namespace Atomcraft
{
    /// <summary>
    /// as the name suggests...
    /// </summary>
    public class RubberRightMaterial : BaseMaterial
    {
        public RubberRightMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType) { }

        public override bool Step(int posX, int posY, SimField field, int tick)
        {
            var shifted = TryShift(posX, posY, EightWayDirection.Right, field, tick);

            if (!shifted)
            {
                int rightX = posX + 1;
                int rightY = posY;
                // The current cell is passed as the striker and the right cell as the target, so
                // the target's OnImpact may change or remove this cell.
                Utils.ToMaterial(field.Get(rightX, rightY)).OnImpact(posX, posY, rightX, rightY, field, tick);

                // A cell changed by the impact does not bounce, and false is returned.
                if (field.Get(posX, posY) != Materials.RUBBER_RIGHT)
                {
                    return false;
                }

                int upY = posY - 1;
                int downY = posY + 1;
                short matUp = field.Get(posX, upY);
                short matDown = field.Get(posX, downY);
                bool upIsSolidOrStatic = Utils.IsSolidOrStatic(matUp);
                bool downIsSolidOrStatic = Utils.IsSolidOrStatic(matDown);

                // Example: a floor below and open space above gives RUBBER_UP, turning away from
                // the blocked side. A blocked or open cell on both sides sends it back left.
                if (upIsSolidOrStatic && !downIsSolidOrStatic)
                {
                    field.Set(posX, posY, Materials.RUBBER_DOWN);
                    // The cell is flagged as updated this tick so tick-aware checks, such as the
                    // switch impact handlers, see that it already changed.
                    field.SetUpdatedWithinCurrentTick(posX, posY);
                    return true;
                }
                else if (!upIsSolidOrStatic && downIsSolidOrStatic)
                {
                    field.Set(posX, posY, Materials.RUBBER_UP);
                    field.SetUpdatedWithinCurrentTick(posX, posY);
                    return true;
                }

                field.Set(posX, posY, Materials.RUBBER_LEFT);
                field.SetUpdatedWithinCurrentTick(posX, posY);
                return true;
            }

            // Moving one cell right counts as a change.
            return true;
        }

        /// <summary>
        /// Impacts from other cells leave rubber unchanged.
        /// </summary>
        public override bool OnImpact(int posX, int posY, int impactPosX, int impactPosY, SimField field, int tick)
        {
            return false;
        }
    }
}
