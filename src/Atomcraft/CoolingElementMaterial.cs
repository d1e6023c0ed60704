/*
 * Active cooler. Each step it sets the heatmap of every in-bounds cell returned by GetAdjacent to
 * 0, calls TryConductSpecificPair with COOLING_ELEMENT_OFF and COOLING_ELEMENT, and then runs the
 * base step.
 */
using System;
using Godot;

namespace Atomcraft
{
    public class CoolingElementMaterial : StaticMaterial 
    {
        public CoolingElementMaterial(short materialIndex, MaterialType materialType) 
            : base(materialIndex, materialType) { }

        public override bool Step(int posX, int posY, SimField field, int tick)
        {
            // check special adjacents first
            Span<Vector2I> SPECIAL_ADJACENT_BUFFER = stackalloc Vector2I[8];
            Utils.GetAdjacent(posX, posY, SPECIAL_ADJACENT_BUFFER, 0);
            for (int i = 0; i < SPECIAL_ADJACENT_BUFFER.Length; i++)
            {
                // Out-of-bounds neighbours are skipped, so heat is only written for cells inside
                // the grid.
                if (field.Get(SPECIAL_ADJACENT_BUFFER[i]) != Materials.OUT_OF_BOUNDS)
                    field.SetHeatmap(SPECIAL_ADJACENT_BUFFER[i], 0);

            }
            
            TryConductSpecificPair(posX, posY, field, tick, Materials.COOLING_ELEMENT_OFF, 
                Materials.COOLING_ELEMENT);
            return base.Step(posX, posY, field, tick);
        }
    }
}
