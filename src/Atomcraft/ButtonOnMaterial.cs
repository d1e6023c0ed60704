/*
 * Powered button. Each step it switches on the first adjacent material that offers a TurnsOnInto
 * form, then advances itself to BUTTON_FADING, which repeats the switch-on once more before
 * falling back to off.
 */
using System;
using Godot;

namespace Atomcraft
{
    public class ButtonOnMaterial : StaticMaterial {
        public ButtonOnMaterial(short materialIndex, MaterialType materialType) 
            : base(materialIndex, materialType) { }



        public override bool Step(int posX, int posY, SimField field, int tick)
        {
            // check special adjacents first
            Span<Vector2I> SPECIAL_ADJACENT_BUFFER = stackalloc Vector2I[8];
            Utils.GetAdjacent(posX, posY, SPECIAL_ADJACENT_BUFFER, 0);
            // Empty cells and materials without TurnsOnInto are passed over. The loop stops after
            // one conversion, which is flagged as updated within the tick.
            foreach (Vector2I s in SPECIAL_ADJACENT_BUFFER)
            {
                short sAdjTypeId = field.Get(s);
                if (sAdjTypeId == Materials.EMPTY)
                    continue;
                BaseMaterial? sAdjMat = Utils.ToMaterial(sAdjTypeId);
                if (sAdjMat is null || sAdjMat.TurnsOnInto is null)
                    continue;

                field.Set(s, sAdjMat.TurnsOnInto.Value);
                field.SetUpdatedWithinCurrentTick(s);
                break;
            }

            // Start fading back to OFF
            field.Set(posX, posY, Materials.BUTTON_FADING);
            field.SetUpdatedWithinCurrentTick(posX, posY);
            return base.Step(posX, posY, field, tick);
        }
    }
}
