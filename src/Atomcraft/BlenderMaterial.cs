/*
 * Every fourth tick, stirs the movable cells around this static block: the contents of qualifying
 * neighbours, empty cells included, are shuffled among their own positions, and every one of those
 * positions is flagged as updated for the tick.
 */
using System;
using Godot;

namespace Atomcraft
{
    public class BlenderMaterial : StaticMaterial {
        /// <summary>
        /// Blending runs only when tick is divisible by this value, so on ticks 0, 4, 8 and so on.
        /// </summary>
        private const int BLENDER_TICK_INTERVAL = 4;

        public BlenderMaterial(short materialIndex, MaterialType materialType)
            : base(materialIndex, materialType) { }

        public override bool Step(int posX, int posY, SimField field, int tick)
        {
            if ((tick % BLENDER_TICK_INTERVAL) != 0) return false;

            Span<Vector2I> adjacentBuffer = stackalloc Vector2I[8];
            Utils.GetAdjacent(posX, posY, adjacentBuffer, 0);

            // collect valid materials
            Span<Vector2I> candidateBuffer = stackalloc Vector2I[8];
            Span<short> candidateMaterials = stackalloc short[8];

            int candidateCount = 0;
            int matCount = 0;

            // Out-of-bounds cells, non-normal non-empty cells and static cells are skipped. Empty
            // cells join the candidates so materials can move into them, but only non-empty ones
            // count toward matCount.
            for (int i = 0; i < adjacentBuffer.Length; i++)
            {
                Vector2I pos = adjacentBuffer[i];
                short neighbor = field.Get(pos);
                if (neighbor == Materials.OUT_OF_BOUNDS)
                    continue;

                if (!BaseMaterial.IsNormal(neighbor) && neighbor != Materials.EMPTY)
                    continue;

                if (Materials.IsStatic(neighbor))
                    continue;

                if (neighbor != Materials.EMPTY)
                    matCount++;

                candidateBuffer[candidateCount] = pos;
                candidateMaterials[candidateCount] = neighbor;
                candidateCount++;
            }


            // Example: sand, water, two empty cells and four static walls give four candidates and
            // matCount 2, so the two materials are spread over those four positions.
            if (matCount == 0)
                return false; // nothing to Step

            // slice to valid candidates only
            var validPositions = candidateBuffer[..candidateCount];
            var validMaterials = candidateMaterials[..candidateCount];

            // shuffle material values
            Utils.Shuffle(validMaterials, tick);

            // reassign shuffled materials back to original valid positions
            for (int i = 0; i < candidateCount; i++)
            {
                Vector2I pos = validPositions[i];
                short shuffledMaterial = validMaterials[i];
                field.Set(pos, shuffledMaterial);
            }

            // set all candidate cells to updated
            for (int i = 0; i < candidateCount; i++)
                field.SetUpdatedWithinCurrentTick(candidateBuffer[i]);

            // Reports false in every case, including after a shuffle.
            return false;
        }
    }
}
