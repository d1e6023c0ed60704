/*
 * Fed firefly driven by one percentage roll per step. Next to another fed firefly, a roll of 96 or
 * more makes it pregnant. If no neighbour is EMPTY it becomes DIRT. Otherwise, rolls of 64 or more
 * move it one cell in a direction picked by roll % 4, carrying its fed or pregnant state.
 */
using System;
using Godot;

namespace Atomcraft
{
    public class FireflyFedMaterial : BaseMaterial 
    {
        public FireflyFedMaterial(short materialIndex, MaterialType materialType) 
            : base(materialIndex, materialType) { }

        public override bool Step(int posX, int posY, SimField field, int tick)
        {
            // default: stay fed
            var ret = Materials.FIREFLY_FED;
            var r = RNG.RollPct(posX, posY, tick);
            
            Span<Vector2I> SPECIAL_ADJACENT_BUFFER = stackalloc Vector2I[8];
            Utils.GetAdjacent(posX, posY, SPECIAL_ADJACENT_BUFFER, 0);

            bool hasEmpty = true;
            foreach (Vector2I pos in SPECIAL_ADJACENT_BUFFER)
            {
                short id = field.Get(pos.X, pos.Y);
                
                // hasEmpty stays true only when no neighbour is EMPTY, and that case turns the
                // firefly into dirt below.
                if (id == Materials.EMPTY)
                    hasEmpty = false;
                
                if(id == Materials.FIREFLY_FED)
                {
                    // Reproduce
                    if(r < 96)
                        continue;
                        
                    field.Set(posX, posY, Materials.FIREFLY_PREGNANT);
                    ret = Materials.FIREFLY_PREGNANT;
                    continue;
                }
            }
            
            // Suicide :( 
            if (hasEmpty)
            {
                field.Set(posX, posY, Materials.DIRT);
                return true;
            }
            // Rolls under 64 leave the firefly in place and report false.
            if (r < 64)
                return false;

            
            // Move randomly
            Vector2I candidateMove;
            // Example: r = 70 gives 70 % 4 = 2, which is Down. r = 97 gives 1, which is Right,
            // after the firefly has already turned pregnant beside a fed firefly.
            switch (r % 4)
            {
                case 0: candidateMove = Vector2I.Up;break;
                case 1: candidateMove = Vector2I.Right;break;
                case 2: candidateMove = Vector2I.Down;break;
                case 3: candidateMove = Vector2I.Left;break;
                default: candidateMove = Godot.Vector2I.Zero;break;
            }
            var newPosition = new Vector2I(posX, posY) + candidateMove;
            if (field.Get(newPosition.X, newPosition.Y) == Materials.EMPTY)
            {
                field.Set(newPosition.X, newPosition.Y, ret);
                field.Set(posX, posY, Materials.EMPTY);
                return true;
            }
        
            // A blocked move still reports true.
            return true;
        }
    }

}
