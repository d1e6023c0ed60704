/*
 * Idle button that turns on when interacted with or struck by a solid. While idle, each step
 * switches off one adjacent material that has a TurnsOffInto form.
 */
using System;
using Godot;

namespace Atomcraft
{
    public class ButtonOffMaterial : StaticMaterial {

        public ButtonOffMaterial(short materialTypeId, MaterialType materialType) : base(materialTypeId, materialType) { }

        public override bool OnInteract(Vector2I pos, SimField field, int tick)
        {
            // The button becomes BUTTON_ON and is flagged as updated within the current tick.
            // Interaction always reports success.
            field.Set(pos.X, pos.Y, Materials.BUTTON_ON);
            field.SetUpdatedWithinCurrentTick(pos.X, pos.Y);
            
            return true;
        }

        public override bool OnImpact(int posX, int posY, int impactPosX, int impactPosY, SimField field, int tick)
        {
            // posX/posY is the striking cell; only a solid impacter switches on the button at the
            // impact position.
            short impactedMaterialTypeId = field.Get(posX, posY);
            if (!Materials.IsSolid(impactedMaterialTypeId))
                return false;

            field.Set(impactPosX, impactPosY, Materials.BUTTON_ON);
            field.SetUpdatedWithinCurrentTick(impactPosX, impactPosY);

            return true;
        }

        public override bool Step(int posX, int posY, SimField field, int tick)
        {            
            // check special adjacents first
            Span<Vector2I> SPECIAL_ADJACENT_BUFFER = stackalloc Vector2I[8];
            Utils.GetAdjacent(posX, posY, SPECIAL_ADJACENT_BUFFER, 0);
            // Example: if two neighbours have TurnsOffInto, only the one that comes first in
            // GetAdjacent order is switched off this step; empty cells are passed over.
            foreach (Vector2I s in SPECIAL_ADJACENT_BUFFER)
            {
                short sAdjTypeId = field.Get(s);
                if (sAdjTypeId == Materials.EMPTY)
                    continue;
                BaseMaterial ? sAdjMat = Utils.ToMaterial(sAdjTypeId);
                if (sAdjMat is null || sAdjMat.TurnsOffInto is null)
                    continue;

                field.Set(s, sAdjMat.TurnsOffInto.Value);
                field.SetUpdatedWithinCurrentTick(s);
                break;
            }
            return base.Step(posX, posY, field, tick);
        }
    }
}
