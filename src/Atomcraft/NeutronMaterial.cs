/*
 * A neutron travels one cell per step in its Direction. It shifts into empty or unknown cells and
 * vanishes if that shift fails. Striking an ignitable material ignites it and the neutron
 * vanishes, and striking a material that plasma cannot cut simply removes the neutron. Any other
 * material is erased, and the neutron then tries to move into the freed cell.
 */
using Godot;

namespace Atomcraft;

public class NeutronMaterial : BaseMaterial
{
    public NeutronMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {

    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        // Flat indices are computed once and reused by the index-based Set calls below.
        int currentPos = field.Index(posX, posY);

        Utils.GetDirectionOffset(Direction, out int dx, out int dy);
        int posNewX = posX + dx;
        int posNewY = posY + dy;

        int newPos = field.Index(posNewX, posNewY);
        short contactedMaterialIndex = field.Get(posNewX, posNewY);

        // Any negative id is treated as empty, so the neutron just tries to move.
        if (contactedMaterialIndex < 0)
        {
            bool stepResult = TryShift(posX, posY, Direction, field, tick);
            if (!stepResult)
            {
                field.Set(currentPos, (short)-1);
            }
            return stepResult;
        }

        BaseMaterial material = Utils.ToMaterial(contactedMaterialIndex);
        if (material == null)
        {
            bool stepResult = TryShift(posX, posY, Direction, field, tick);
            if (!stepResult)
            {
                field.Set(currentPos, (short)-1);
            }
            return stepResult;
        }

        // Ignition is checked before cuttability, so an ignitable material is never erased by the
        // neutron.
        if (material.Ignition != null)
        {
            TryIgnite(newPos, posNewX, posNewY, field, tick);
            field.Set(currentPos, (short)-1);
            return true;
        }

        if (!material.CanBeCutByPlasma)
        {
            field.Set(currentPos, (short)-1);
            return true;
        }

        // The struck cell is cleared first, so the following TryShift can move into it. This lets
        // a neutron bore through cuttable materials one cell per step.
        field.Set(newPos, (short)-1);
        return TryShift(posX, posY, Direction, field, tick);
    }
}
