/*
 * Egg that first tries the base step and, if that reports no action, hatches into FIREFLY_HUNGRY
 * on ticks divisible by 120. For example, it hatches on tick 240 but not on 241, so every waiting
 * egg hatches on the same tick.
 */
using Godot;

namespace Atomcraft
{
    public class FireflyEggMaterial : BaseMaterial {
        public FireflyEggMaterial(short materialIndex, MaterialType materialType) 
            : base(materialIndex, materialType) { }

        public override bool Step(int posX, int posY, SimField field, int tick)
        {
            if (base.Step(posX, posY, field, tick)) 
                return true;
        
            // hunger 120 ticks = 2 seconds for egg to hatch a hungry firefly.  
            if ((tick % 120) == 0)
            {
                field.Set(posX, posY, Materials.FIREFLY_HUNGRY);
                return true;
            }
            return false;
        }
    }
}
