/*
 * A one-shot neutron gun. Each step it places a right-moving neutron in the cell to its right, but
 * only if that cell is empty (-1).
 */
using Godot;

namespace Atomcraft;

public class NeutronGunRightOnMaterial : StaticMaterial
{
    public NeutronGunRightOnMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {

    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        if (field.Get(posX + 1, posY) == -1)
        {
            field.Set(posX + 1, posY, Materials.NEUTRON_MOVING_RIGHT);
        }
        // The gun switches off and reports true even when a blocked cell stopped the shot.
        field.Set(posX, posY, Materials.NEUTRON_GUN_RIGHT_OFF);
        return true;
    }
}
