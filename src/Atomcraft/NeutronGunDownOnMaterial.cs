/*
 * A one-shot neutron gun. Each step it places a downward-moving neutron in the cell below, but
 * only if that cell is empty (-1).
 */
using Godot;

namespace Atomcraft;

public class NeutronGunDownOnMaterial : StaticMaterial
{
    public NeutronGunDownOnMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {

    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        if (field.Get(posX, posY + 1) == -1)
        {
            field.Set(posX, posY + 1, Materials.NEUTRON_MOVING_DOWN);
        }
        // The gun switches off and reports true even when a blocked cell stopped the shot.
        field.Set(posX, posY, Materials.NEUTRON_GUN_DOWN_OFF);
        return true;
    }
}
