/*
 * Moves a bullet one cell per step along its Direction and resolves what lies ahead. Empty space
 * is travelled through. Hard or unshiftable obstacles turn the bullet into STEEL. Mineable cells
 * are cut, with the bullet taking their place.
 */
using Godot;

namespace Atomcraft
{
    public class BulletMaterial : BaseMaterial
    {
        public BulletMaterial(short materialIndex, MaterialType materialType) 
            : base(materialIndex, materialType) { }

        public override bool Step(int posX, int posY, SimField field, int tick)
        {
            short selfType = field.Get(posX, posY);

            Utils.GetDirectionOffset(Direction, out int dx, out int dy);
            int frontX = posX + dx, frontY = posY + dy;
            
            short targetType = field.Get(frontX, frontY);

            // With an empty or out-of-bounds cell ahead, the bullet tries to advance. If the shift
            // fails it simply disappears and false is returned.
            if (targetType == Materials.EMPTY || 
                targetType == Materials.OUT_OF_BOUNDS)
            {
                bool shifted = TryShift(posX, posY, Direction, field, tick);
                if (!shifted) 
                    field.Set(posX, posY, Materials.EMPTY);
                return shifted;
            }

            var targetMat = Utils.ToMaterial(targetType);
            // Hardness above 1 stops the bullet at once, leaving a STEEL cell where it was.
            if (targetMat.Hardness > 1)
            {
                field.Set(posX, posY, Materials.STEEL);
                return true;
            }

            // Non-normal (static, moving, etc.)
            if (!BaseMaterial.IsNormal(targetType))
            {
                // stop or absorb
                bool shift = TryShift(posX, posY, Direction, field, tick);
                GD.Print($"FILTER: result={shift}, posX={posX}, posY={posY}, Direction={Direction}");
                if (!shift)
                    field.Set(posX, posY, Materials.STEEL);

                return true;
            }
            
            // Handle mineable Normal Material like sand, solid, dirt, air etc
            if (targetMat.MinesInto.HasValue)
            {
                // The bullet's old cell takes the MinesInto result and the bullet moves into the
                // cut cell. This path returns false even though the bullet moved.
                field.Set(posX, posY, targetMat.MinesInto.Value);
                field.Set(frontX, frontY, selfType);
                GD.Print($"BulletMaterial->Step: cut material at posX={frontX}, posY={frontY}, new material={targetMat.MinesInto.Value}");
                return false;
            }
            
            // Normal material below: shift it to the next air
            if (!TryShift(posX, posY, Direction, field, tick))
                field.Set(posX, posY, Materials.STEEL);

            return true;
        }
    }
}
