/*
 * Each step, a closing trapdoor cell turns the first adjacent TRAPDOOR_OPEN cell into
 * TRAPDOOR_CLOSING. When no open neighbour remains, it becomes a plain TRAPDOOR. Only one
 * neighbour converts per step, so closing spreads outward one cell at a time.
 */
using Godot;
using System;

namespace Atomcraft 
{
    public class TrapdoorClosingMaterial : StaticMaterial
    {
        public TrapdoorClosingMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
        {
        }

        public override bool Step(int posX, int posY, SimField field, int tick)
        {
            Span<Vector2I> adjacent = stackalloc Vector2I[8];
            Utils.GetAdjacent(posX, posY, adjacent);
            bool foundAdjacent = false;
            foreach (var pos in adjacent)
            {
                if (field.Get(pos) == Materials.TRAPDOOR_OPEN)
                {
                    field.Set(pos, Materials.TRAPDOOR_CLOSING);
                    foundAdjacent = true;
                    // The newly closing neighbour is flagged as updated this tick.
                    field.SetUpdatedWithinCurrentTick(pos);
                    break;
                }
            }
            
            // Example: in a row CLOSING-OPEN, the first step turns OPEN into CLOSING; on the next
            // step the first cell finds no open neighbour and becomes TRAPDOOR.
            if (!foundAdjacent)
            {
                field.Set(posX, posY, Materials.TRAPDOOR);
                field.SetUpdatedWithinCurrentTick(posX, posY);
            }
            
            return base.Step(posX, posY, field, tick);
        }
    }
}
