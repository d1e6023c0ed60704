/*
 * Each step this snow cell rolls RNG.RollPct and stays idle on results under 64. Otherwise, if the
 * cell below is EMPTY or SNOW_FALLING, the roll modulo 3 may slide it one cell left (remainder 1)
 * or right (remainder 2) into an EMPTY cell, written as SNOW_FALLING. Any other remainder, or a
 * blocked side, leads to base.Step. If the cell below holds anything else, the cell becomes SNOW.
 */
using Godot;

namespace Atomcraft
{
    /// <summary>
    /// falls, creating tunnels
    /// </summary>
    public class SnowMaterial : BaseMaterial
    {
        public SnowMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
        {
        }

        public override bool Step(int posX, int posY, SimField field, int tick)
        {
            var rand = RNG.RollPct(posX, posY, tick);
            // The roll depends on position and tick. Results below 64 end the step with no change.
            if (rand < 64)
            {
                return false;
            }

            if (field.Get(posX, posY + 1) == Materials.EMPTY || field.Get(posX, posY + 1) == Materials.SNOW_FALLING)
            {
                // Example: a roll of 70 gives 70 % 3 = 1, so it tries to move left; 72 gives 0 and
                // falls through to base.Step.
                var randMod = (rand % 3);

                // left
                if (randMod == 1)
                {
                    if (field.Get(posX - 1, posY) == Materials.EMPTY)
                    {
                        field.Set(posX - 1, posY, Materials.SNOW_FALLING);
                        field.Set(posX, posY, Materials.EMPTY);
                        return true;
                    }
                }
                // right
                else if (randMod == 2)
                {
                    if (field.Get(posX + 1, posY) == Materials.EMPTY)
                    {
                        field.Set(posX + 1, posY, Materials.SNOW_FALLING);
                        field.Set(posX, posY, Materials.EMPTY);
                        return true;
                    }
                }
            }
            else
            {
                // Resting on anything other than EMPTY or SNOW_FALLING turns the cell into SNOW,
                // and base.Step does not run.
                field.Set(posX, posY, Materials.SNOW);
                return true;
            }

            return base.Step(posX, posY, field, tick);
        }
    }
}
