/*
 * A closed trapdoor that opens on interaction by becoming TRAPDOOR_OPEN and flagging the cell as
 * updated this tick.
 */
using Godot;

namespace Atomcraft 
{
    public class TrapdoorMaterial : StaticMaterial
    {
        public TrapdoorMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
        {
        }

        public override bool OnInteract(Vector2I pos, SimField field, int tick)
        {
            field.Set(pos, Materials.TRAPDOOR_OPEN);
            field.SetUpdatedWithinCurrentTick(pos);
            return true;
        }
    }
}
