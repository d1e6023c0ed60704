/*
 * MessagePack-serializable chunk with an origin and 64×64 pixel and heatmap grids of shorts, keyed
 * by field name.
 */
using MessagePack;

namespace Atomcraft;

[System.Serializable]
[MessagePackObject(keyAsPropertyName: true)]
public class ChunkData
{
    public ChunkOrigin Origin;
    public short[,] Pixels;
    public short[,] Heatmap;

    public ChunkData()
    {
        Origin = new ChunkOrigin(0, 0);
        Pixels = new short[64, 64];
        Heatmap = new short[64, 64];
    }
}
