/*
 * Falling egg that moves like a granular solid: straight down if it can, else diagonally, else
 * sideways, with random tie-breaks from RNG.Roll. Landing on a solid or static cell, or being
 * struck by a solid, can break it on a one-in-thirty roll. Breaking turns the egg into EGG_SHELL
 * and spills EGG_YOLK into the first empty neighbour. The soft ground types listed in
 * IsMaterialSoft never break it on landing.
 */
using System;
using System.Runtime.Intrinsics;
using Godot;

namespace Atomcraft
{
    public class ChickenEggMaterial : BaseMaterial
    {
        private const int CHANCE_TO_BREAK_ON_IMPACT = 30;     // 1 in 30 chance    
        public ChickenEggMaterial(short materialIndex, MaterialType materialType) 
            : base(materialIndex, materialType) { }
        /// <summary>
        /// Breaks the egg at (posX, posY) only if some neighbour is EMPTY. The first such neighbour
        /// in GetAdjacent order gets EGG_YOLK and the egg cell becomes EGG_SHELL; with no empty
        /// neighbour nothing changes.
        /// </summary>
        public void TryBreak(int posX, int posY, SimField field, int tick)
        {
            Span<Vector2I> SPECIAL_ADJACENT_BUFFER = stackalloc Vector2I[8];
            Utils.GetAdjacent(posX, posY, SPECIAL_ADJACENT_BUFFER, 0);
            foreach (var s in SPECIAL_ADJACENT_BUFFER)
            {
                short sAdjTypeId = field.Get(s.X, s.Y);
                if (sAdjTypeId == Materials.EMPTY)
                {
                    field.Set(s.X, s.Y, Materials.EGG_YOLK);
                    field.Set(posX, posY, Materials.EGG_SHELL);
                    return;
                }
            }
        }

        /// <summary>
        /// The ground types listed here cushion a landing, so an egg coming to rest on them is
        /// never rolled for breakage.
        /// </summary>
        private bool IsMaterialSoft(short belowMaterialTypeId)
        {
            if (belowMaterialTypeId == Materials.DIRT)
                return true;
            if (belowMaterialTypeId == Materials.SAND)
                return true;
            if (belowMaterialTypeId == Materials.LOAM)
                return true;
            if (belowMaterialTypeId == Materials.GRASS)
                return true;
            if (belowMaterialTypeId == Materials.GRASS2)
                return true;
            if (belowMaterialTypeId == Materials.GRASS_ROOTS)
                return true;
            if (belowMaterialTypeId == Materials.GRASS2_ROOTS)
                return true;
            if (belowMaterialTypeId == Materials.GRASS_CUT)
                return true;
            
            return false;
        }

        public override FallResult StepSolid(int posX, int posY, SimField field, int tick)
        {
            if (TryShift(posX, posY, EightWayDirection.Down, field, tick)) 
            {
                // CHECK IF SHIFTING FROM BELOW WAS ACHIEVED, POSITION WILL CHANGE TO BELOW
    
                if (field.Get(posX, posY) == Materials.EMPTY) 
                {
                    short belowMaterialTypeId = field.Get(posX, posY + 2);
                    if (belowMaterialTypeId != Materials.EMPTY)
                    {
                        
                        if (IsMaterialSoft(belowMaterialTypeId))
                        {
                            // Egg was successfully shifted down - no breakage
                            return FallResult.Down;
                        }
                        else
                        {
                            BaseMaterial? belowMat = Utils.ToMaterial(belowMaterialTypeId);
                            if (belowMat is not null)
                            {
                                if (belowMat.State == MaterialState.Solid ||
                                    belowMat.State == MaterialState.Static)
                                {
                                    // The roll is keyed on the egg's new cell and the tick. A roll
                                    // of 60 gives 60 % 30 == 0 and the egg breaks there, while 61
                                    // does not.
                                    var tickRng = RNG.Roll(posX, posY + 1, tick);
                                    if (tickRng % CHANCE_TO_BREAK_ON_IMPACT == 0)
                                        TryBreak(posX, posY + 1, field, tick);
                                }
                            }
                        }
                    }
                }
                // A successful downward shift reports Down whether or not the egg broke.
                return FallResult.Down;
            }

            // Bit 0 of the roll orders the diagonal attempts and bit 1 orders the sideways ones.
            // For example, rng = 6 (binary 110) tries DownLeft first, then Right before Left.
            var rng = RNG.Roll(posX, posY, tick);
            bool preferLeft = (rng & 1) == 0;
            // Try down-diagonal (still a fall)
            bool preferDiagonalDown = ((rng >>> 1) & 1) == 0;

            if (preferLeft)
            {
                if (TryShift(posX, posY, EightWayDirection.DownLeft, field, tick)) return FallResult.DiagonalDown;
                if (TryShift(posX, posY, EightWayDirection.DownRight, field, tick)) return FallResult.DiagonalDown;
            }
            else
            {
                if (TryShift(posX, posY, EightWayDirection.DownRight, field, tick)) return FallResult.DiagonalDown;
                if (TryShift(posX, posY, EightWayDirection.DownLeft, field, tick)) return FallResult.DiagonalDown;
            }

            // Resolve Left-Right with top priority
            if (preferDiagonalDown)
            {
                if (TryShift(posX, posY, EightWayDirection.Left, field, tick)) return FallResult.LeftRight;
                if (TryShift(posX, posY, EightWayDirection.Right, field, tick)) return FallResult.LeftRight;
            }
            else
            {
                if (TryShift(posX, posY, EightWayDirection.Right, field, tick)) return FallResult.LeftRight;
                if (TryShift(posX, posY, EightWayDirection.Left, field, tick)) return FallResult.LeftRight;
            }
           
            
            // None means all five shifts failed and the egg stays in place.
            return FallResult.None;
        }
        public override bool OnImpact(int posX, int posY, int impactPosX, int impactPosY, SimField field, int tick)
        {
            // Only a solid cell at (posX, posY) can break the egg at the impact position; static
            // cells do not qualify here, unlike in StepSolid. A break reports true even if
            // TryBreak found no empty neighbour.
            if (field.Get(posX, posY) != Materials.EMPTY)
            {
                BaseMaterial? belowMat = Utils.ToMaterial(field.Get(posX, posY));
                if (belowMat is not null)
                {
                    if (belowMat.State == MaterialState.Solid)
                    {
                        var rngImpact = RNG.Roll(posX, posY + 1, tick);
                        if (rngImpact % CHANCE_TO_BREAK_ON_IMPACT == 0)
                        {
                            TryBreak(impactPosX, impactPosY, field, tick);
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
