/*
 * A fed mite wanders and digs. After the base step declines to act, it acts only on rolls of 120
 * or more, picking one of eight directions from the same roll. It moves into empty cells and eats
 * dirt, leaving loam where it stood. On loam it either moves on, leaving more loam, or, when loam
 * also lies behind it, splits into two hungry mites and leaves dirt.
 */
using Godot;

namespace Atomcraft;

public class MiteFedMaterial : BaseMaterial
{
    public MiteFedMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {

    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        if (base.Step(posX, posY, field, tick))
        {
            return true;
        }

        // One roll both gates the action and, through roll % 8, chooses its direction.
        int roll = RNG.RollPct(posX, posY, tick);

        // mites are slow so only act on high rolls
        const int rollThreshold = 120;
        if (roll < rollThreshold)
        {
            return false;
        }

        // only roll enough bits to cover 8 directions
        int dirIndex = roll % 8;

        // Indices run clockwise from Up, with y growing downward. For example, a roll of 125 gives
        // 125 % 8 = 5, which is down-left.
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

        short materialIndex = field.Get(target.X, target.Y);

        // The target is empty, so the mite moves there and vacates its old cell.
        if (materialIndex == -1)
        {
            field.Set(posX, posY, -1);
            field.Set(target.X, target.Y, Materials.MITE_FED);
            return true;
        }
        else if (materialIndex == Materials.DIRT)
        {
            // a feeding mite that eats dirt leaves loam behind
            field.Set(posX, posY, Materials.LOAM);
            // occasionally the feeding mite will get hungry immediately once on loam
            if (RNG.RollLowerThanChanceOutOf1024_TimeOnly(64, tick))
            {
                // The mite lands in the dirt's cell, either turning hungry with chance 64 out of
                // 1024 or staying fed.
                field.Set(target.X, target.Y, Materials.MITE_HUNGRY);
            }
            else
            {
                field.Set(target.X, target.Y, Materials.MITE_FED);
            }
            return true;
        }
        else if (materialIndex == Materials.LOAM)
        {
            //occasionally, a feeding mite that eats loam can create hungry mites
            Godot.Vector2I behind = new Vector2I(posX, posY) - dir;
            // The behind cell is the one opposite the move, at the current position minus dir.
            var loamBehindIndex = field.Get(behind.X, behind.Y);
            if (loamBehindIndex == Materials.LOAM)
            {
                // Two hungry mites replace the target loam and the behind loam, and the mite's own
                // cell becomes dirt.
                field.Set(target.X, target.Y, Materials.MITE_HUNGRY);
                field.Set(behind.X, behind.Y, Materials.MITE_HUNGRY);
                field.Set(posX, posY, Materials.DIRT);
            }
            else
            {
                // With no loam behind it, the mite simply moves into the loam and leaves loam
                // where it stood.
                field.Set(target.X, target.Y, Materials.MITE_FED);
                field.Set(posX, posY, Materials.LOAM);
            }
            return true;
        }

        // Any other target blocks the move, and the step reports no action.
        return false;
    }
}
