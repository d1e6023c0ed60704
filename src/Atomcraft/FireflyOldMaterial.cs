/*
 * Ages an old firefly. Each step a single roll turns it to dirt, leaves it idle, or tries to move
 * it one cell into empty space.
 */
using System.Runtime.CompilerServices;
using MessagePack;
using Godot;

namespace Atomcraft;

public class FireflyOldMaterial : BaseMaterial
{
    public FireflyOldMaterial(short materialIndex, MaterialType materialType)
        : base(materialIndex, materialType)
    {

    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        short heldVariant = Materials.FIREFLY_OLD;
        int roll = RNG.RollPct(posX, posY, tick);

        // Rolls of 96 or more turn it to dirt, rolls below 64 leave it idle, and 64 to 95 pick a
        // direction; for example, 65 % 4 is 1, so it moves right.
        if (roll >= 96)
        {
            field.Set(posX, posY, Materials.DIRT);
            return true;
        }

        if (roll < 64)
        {
            return false;
        }

        Vector2I direction = (roll % 4) switch
        {
            0 => Vector2I.Up,
            1 => Vector2I.Right,
            2 => Vector2I.Down,
            3 => Vector2I.Left,
            _ => Vector2I.Zero,
        };

        Vector2I targetPos = new Vector2I(posX, posY) + direction;
        short targetMaterial = field.Get(targetPos.X, targetPos.Y);
        if (targetMaterial == Materials.VOID)
        {
            field.Set(targetPos.X, targetPos.Y, heldVariant);
            field.Set(posX, posY, Materials.VOID);
            return true;
        }

        return true;
    }
}
