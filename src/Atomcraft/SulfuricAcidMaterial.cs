/*
 * Each step the acid first tries to dissolve a non-EMPTY cell directly above, then each non-EMPTY
 * cell at Utils.BelowOffsets, stopping at the first TryDissolve that succeeds. If none does, the
 * LiquidMaterial movement runs.
 */
using Godot;

namespace Atomcraft
{
    public class SulfuricAcidMaterial : LiquidMaterial
    {
        public SulfuricAcidMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
        {
        }

        public override bool Step(int posX, int posY, SimField field, int tick)
        {
            int dissolveX = posX;
            int dissolveY = posY - 1;
            // dissolve up
            if (field.Get(dissolveX, dissolveY) != Materials.EMPTY)
            {
                // A successful dissolve ends the step, so the acid does not also move in the same
                // tick.
                if (TryDissolve(dissolveX, dissolveY, field, tick))
                {
                    return true;
                }
            }

            // BelowOffsets is walked in its own order, so when several cells below could dissolve,
            // the earlier offset wins.
            foreach (var offset in Utils.BelowOffsets) 
            {
                int offX = posX + offset.X;
                int offY = posY + offset.Y;
                if (field.Get(offX, offY) != Materials.EMPTY) 
                {
                    // dissolve down, diagonally
                    if (TryDissolve(offX, offY, field, tick))
                    {
                        return true;
                    }
                }
            }

            // basic movement
            return base.Step(posX, posY, field, tick);
        }
    }
}
