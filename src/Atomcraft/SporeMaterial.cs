/*
 * While the cell below is EMPTY, the spore drifts. Each step rolls RNG.RollPct and does nothing
 * below 64. Otherwise the roll modulo 9 picks left (1 to 3), right (4 to 6), up (7), or base.Step
 * (0 or 8). A chosen move happens only when IsDiagonalSealed reports that direction open and the
 * target cell is EMPTY. When the cell below is occupied, base.Step runs.
 */
using Godot;

namespace Atomcraft
{
    public class SporeMaterial : BaseMaterial
    {
        public SporeMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
        {
        }

        public override bool Step(int posX, int posY, SimField field, int tick)
        {
            var rand = RNG.RollPct(posX, posY, tick);
            if (rand < 64)
            {
                return false;
            }

            if (field.Get(posX, posY + 1) == Materials.EMPTY)
            {
                // Example: a roll of 66 gives 66 % 9 = 3, a left move; 80 gives 8, which goes to
                // base.Step.
                var randMod = (rand % 9);

                // left
                if (randMod == 1 || randMod == 2 || randMod == 3)
                {
                    // horizontal sealed, can't possibly move outwards (left)
                    int srcTargetMatX = posX - 1;
                    int srcTargetMatY = posY;
                    // A sealed direction returns false directly, so base.Step does not run on this
                    // step.
                    if (IsDiagonalSealed(posX, posY, -1, 0, field))
                    {
                        return false;
                    }

                    // The moved id is read from the cell itself and written to the EMPTY target
                    // before the source is cleared, so the cell moves without being duplicated.
                    short srcMat = field.Get(posX, posY);
                    if (field.Get(srcTargetMatX, srcTargetMatY) == Materials.EMPTY)
                    {
                        field.Set(srcTargetMatX, srcTargetMatY, srcMat);
                        field.Set(posX, posY, Materials.EMPTY);
                        return true;
                    }
                }
                // right
                else if (randMod == 4 || randMod == 5 || randMod == 6)
                {
                    // horizontal sealed, can't possibly move outwards (right)
                    int srcTargetMatX = posX + 1;
                    int srcTargetMatY = posY;
                    // Right mirrors left, with offset (1, 0) passed to the seal check.
                    if (IsDiagonalSealed(posX, posY, 1, 0, field))
                    {
                        return false;
                    }

                    short srcMat = field.Get(posX, posY);
                    if (field.Get(srcTargetMatX, srcTargetMatY) == Materials.EMPTY)
                    {
                        field.Set(srcTargetMatX, srcTargetMatY, srcMat);
                        field.Set(posX, posY, Materials.EMPTY);
                        return true;
                    }
                }
                // up
                else if (randMod == 7)
                {
                    // vertical sealed, can't possibly move outwards (up)
                    int srcTargetMatX = posX;
                    int srcTargetMatY = posY - 1;
                    // Up is one outcome of nine, against three each for left and right, so drift
                    // is mostly sideways.
                    if (IsDiagonalSealed(posX, posY, 0, -1, field))
                    {
                        return false;
                    }

                    short srcMat = field.Get(posX, posY);
                    if (field.Get(srcTargetMatX, srcTargetMatY) == Materials.EMPTY)
                    {
                        field.Set(srcTargetMatX, srcTargetMatY, srcMat);
                        field.Set(posX, posY, Materials.EMPTY);
                        return true;
                    }
                }
                else
                {
                    // Remainders 0 and 8 use the base movement even though the cell below is
                    // EMPTY.
                    return base.Step(posX, posY, field, tick);
                }
            }


            // Also reached when a chosen side or the cell above is occupied, so base.Step runs.
            return base.Step(posX, posY, field, tick);
        }
    }
}
