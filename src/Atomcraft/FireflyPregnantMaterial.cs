/*
 * Moves a pregnant firefly. It may lay an egg in the empty cell below and revert to the hungry
 * variant, and in the same step it may also age, idle or move.
 */
using System.Runtime.CompilerServices;
using MessagePack;
using Godot;

namespace Atomcraft;

public class FireflyPregnantMaterial : BaseMaterial
{
    public FireflyPregnantMaterial(short materialIndex, MaterialType materialType)
        : base(materialIndex, materialType)
    {

    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        int roll;
        short heldVariant = Materials.FIREFLY_PREGNANT;

        // Laying needs a roll of 124 or more and VOID directly below. heldVariant is updated so
        // that a move later in this step writes the hungry variant, not the pregnant one.
        if (RNG.RollPct(posX, posY, tick) >= 124)
        {
            Vector2I belowPos = new Vector2I(posX, posY) + Vector2I.Down;
            short below = field.Get(belowPos.X, belowPos.Y);
            if (below == Materials.VOID)
            {
                field.Set(belowPos.X, belowPos.Y,
                          Materials.FIREFLY_EGG);
                field.Set(posX, posY, Materials.FIREFLY_HUNGRY);
                heldVariant = Materials.FIREFLY_HUNGRY;
            }
        }

        roll = RNG.RollPct(posX, posY, tick);
        // The exact value 4 must be tested before the idle check, because 4 is also below 64 and
        // would otherwise only idle.
        if (roll == 4)
        {
            field.Set(posX, posY, Materials.FIREFLY_OLD);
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
