/*
 * Last powered stage of a button. It switches on the first adjacent material that has a
 * TurnsOnInto form, then reverts the button to BUTTON_OFF, so one press powers neighbours during
 * both the ON and the FADING step.
 */
using System;
using Godot;

namespace Atomcraft
{
    public class ButtonFadingMaterial : StaticMaterial {
    public ButtonFadingMaterial(short materialIndex, MaterialType materialType) 
            : base(materialIndex, materialType) { }

        public override bool Step(int posX, int posY, SimField field, int tick)
        {   
            // check special adjacents first
            Span<Vector2I> SPECIAL_ADJACENT_BUFFER = stackalloc Vector2I[8];
            Utils.GetAdjacent(posX, posY, SPECIAL_ADJACENT_BUFFER, 0);
            // Only the first matching neighbour in GetAdjacent order is converted per step, and it
            // is flagged as updated within the tick.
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
                

            // Fade back to OFF
            field.Set(posX, posY, Materials.BUTTON_OFF);
            field.SetUpdatedWithinCurrentTick(posX, posY);
            return base.Step(posX, posY, field, tick);
        }
    }
}
