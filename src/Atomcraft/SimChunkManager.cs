/*
 * Tracks which simulation chunks are active and which are loader chunks, and keeps each list free
 * of duplicates. Adding a loader chunk also adds it to the active list. ClearActiveChunks empties
 * both lists together. The two coordinate queries scan only the loader chunks: one asks whether a
 * point lies on a chunk border, the other whether it lies inside a chunk.
 */
using System.Collections.Generic;

namespace Atomcraft;

public class SimChunkManager
{
    public List<SimChunk> ActiveChunks { get; private set; } = new();
    public List<SimChunk> SimLoaderChunks { get; private set; } = new();

    public void AddActiveChunk(SimChunk chunk)
    {
        if (!ActiveChunks.Contains(chunk))
        {
            ActiveChunks.Add(chunk);
        }
    }

    public void AddSimLoaderChunk(SimChunk chunk)
    {
        // A loader chunk goes into the active list as well, so one call registers it in both
        // lists.
        if (!ActiveChunks.Contains(chunk))
        {
            ActiveChunks.Add(chunk);
        }

        if (!SimLoaderChunks.Contains(chunk))
        {
            SimLoaderChunks.Add(chunk);
        }
    }

    public void ClearActiveChunks()
    {
        ActiveChunks.Clear();
        SimLoaderChunks.Clear();
    }

    public bool IsCoordBorderOfSimLoaderChunk(int x, int y)
    {
        foreach (var chunk in SimLoaderChunks)
        {
            if (chunk.IsBorder(x, y))
            {
                return true;
            }
        }
        return false;
    }

    public bool IsWithinSimLoaderChunk(int x, int y)
    {
        foreach (var chunk in SimLoaderChunks)
        {
            // Bounds are half-open. For example, a chunk with X=0 and MaxX=64 contains x=63 but
            // not x=64.
            if (
                x >= chunk.X
                && x < chunk.MaxX
                && y >= chunk.Y
                && y < chunk.MaxY
            )
            {
                return true;
            }
        }
        return false;
    }
}
