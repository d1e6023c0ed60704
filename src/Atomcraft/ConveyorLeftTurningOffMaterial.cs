/*
 * Transitional left belt that stays in this state while TryConductSpecificPair succeeds for
 * CONVEYOR_LEFT. Once that call fails, the cell becomes CONVEYOR_LEFT_OFF and is flagged as
 * updated within the tick.
 */
using Godot;

namespace Atomcraft
{
    public class ConveyorLeftTurningOffMaterial : ConveyorMaterial
    {
        public ConveyorLeftTurningOffMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType) { }
        public override bool Step(int posX, int posY, SimField field, int tick) 
        {
            if (!TryConductSpecificPair(posX, posY, field, tick, Materials.CONVEYOR_LEFT, 
                    Materials.CONVEYOR_LEFT_TURNING_OFF))
            {
                // No more neighbor is powered, it's time to off!
                field.Set(posX, posY, Materials.CONVEYOR_LEFT_OFF);
                field.SetUpdatedWithinCurrentTick(posX, posY);
            }
            
            // base.Step runs in both cases.
            return base.Step(posX, posY, field, tick);
        }
    }
}
