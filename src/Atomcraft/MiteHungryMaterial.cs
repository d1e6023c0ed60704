/*
 * A hungry mite shares the fed mite's gate and direction choice: it acts only on rolls of 120 or
 * more, and the direction comes from roll % 8. It moves into empty cells and swaps places with
 * dirt or loam, staying hungry. Moving onto one of six food materials consumes the food and turns
 * the mite into a fed mite.
 */
using Godot;

namespace Atomcraft;

public class MiteHungryMaterial : BaseMaterial
{
    public MiteHungryMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {

    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        if (base.Step(posX, posY, field, tick))
        {
            return true;
        }

        // As with fed mites, one roll decides both whether to act and which way to move.
        int roll = RNG.RollPct(posX, posY, tick);

        // mites are slow so only act on high rolls
        const int rollThreshold = 120;
        if (roll < rollThreshold)
        {
            return false;
        }

        // only roll enough bits to cover 8 directions
        int dirIndex = roll % 8;

        // For example, a roll of 130 gives 130 % 8 = 2, so the mite moves right.
        Vector2I dir = dirIndex switch
        {
            0 => Vector2I.Up,
            1 => Vector2I.Up + Vector2I.Right,
            2 => Vector2I.Right,
            3 => Vector2I.Down + Vector2I.Right,
            4 => Vector2I.Down,
            5 => Vector2I.Down + Vector2I.Left,
            6 => Vector2I.Left,
            7 => Vector2I.Up + Vector2I.Left,
            _ => Vector2I.Zero,
        };

        Vector2I target = new Vector2I(posX, posY) + dir;

        short contactedMaterialTypeId = field.Get(target.X, target.Y);

        // A local function over the captured target id, checked only after the empty and soil
        // cases.
        bool IsMiteFood()
        {
            // The ids are set at load time, so they can't be case labels.
            return contactedMaterialTypeId == Materials.FLOUR
                || contactedMaterialTypeId == Materials.SUGAR
                || contactedMaterialTypeId == Materials.GRASS_ROOTS
                || contactedMaterialTypeId == Materials.GRASS2_ROOTS
                || contactedMaterialTypeId == Materials.WHEAT_GRAIN
                || contactedMaterialTypeId == Materials.SUGAR_CANE;
        }

        // The mite moves into the empty target, leaving -1 behind.
        if (contactedMaterialTypeId == -1)
        {
            // trade places
            field.Set(posX, posY, (short)-1);
            field.Set(target.X, target.Y, Materials.MITE_HUNGRY);
            return true;
        }
        else if (contactedMaterialTypeId == Materials.DIRT || contactedMaterialTypeId == Materials.LOAM)
        {
            // trade places
            field.Set(posX, posY, contactedMaterialTypeId);
            // Soil is swapped rather than consumed, so the dirt or loam survives in the mite's old
            // cell.
            field.Set(target.X, target.Y, Materials.MITE_HUNGRY);
            return true;
        }
        else if (IsMiteFood())
        {
            // trade places
            field.Set(posX, posY, (short)-1);
            // The food is consumed: the old cell empties and the fed mite takes the food's cell.
            field.Set(target.X, target.Y, Materials.MITE_FED);
            return true;
        }

        // the rest do nothing
        return false;
    }
}
