/*
 * Holds the whole simulation state for one tick: the material field with its heat map, the
 * spaceship state and one snapshot per player. LoadChunkData writes 64×64 chunks into the field,
 * and GetChunkChecksums reduces the field to one rolling checksum per chunk origin. The copy
 * constructor gives the copy its own field arrays and player list.
 */
using System.Collections.Generic;
using Godot;

namespace Atomcraft
{
    public class SimSnapshot : IHasTick
    {
        public SimField Field;
        public int Tick { get; set; }

        public SimSpaceshipSnapshot SpaceshipSnapshot;  
        public List<SimPlayerSnapshot> PlayerSnapshots;

        /// <summary>
        /// unchecked((int)ulong.MaxValue) keeps the low 32 bits, all ones, which is -1. The &amp;
        /// in GetChunkChecksum therefore leaves the value unchanged, and the checksum wraps modulo
        /// 2^32 through int overflow.
        /// </summary>
        private readonly static int CHECKSUM_MOD = unchecked((int)ulong.MaxValue);
        private const int CHECKSUM_BASE = 257;

        /// <summary>
        /// Linear search by PlayerId. When no player matches, playerSnapshot is null and the result
        /// is false.
        /// </summary>
        public bool GetPlayerSnapshot(int playerId, out SimPlayerSnapshot playerSnapshot)
        {
            playerSnapshot = null;

            for (int i = 0; i < PlayerSnapshots.Count; i += 1)
            {
                if (PlayerSnapshots[i].PlayerId == playerId)
                {
                    playerSnapshot = PlayerSnapshots[i];
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Appends without checking for an existing PlayerId, so GetPlayerSnapshot returns the
        /// first of any duplicates; the result is always true.
        /// </summary>
        public bool AddPlayerSnapshot(SimPlayerSnapshot playerSnapshot)
        {
            PlayerSnapshots.Add(playerSnapshot);

            GD.Print($"AddPlayerSnapshot: {playerSnapshot.PlayerId} -> {playerSnapshot.PlayerName}");

            return true;
        }
  
        /// <summary>
        /// Writes one 64×64 chunk, both cells and heat, at positions offset from the chunk origin;
        /// Pixels and Heatmap are indexed [x, y].
        /// </summary>
        public void LoadChunkData(ChunkData chunkData)
        {
            ChunkOrigin sampleOrigin = chunkData.Origin;

            for (int x = 0; x < 64; x++)
            {
                for (int y = 0; y < 64; y++)
                {
                    Vector2I p = sampleOrigin + new Vector2I(x, y);
                    Field.Set(p.X, p.Y, chunkData.Pixels[x, y]);
                    Field.SetHeatmap(p.X, p.Y, chunkData.Heatmap[x, y]);
                }
            }
        }

        /// <summary>
        /// Hashes the 64×64 block starting at (x, y). Each cell's material id plus its heat value
        /// feeds checksum = checksum × 257 + value, with x in the outer loop and y in the inner
        /// one; changing that order changes every checksum.
        /// </summary>
        public int GetChunkChecksum(int x, int y)
        {
            int checksum = 0;

            for (int sampleX = 0; sampleX < 64; sampleX++)
            {
                for (int sampleY = 0; sampleY < 64; sampleY++)
                {
                    short pixel = Field.Get(x + sampleX, y + sampleY);
                    pixel += Field.GetHeatmap(x + sampleX, y + sampleY);
                    checksum = (checksum * CHECKSUM_BASE + pixel) & CHECKSUM_MOD;
                }
            }

            return checksum;
        }

        public Dictionary<ChunkOrigin, int> GetChunkChecksums()
        {
            Dictionary<ChunkOrigin, int> checksums = new Dictionary<ChunkOrigin, int>();

            // Steps in 64s, giving 96 × 96 = 9216 chunk origins for the default 6144-cell field.
            for (int x = 0; x < Field.Width; x += 64)
            {
                for (int y = 0; y < Field.Height; y += 64)
                {
                    ChunkOrigin chunkOrigin = new ChunkOrigin(x, y);
                    int checksum = GetChunkChecksum(x, y);
                    checksums.Add(chunkOrigin, checksum);
                }
            }

            return checksums;
        }

        public SimSnapshot()
        {
            Tick = 0;
            Field = new SimField(6144, 6144, true);

            PlayerSnapshots = new List<SimPlayerSnapshot>();
            SpaceshipSnapshot = new SimSpaceshipSnapshot();
        }

        /// <summary>
        /// The field is copied at the source's size, cells and heat. Players and the spaceship are
        /// deep-copied through their own copy constructors.
        /// </summary>
        public SimSnapshot(SimSnapshot snapshot)
        {
            Tick = snapshot.Tick;
            Field = new SimField(snapshot.Field.Width, snapshot.Field.Height, true);
            // The copy lengths come from the new field, which has the source's width and height.
            System.Array.Copy(snapshot.Field.MaterialTypeIdMap, Field.MaterialTypeIdMap, Field.MaterialTypeIdMap.Length);
            System.Array.Copy(snapshot.Field.HeatMap, Field.HeatMap, Field.HeatMap.Length);

            PlayerSnapshots = new List<SimPlayerSnapshot>(snapshot.PlayerSnapshots.Count);
            for (int i = 0; i < snapshot.PlayerSnapshots.Count; i += 1)
            {
                PlayerSnapshots.Add(new SimPlayerSnapshot(snapshot.PlayerSnapshots[i]));
            }

            SpaceshipSnapshot = new SimSpaceshipSnapshot(snapshot.SpaceshipSnapshot);
        }
    }
}
