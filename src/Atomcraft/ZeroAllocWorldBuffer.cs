/*
 * Keeps a bounded history of per-frame cell changes instead of full world copies. RecordChange
 * appends to a working list, and CommitFrame snapshots that list as one frame with a frame number
 * and a tick. Once the cap is exceeded, the oldest frames are dropped. ReconstructFrame writes one
 * stored frame's material and heat values back into a field. PrintStats compares the stored size
 * with that of full copies.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Atomcraft;

public class ZeroAllocWorldBuffer
{
    /// <summary>
    /// Oldest frame at the head, newest at the tail.
    /// </summary>
    private readonly Queue<FrameDelta> frameHistory;
    private readonly int maxFrames;
    private readonly List<CellChange> currentFrameChanges;
    private int currentFrameNumber;
    
    private struct FrameDelta
    {
        public int FrameNumber;
        public List<CellChange> Changes;
        public int Tick;
    }
    
    private struct CellChange
    {
        public ushort X, Y;
        public short MaterialId;
        public short Heat;
    }
    
    public ZeroAllocWorldBuffer(int maxFramesToKeep = 60)
    {
        maxFrames = maxFramesToKeep;
        frameHistory = new Queue<FrameDelta>(maxFrames);
        currentFrameChanges = new List<CellChange>(1000); // Pre-allocate
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void RecordChange(int x, int y, short newMaterialId, short newHeat)
    {
        // Coordinates are stored as ushort, so they must lie between 0 and 65535.
        currentFrameChanges?.Add(new CellChange 
        { 
            X = (ushort)x, 
            Y = (ushort)y, 
            MaterialId = newMaterialId,
            Heat = newHeat
        });
    }
    
    public void CommitFrame(int tick)
    {
        // Frames with no changes are skipped and do not consume a frame number.
        if (currentFrameChanges.Count > 0)
        {
            var frameDelta = new FrameDelta
            {
                FrameNumber = currentFrameNumber++,
                Changes = new List<CellChange>(currentFrameChanges),
                Tick = tick
            };
            
            frameHistory.Enqueue(frameDelta);
            
            // Keep only required frames
            while (frameHistory.Count > maxFrames)
            {
                frameHistory.Dequeue();
            }
            
            currentFrameChanges.Clear();
        }
    }
    
    // Reconstruct a previous world state
    public void ReconstructFrame(SimField baseField, int framesBack)
    {
        var frames = frameHistory.ToArray();
        // framesBack 0 is the newest frame; with 60 frames stored, framesBack 2 gives index 57.
        int targetFrame = frames.Length - 1 - framesBack;
        
        // A negative or too-large framesBack makes the method return without touching the field.
        if (targetFrame < 0 || targetFrame >= frames.Length) return;
        
        // Only the target frame's own changes are applied, not those of the frames after it.
        foreach (var change in frames[targetFrame].Changes)
        {
            baseField.Set(change.X, change.Y, change.MaterialId);
            baseField.SetHeatmap(change.X, change.Y, change.Heat);
        }
    }
    
    // Stats
    public void PrintStats()
    {
        int totalChanges = 0;
        foreach (var frame in frameHistory)
        {
            totalChanges += frame.Changes.Count;
        }
        
        // Each change holds two ushorts and two shorts, which is 8 bytes.
        long memoryBytes = totalChanges * 8; // 8 bytes per change
        long fullCopyBytes = frameHistory.Count * 1024 * 1024 * 4; // Full copies
        
        Godot.GD.Print($"Delta compression: {memoryBytes / 1024}KB vs {fullCopyBytes / 1024}KB full copies");
        Godot.GD.Print($"Compression ratio: {(float)fullCopyBytes / memoryBytes:F1}x smaller");
    }
}
