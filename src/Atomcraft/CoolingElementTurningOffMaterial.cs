/*
 * Transitional cooling element that stays in this state while TryConductSpecificPair succeeds for
 * COOLING_ELEMENT. Once that call fails, the cell becomes COOLING_ELEMENT_OFF and is flagged as
 * updated within the tick.
 */
using Godot;

namespace Atomcraft
{
    public class CoolingElementTurningOffMaterial : StaticMaterial
    {
        public CoolingElementTurningOffMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
        { }
    
        public override bool Step(int posX, int posY, SimField field, int tick)
        {
            if (!TryConductSpecificPair(posX, posY, field, tick, Materials.COOLING_ELEMENT, 
                    Materials.COOLING_ELEMENT_TURNING_OFF))
            {
                // No more neighbor is powered, it's time to off!
                field.Set(posX, posY, Materials.COOLING_ELEMENT_OFF);
                field.SetUpdatedWithinCurrentTick(posX, posY);
            }
            
            // base.Step runs in both cases.
            return base.Step(posX, posY, field, tick);
        }
    }
}
