/*
 * Rightward belt that mirrors the left belt. Material from the left and upper-left is pulled onto
 * the cell above, that cell is pushed toward the upper-right, and TryConductSpecificPair with
 * CONVEYOR_RIGHT_OFF and CONVEYOR_RIGHT runs last.
 */
using Godot;

namespace Atomcraft
{
    public class ConveyorRightMaterial : ConveyorMaterial
    {
        public ConveyorRightMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType) { }
        public override bool Step(int posX, int posY, SimField field, int tick) 
        {
            int _bufferATargetPosX = posX;
            int _bufferATargetPosY = posY - 1;

            int _bufferBSourcePosX = posX - 1;
            int _bufferBSourcePosY = posY;
    
            int _bufferCSourcePosX = posX - 1;
            int _bufferCSourcePosY = posY - 1;
            
            int _bufferDTargetPosX = posX + 1;
            int _bufferDTargetPosY = posY - 1;
            

            // Sourced from bottom, or diagonal
            TryConvey(_bufferBSourcePosX,_bufferBSourcePosY, _bufferATargetPosX,_bufferATargetPosY, field, tick);
            TryConvey(_bufferCSourcePosX, _bufferCSourcePosY, _bufferATargetPosX,_bufferATargetPosY, field, tick);
            
            // If the first two calls just filled the cell above, its updated flag makes this push
            // fail until a later tick.
            TryConvey(_bufferATargetPosX ,_bufferATargetPosY, _bufferDTargetPosX,_bufferDTargetPosY, field, tick);
            
            TryConductSpecificPair(posX, posY, field, tick, Materials.CONVEYOR_RIGHT_OFF, Materials.CONVEYOR_RIGHT);
            
            return true;
        }
    }
    
}
