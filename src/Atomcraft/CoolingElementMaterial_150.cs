/*
 * Cooler capped at 150. Each step, any in-bounds neighbour from GetAdjacent that is hotter than
 * 150 is lowered to exactly 150, and cooler cells are left alone. The same TryConductSpecificPair
 * call and base step as the plain cooling element follow.
 */
using System;
using Godot;

namespace Atomcraft
{
    public class CoolingElementMaterial_150 : StaticMaterial 
    {
        public CoolingElementMaterial_150(short materialIndex, MaterialType materialType) 
            : base(materialIndex, materialType) { }

        public override bool Step(int posX, int posY, SimField field, int tick)
        {
            // check special adjacents first
            Span<Vector2I> SPECIAL_ADJACENT_BUFFER = stackalloc Vector2I[8];
            Utils.GetAdjacent(posX, posY, SPECIAL_ADJACENT_BUFFER, 0);
            for (int i = 0; i < SPECIAL_ADJACENT_BUFFER.Length; i++)
            {
                // Example: a neighbour at 400 drops to 150, while one at 150 or 90 is unchanged.
                if (field.Get(SPECIAL_ADJACENT_BUFFER[i]) != Materials.OUT_OF_BOUNDS 
                    && field.GetHeatmap(SPECIAL_ADJACENT_BUFFER[i]) > 150)
                    field.SetHeatmap(SPECIAL_ADJACENT_BUFFER[i], 150);
            }
            
            TryConductSpecificPair(posX, posY, field, tick, Materials.COOLING_ELEMENT_OFF, 
                Materials.COOLING_ELEMENT);
            return base.Step(posX, posY, field, tick);
        }
    }
}
