using System;
using Godot;
using System.Linq;

namespace Atomcraft
{
    /// <summary>
    /// the basic material for slimes
    /// when a group of pixels of a slime combine to 44 pixels, they turn into a slime npc
    /// we have 6 colored slimes, with names implying their colors
    /// </summary>
    public class SlimeMaterial : BaseMaterial
    {
        /// <summary>
        /// Upper bound on spiral steps, so one search visits at most 199 cells.
        /// </summary>
        private const int MAX_SPIRAL_SIZE = 200;
        public const int REQUIRED_SLIME_COUNT = 44;
        /// <summary>
        /// Four times the normal count, and it also sets the capacity of the position buffer.
        /// </summary>
        public const int REQUIRED_SLIME_COUNT_BIG = 176;

        public SlimeMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
        {
        }

        /// passed an x,y position, returns a width x height grid
        /// of ints, where 0 is solid, >0 is distance to nearest solid
        public static int[,] ChebyshevDistanceTransform(int posX, int posY, int width, int height, SimField field)
        {
            // Sentinel for cells not yet reached. It stays in place when no solid exists in the
            // region.
            const int INF = 1000000;
            int[,] dist = new int[width, height];

            // init: solids = 0, else INF
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    short mat = field.Get(posX + x, posY + y);
                    if (mat != Materials.EMPTY)
                    {
                        BaseMaterial baseMat = Utils.ToMaterial(mat);
                        // Static and Solid cells act as walls. Liquids, gases and empty cells
                        // start at INF.
                        bool isSetAsSolid = baseMat.State == MaterialState.Static || baseMat.State == MaterialState.Solid;
                        dist[x, y] = isSetAsSolid ? 0 : INF;
                    }
                    else
                    {
                        dist[x, y] = INF;
                    }
                }
            }

            // forward refinement
            // Use grid-local loops 0..width-1, 0..height-1
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    if (dist[x, y] == 0) continue;
                    int m = dist[x, y];
                    if (y > 0)
                    {
                        m = Math.Min(m, dist[x, y - 1] + 1);
                        if (x > 0) m = Math.Min(m, dist[x - 1, y - 1] + 1);
                        if (x + 1 < width) m = Math.Min(m, dist[x + 1, y - 1] + 1);
                    }
                    if (x > 0) m = Math.Min(m, dist[x - 1, y] + 1);
                    dist[x, y] = m;
                }
            }

            // backward refinement
            for (int y = height - 1; y >= 0; y--)
            {
                for (int x = width - 1; x >= 0; x--)
                {
                    if (dist[x, y] == 0) continue;
                    int m = dist[x, y];
                    if (y + 1 < height)
                    {
                        m = Math.Min(m, dist[x, y + 1] + 1);
                        if (x + 1 < width) m = Math.Min(m, dist[x + 1, y + 1] + 1);
                        if (x > 0) m = Math.Min(m, dist[x - 1, y + 1] + 1);
                    }
                    if (x + 1 < width) m = Math.Min(m, dist[x + 1, y] + 1);
                    dist[x, y] = m;
                }
            }

            return dist;
        }

        /// tries to move spawn position away from walls
        /// only moves inside square with size of maxShift
        /// returns false if no safe enough place found 
        public static bool TryFindSafeSpawnNear(Vector2I desired, int maxShift, int safetyRadius, int[,] dist, out Vector2I bestPos)
        {

            int w = dist.GetLength(0);
            int h = dist.GetLength(1);

            bool IsSafe(int hp, int id)
            {
                if (hp < 0 || id < 0 || hp >= w || id >= h)
                {
                    return false;
                }

                // A cell is safe when its distance to the nearest solid is at least safetyRadius.
                return dist[hp, id] >= safetyRadius;
            }

            // If the initial spawn point is safe - just return it
            bestPos = desired;
            if (IsSafe(desired.X, desired.Y))
            {
                return true;
            }

            // iterate in a square of size 1 and up until or maxShift
            // and try to find a potential spawn point
            // points are explored border by border from closest to furthest
            // unsafe candidates are immediately discarded
            // if we find some candidates in one shift cycle - then we return the best one from that cycle
            for (int shift = 1; shift <= maxShift; shift++)
            {
                // candidate from the current shift cycle
                bool anyCandidate = false;

                int bestDist = -1;
                Vector2I bestCand = desired;

                int xLeft = desired.X - shift;
                int xRight = desired.X + shift;
                int yTop = desired.Y - shift;
                int yBottom = desired.Y + shift;

                // top row
                for (int x = xLeft; x <= xRight; x++)
                {
                    int y = yTop;
                    if (IsSafe(x, y))
                    {
                        int dISave = dist[x, y];
                        // A strict comparison keeps the earliest cell among equal distances. Scan
                        // order is top row, bottom row, left column, right column.
                        if (dISave > bestDist)
                        {
                            bestDist = dISave;
                            bestCand = new Vector2I(x, y);
                            anyCandidate = true;
                        }
                    }
                }

                // bottom row
                for (int x = xLeft; x <= xRight; x++)
                {
                    int y = yBottom;
                    if (IsSafe(x, y))
                    {
                        int dISave = dist[x, y];
                        if (dISave > bestDist)
                        {
                            bestDist = dISave;
                            bestCand = new Vector2I(x, y);
                            anyCandidate = true;
                        }
                    }
                }

                // left column
                for (int y = yTop + 1; y <= yBottom - 1; y++)
                {
                    int x = xLeft;
                    if (IsSafe(x, y))
                    {
                        int dISave = dist[x, y];
                        if (dISave > bestDist)
                        {
                            bestDist = dISave;
                            bestCand = new Vector2I(x, y);
                            anyCandidate = true;
                        }
                    }
                }

                // right column
                for (int y = yTop + 1; y <= yBottom - 1; y++)
                {
                    int x = xRight;
                    if (IsSafe(x, y))
                    {
                        int dISave = dist[x, y];
                        if (dISave > bestDist)
                        {
                            bestDist = dISave;
                            bestCand = new Vector2I(x, y);
                            anyCandidate = true;
                        }
                    }
                }

                if (anyCandidate)
                {
                    bestPos = bestCand;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Spirals outward from the cell and collects same-colour slime pixels. At 44 pixels (176
        /// for a big green slime) it queues an NPC spawn and clears those pixels.
        /// </summary>
        public bool TrySpawn(int posX, int posY, SimField field)
        {
            // The buffer holds 176 entries; only green slime searches on past 44, for a big one.
            Span<Vector2I> sameTypeSlimes = stackalloc Vector2I[REQUIRED_SLIME_COUNT_BIG];
            int foundCount = 0;

            int maxSpiralSize = MAX_SPIRAL_SIZE;
            int dx = 1;
            int dy = 0;

            // for spiraling
            int segLen = 1; // length of current arm
            int segPassed = 0; // how far we've gone on it

            // The start cell itself is never visited. The first step goes to posX+1.
            for (int n = 0; n < maxSpiralSize - 1; n++)
            {
                posX = posX + dx;
                posY = posY + dy;

                // advance counters
                segPassed++;
                if (segPassed == segLen)
                {
                    segPassed = 0;

                    // rotate 90°: (dx, dy) := (-dy, dx)
                    int tmp = dx;
                    dx = -dy;
                    dy = tmp;

                    // every 2 turns, increase segment length
                    if (dy == 0) segLen++;
                }

                // Out-of-bounds steps still advance the spiral, so the shape stays intact.
                if (Simulation.OutOfBounds(posX, posY))
                {
                    continue;
                }

                var mat = field.Get(posX, posY);

                // found same slime material pixel - store it
                if (mat == MaterialTypeId)
                {
                    sameTypeSlimes[foundCount] = new Vector2I(posX, posY);
                    foundCount++;
                    if (foundCount >= (MaterialTypeId == Materials.SLIME_GREEN ? REQUIRED_SLIME_COUNT_BIG : REQUIRED_SLIME_COUNT))
                    {
                        break;
                    }
                }
            }

            // Too few pixels within the spiral: nothing spawns and the field is left unchanged.
            if (foundCount < REQUIRED_SLIME_COUNT)
            {
                return false;
            }

            // position in tileset grid
            Godot.GD.Print($"SlimeMaterial: Spawning new slime NPC at {posX}, {posY} with {foundCount} slime pixels.");          
            // posX and posY now hold the last spiral position, not the original cell, so the NPC
            // spawns there.
            Vector2 spawnPos = Utils.TileposToGlobal(new Vector2I(posX, posY));

            // save spawn request
            string enemyName = "";

            if (MaterialTypeId == Materials.SLIME_RED)
            {
                enemyName = "Red Slime";
            }
            else if (MaterialTypeId == Materials.SLIME_ORANGE)
            {
                enemyName = "Orange Slime";
            }
            else if (MaterialTypeId == Materials.SLIME_YELLOW)
            {
                enemyName = "Yellow Slime";
            }
            else if (MaterialTypeId == Materials.SLIME_GREEN)
            {
                // This branch is taken only when foundCount reaches 176.
                if (foundCount >= REQUIRED_SLIME_COUNT_BIG)
                {
                    enemyName = "Big Green Slime";
                }
                else
                {
                    enemyName = "Green Slime";
                    // A normal green slime takes 44 pixels, as the other colours do.
                    foundCount = REQUIRED_SLIME_COUNT;
                }
            }
            else if (MaterialTypeId == Materials.SLIME_BLUE)
            {
                enemyName = "Blue Slime";
            }
            else if (MaterialTypeId == Materials.SLIME_PURPLE)
            {
                enemyName = "Purple Slime";
            }

            // A material outside the six colours still queues a request, with an empty name.
            SpawnRequest spawnRequest = new SpawnRequest(spawnPos, enemyName, false);
            SpawnManager.AddSpawnRequest(spawnRequest);

            // make all sucessfully found slime pixels empty 
            for (int i = 0; i < foundCount; i++)
            {
                var pos = sameTypeSlimes[i];
                field.Set(pos.X, pos.Y, Materials.EMPTY);
            }

            return true;
        }

        public override bool Step(int posX, int posY, SimField field, int tick)
        {
            return base.Step(posX, posY, field, tick);
        }
    }
}
