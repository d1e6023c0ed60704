/*
 * A liquid explosive with its own fall order: straight down first, then the two diagonals, then
 * sideways, each pair tried in a randomly chosen order. Viscosity can hold it in place before it
 * spreads. After falling straight down into an empty cell above a solid or static material, it
 * ignites itself with a one-in-ten roll. An impact from a solid material also has a one-in-ten
 * chance of igniting the impact cell.
 */
using Godot;
using System;

namespace Atomcraft;

public class NitroglycerinMaterial : BaseMaterial
{
    /// <summary>
    /// Used as a divisor, so a roll ignites when roll % 10 == 0.
    /// </summary>
    private const int CHANCE_TO_EXPLODE_ON_IMPACT = 10;
    public NitroglycerinMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {

    }

    public override FallResult StepLiquid(int posX, int posY, SimField field, int tick)
    {
        if (TryShift(posX, posY, EightWayDirection.Down, field, tick))
        {
            // The drop only counts as a landing when the old cell is now empty. The cell checked
            // is two below the old position, which is directly under the new one. For example, a
            // drop from (4,10) to (4,11) checks (4,12).
            if (field.Get(posX, posY) == -1)
            {
                short below = field.Get(posX, posY + 2);
                if (below != -1)
                {
                    BaseMaterial? material = Utils.ToMaterial(below);
                    if (material != null)
                    {
                        if (material.State == MaterialState.Solid || material.State == MaterialState.Static)
                        {
                            // The roll is seeded at the new position, one row down.
                            int decision = RNG.Roll(posX, posY + 1, tick);
                            if ((decision % CHANCE_TO_EXPLODE_ON_IMPACT) == 0)
                            {
                                int posIndex1 = field.Index(posX, posY + 1);
                                // The nitroglycerin ignites its own new cell, not the surface it
                                // landed on.
                                TryIgnite(posIndex1, posX, posY + 1, field, tick);
                            }
                        }
                    }
                }
            }
            // FallResult.Down is returned whether or not ignition happened.
            return FallResult.Down;
        }

        // Viscosity - 1 is used as a bit mask. With a Viscosity of 4 the mask is 3, so the liquid
        // spreads only when the roll's low two bits are both zero; a Viscosity of 0 skips the
        // check.
        if (Viscosity > 0 && (RNG.Roll(posX, posY, tick) & (Viscosity - 1)) != 0)
        {
            return FallResult.None;
        }

        // Using tick + 1 gives a roll separate from the viscosity check. Bit 0 picks the diagonal
        // order and bit 1 the horizontal order. For example, 6 (binary 110) means left first
        // diagonally and right first horizontally.
        int decision2 = RNG.Roll(posX, posY, tick + 1);

        bool diagonalFirstLeft = ((decision2 & 1) == 0);
        bool horizontalFirstLeft = ((decision2 >>> 1) & 1) == 0;

        if (diagonalFirstLeft)
        {
            if (TryShift(posX, posY, EightWayDirection.DownLeft, field, tick))
            {
                return FallResult.DiagonalDown;
            }
            if (TryShift(posX, posY, EightWayDirection.DownRight, field, tick))
            {
                return FallResult.DiagonalDown;
            }
        }
        else
        {
            if (TryShift(posX, posY, EightWayDirection.DownRight, field, tick))
            {
                return FallResult.DiagonalDown;
            }
            if (TryShift(posX, posY, EightWayDirection.DownLeft, field, tick))
            {
                return FallResult.DiagonalDown;
            }
        }

        if (horizontalFirstLeft)
        {
            if (TryShift(posX, posY, EightWayDirection.Left, field, tick))
            {
                return FallResult.LeftRight;
            }
            if (TryShift(posX, posY, EightWayDirection.Right, field, tick))
            {
                return FallResult.LeftRight;
            }
        }
        else
        {
            if (TryShift(posX, posY, EightWayDirection.Right, field, tick))
            {
                return FallResult.LeftRight;
            }
            if (TryShift(posX, posY, EightWayDirection.Left, field, tick))
            {
                return FallResult.LeftRight;
            }
        }

        // The liquid stays put only when down, both diagonals and both sides are all blocked.
        return FallResult.None;
    }

    /// <summary>
    /// posX/posY is the impacting cell. Only a Solid impacter can trigger ignition, at the impact
    /// position, and true is returned only when ignition is attempted.
    /// </summary>
    public override bool OnImpact(int posX, int posY, int impactPosX, int impactPosY, SimField field, int tick)
    {
        if (field.Get(posX, posY) != -1)
        {
            BaseMaterial? material = Utils.ToMaterial(field.Get(posX, posY));
            if (material != null)
            {
                if (material.State == MaterialState.Solid)
                {
                    int decision = RNG.Roll(posX, posY + 1, tick);
                    if ((decision % CHANCE_TO_EXPLODE_ON_IMPACT) == 0)
                    {
                        int impIndex = field.Index(impactPosX, impactPosY);
                        TryIgnite(impIndex, impactPosX, impactPosY, field, tick);
                        return true;
                    }
                }
            }
        }
        return false;
    }
}
