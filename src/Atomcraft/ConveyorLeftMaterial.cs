/*
 * Leftward belt. Each step it pulls material from the right and upper-right onto the cell above
 * the belt, then pushes that cell toward the upper-left. It then calls TryConductSpecificPair with
 * CONVEYOR_LEFT_OFF and CONVEYOR_LEFT.
 */
using Godot;

namespace Atomcraft
{
    public class ConveyorLeftMaterial : ConveyorMaterial
    {
        public ConveyorLeftMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType) { }

        public override bool Step(int posX, int posY, SimField field, int tick) 
        {
            int _bufferATargetPosX = posX + 1;
            int _bufferATargetPosY = posY;

            int _bufferBSourcePosX = posX;
            int _bufferBSourcePosY = posY - 1;

            int _bufferCTargetPosX = posX + 1;
            int _bufferCTargetPosY = posY - 1;
            
            int _bufferDSourcePosX = posX - 1;
            int _bufferDSourcePosY = posY - 1;
            

            // Sourced from bottom, or diagonal
            TryConvey(_bufferATargetPosX,_bufferATargetPosY, _bufferBSourcePosX,_bufferBSourcePosY, field, tick);
            TryConvey(_bufferCTargetPosX, _bufferCTargetPosY, _bufferBSourcePosX,_bufferBSourcePosY, field, tick);
            
            // A cell filled by the first two calls is flagged as updated, so TryConvey refuses it
            // as a source here. It can only leave the belt top in a later tick.
            TryConvey(_bufferBSourcePosX ,_bufferBSourcePosY, _bufferDSourcePosX,_bufferDSourcePosY, field, tick);
    
            
            // Handle activate & deactivate
            TryConductSpecificPair(posX, posY, field, tick, Materials.CONVEYOR_LEFT_OFF, Materials.CONVEYOR_LEFT);
            // Returns true whether or not anything moved.
            return true;
        }
    }
}
