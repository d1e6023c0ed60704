/*
 * A static dispenser whose left and right neighbours choose what it emits. A neighbour qualifies
 * when its material is not Static and Game.LocalSpaceship contains it. Step picks the qualifying
 * side, alternating between the two by tick parity when both qualify. TryOutputMaterial then
 * places one unit in the first EMPTY adjacent cell, searching in an order that depends on whether
 * the material is a gas, and removes one unit from the ship. Nothing is emitted when both sides
 * are EMPTY, no side qualifies or no adjacent cell is EMPTY.
 */
using System;
using Godot;
using System.Collections.Generic;

namespace Atomcraft
{
    public class ShipOutputActiveMaterial : StaticMaterial
    {
        public ShipOutputActiveMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
        {
        }

        /// <summary>
        /// Returns true only when a cell was filled. The ship loses exactly one unit, right after
        /// that Set, and at most once per call.
        /// </summary>
        private bool TryOutputMaterial(short materialTypeId, MaterialState materialState, int posX, int posY, SimField field, int tick)
        {
            // prefer spawning liquids/solids below and to the sides
            // prefer spawning gases above and to the sides
            // sides have same priority
            Span<Vector2I> positions = stackalloc Vector2I[8];
            // Gases walk the eight positions forwards and other states walk them backwards, so the
            // two cases search the same neighbours in opposite orders.
            Utils.GetAdjacent(posX, posY, positions);
            if (materialState == MaterialState.Gas)
            {
                foreach (var pos in positions)
                {
                    var info = field.Get(pos);
                    // Positions reading -2 are skipped. Only exactly EMPTY cells receive output,
                    // so any other material there blocks that position.
                    if (info == -2)
                    {
                        continue;
                    }
                    if (info == Materials.EMPTY)
                    {
                        field.Set(pos, materialTypeId);                        
                        Game.LocalSpaceship.Remove(materialTypeId, 1);
                        return true;
                    }
                }
            }
            else
            {
                // Runs from index 7 down to 0, the reverse of the gas search.
                for (int i = positions.Length - 1; i >= 0; i--)
                {
                    var pos = positions[i];
                    var info = field.Get(pos);
                    if (info == -2)
                    {
                        continue;
                    }
                    if (info == Materials.EMPTY)
                    {
                        field.Set(pos, materialTypeId);                        
                        Game.LocalSpaceship.Remove(materialTypeId, 1);
                        return true;
                    }
                }
            }
            return false;
        }
        
        public override bool Step(int posX, int posY, SimField field, int tick)
        {
            short matIdLeft = field.Get(posX - 1, posY);
            short matIdRight = field.Get(posX + 1, posY);

            // When both sides are EMPTY, this early exit avoids the material lookups and inventory
            // checks below.
            if (matIdLeft == Materials.EMPTY && matIdRight == Materials.EMPTY)
            {
                return false;
            }

            // A null lookup counts as not qualifying in the checks below.
            BaseMaterial baseMatLeft = Utils.ToMaterial(matIdLeft);
            BaseMaterial baseMatRight = Utils.ToMaterial(matIdRight);

            // A static neighbour never selects output, so walls beside the dispenser do not drain
            // the ship.
            bool outputMatLeft = baseMatLeft != null &&
                                 baseMatLeft.State != MaterialState.Static &&
                                 Game.LocalSpaceship.Contains(matIdLeft);
            bool outputMatRight = baseMatRight != null &&
                                  baseMatRight.State != MaterialState.Static &&
                                  Game.LocalSpaceship.Contains(matIdRight);
            
            // nothing to output here
            if (!outputMatLeft && !outputMatRight)
            {
                return false;
            }

            if (outputMatLeft && outputMatRight)
            {
                // alternate between both sides
                var touchedMatId = (tick % 2 == 0 ? matIdLeft : matIdRight);
                var touchedState = (tick % 2 == 0 ? baseMatLeft.State : baseMatRight.State);
                return TryOutputMaterial(touchedMatId, touchedState, posX, posY, field, tick);
            }

            if (outputMatLeft)
            {
                // Only one side qualifies, so its material and state are used directly.
                return TryOutputMaterial(matIdLeft, baseMatLeft.State, posX, posY, field, tick);
            }

            if (outputMatRight)
            {
                return TryOutputMaterial(matIdRight, baseMatRight.State, posX, posY, field, tick);
            }

            return false;
        }
    }
}
