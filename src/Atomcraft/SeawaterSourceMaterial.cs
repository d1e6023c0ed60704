/*
 * Each step, this static source fills every orthogonal neighbour that reads -1 with SEAWATER and
 * leaves all other neighbours alone. It always returns true.
 */
using Godot;
using System.Runtime.CompilerServices;

namespace Atomcraft
{
    /// <summary>
    /// as the name suggests...
    /// </summary>
    public class SeawaterSourceMaterial : StaticMaterial
    {
        public SeawaterSourceMaterial(short materialIndex, MaterialType materialType) : base(
            materialIndex, materialType)
        { }

        public override bool Step(int posX, int posY, SimField field, int tick)
        {
           int leftX = posX - 1;
           int rightX = posX + 1;
           int upY = posY - 1;
           int downY = posY + 1;

           // Each side is tested separately, so up to four cells fill in one step. For example, -1
           // on the left and right with other materials above and below fills two cells. Diagonal
           // cells are never filled.
           if (field.Get(leftX, posY) == -1)
           {
               field.Set(leftX, posY, Materials.SEAWATER);
           }

           if (field.Get(rightX, posY) == -1)
           {
               field.Set(rightX, posY, Materials.SEAWATER);
           }

           if (field.Get(posX, upY) == -1)
           {
               field.Set(posX, upY, Materials.SEAWATER);
           }

           if (field.Get(posX, downY) == -1)
           {
               field.Set(posX, downY, Materials.SEAWATER);
           }

           return true;
        }
    }
}
