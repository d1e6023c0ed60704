/*
 * Each step, this static sensor scans its eight surrounding cells. If any of them holds a material
 * whose State is not Static, it switches the first neighbour that has a TurnsOnInto value. If none
 * does, it switches the first neighbour that has a TurnsOffInto value. At most one neighbour
 * changes per step, and the base static step then runs.
 */
using Godot;
using System;

namespace Atomcraft
{
    public class SensorMaterial : StaticMaterial
    {
        public SensorMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
        {
        }

        public override bool Step(int posX, int posY, SimField field, int tick)
        {
            // The eight neighbour positions live in a stack buffer that GetAdjacent fills, so no
            // array is allocated per step.
            Span<Vector2I> positions = stackalloc Vector2I[8];
            Utils.GetAdjacent(posX, posY, positions);

            bool foundAdjacentMobileMaterial = false;
            foreach (var pos in positions)
            {
                short matIdAtPos = field.Get(pos);
                // Negative ids are skipped before lookup, and the null check also guards materials
                // that are not found.
                if (matIdAtPos >= 0)
                {
                    var matAtPos = Utils.ToMaterial(matIdAtPos);
                    if (matAtPos != null && matAtPos.State != MaterialState.Static)
                    {
                        foundAdjacentMobileMaterial = true;
                        break;
                    }
                }
            }

            // The first loop only decides the mode. The second and third loops re-read the cells
            // and stop at the first neighbour that can switch, so with two switchable neighbours
            // only the earlier one in GetAdjacent order changes this step.
            if (foundAdjacentMobileMaterial)
            {
                foreach (var pos in positions)
                {
                    short matIdAtPos = field.Get(pos);
                    if (matIdAtPos != Materials.EMPTY)
                    {
                        var matAtPos = Utils.ToMaterial(matIdAtPos);
                        if (matAtPos != null && matAtPos.TurnsOnInto.HasValue)
                        {
                            field.Set(pos, matAtPos.TurnsOnInto.Value);
                            // The switched cell is flagged as updated this tick, so tick-aware
                            // handlers can tell it already changed.
                            field.SetUpdatedWithinCurrentTick(pos);
                            break;
                        }
                    }
                }
            }
            else
            {
                // With no moving material nearby, the off form is applied to one neighbour that
                // defines TurnsOffInto.
                foreach (var pos in positions)
                {
                    short matIdAtPos = field.Get(pos);
                    if (matIdAtPos != Materials.EMPTY)
                    {
                        var matAtPos = Utils.ToMaterial(matIdAtPos);
                        if (matAtPos != null && matAtPos.TurnsOffInto.HasValue)
                        {
                            field.Set(pos, matAtPos.TurnsOffInto.Value);
                            field.SetUpdatedWithinCurrentTick(pos);
                            break;
                        }
                    }
                }
            }

            return base.Step(posX, posY, field, tick);
        }
    }
}
