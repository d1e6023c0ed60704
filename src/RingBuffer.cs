/*
 * Fixed-size circular store of tick-stamped snapshots; once it is full, each new snapshot
 * overwrites the oldest. Head is the next write slot and Count the number of filled slots, so the
 * newest entry sits just before Head. The query methods walk backward from the newest entry over
 * Count slots and select by tick, so their lists come out newest first. ShouldStoreSnapshot lets
 * the caller decide which ticks to record.
 */
using Godot;
using System;
using System.Collections.Generic;

public class RingBuffer<T> where T : class, IHasTick
{
    private int BufferSize;
    private readonly T[] Buffer;
    private int Head;
    private int Count;
    /// <summary>
    /// Read only by ShouldStoreSnapshot; the buffer itself accepts any tick passed to AddSnapshot.
    /// </summary>
    public int TicksPerStoredSnapshot = 60; // one per second

    public RingBuffer(int bufferSize)
    {
        BufferSize = bufferSize;
        if (BufferSize <= 0)
        {
            GD.PrintErr("Buffer size must be greater than 0");
            // A non-positive size is logged and raised to one, so the modulo in AddSnapshot never
            // divides by zero.
            BufferSize = 1;
        }
        Buffer = new T[BufferSize];
    }

    public void AddSnapshot(T elem)
    {
        Buffer[Head] = elem;
        Head = (Head + 1) % BufferSize;
        
        // Count stops at BufferSize, so after wrapping, the oldest live entry is the one Head now
        // points at.
        Count++;
        if (Count > BufferSize)
        {
            Count = BufferSize;
        }
    }
    
    public int OldestTick
    {
        get
        {
            if (Count == 0) return -1;
            // C# % keeps the sign of the dividend, so a negative result is wrapped up. With size
            // 4, Head 1 and Count 3, the result is -2, which becomes 2, the slot of the oldest of
            // the entries written at 2, 3 and 0.
            int ret = (Head - Count) % BufferSize;
            while (ret < 0)
            {
                ret += BufferSize;
            }
            return Buffer[ret].Tick;
        }
    }

    public T GetMostRecentUpToTick(int tick)
    {
        if (Count == 0) return default(T);

        // Same wrap as in OldestTick: with Head 0 and size 4, -1 becomes 3, the last slot written.
        int currentIndex = (Head - 1) % BufferSize;
        while (currentIndex < 0)
        {
            currentIndex += BufferSize;
        }

        // Returns the first entry, going backward from the newest, whose tick is at most the given
        // tick. That is the latest such snapshot when ticks were added in rising order. Returns
        // null if no entry qualifies.
        for (int i = 0; i < Count; i++)
        {
            if (Buffer[currentIndex].Tick <= tick)
            {
                return Buffer[currentIndex];
            }
            currentIndex = (currentIndex - 1) % BufferSize;
            while (currentIndex < 0)
            {
                currentIndex += BufferSize;
            }
        }
        return default(T);
    }

    public List<T> GetSnapshotsAtOrAfter(int tick)
    {
        List<T> result = new List<T>();
        if (Count == 0) return result;

        int currentIndex = (Head - 1) % BufferSize;
        while (currentIndex < 0)
        {
            currentIndex += BufferSize;
        }

        // All Count entries are checked rather than stopping early, so matches are found even if
        // ticks were added out of order.
        for (int i = 0; i < Count; i++)
        {
            if (Buffer[currentIndex].Tick >= tick)
            {
                result.Add(Buffer[currentIndex]);
            }
            currentIndex = (currentIndex - 1) % BufferSize;
            while (currentIndex < 0)
            {
                currentIndex += BufferSize;
            }
        }
        
        return result;
    }

    public List<T> GetSnapshotsAfter(int tick)
    {
        List<T> result = new List<T>();
        if (Count == 0) return result;

        int currentIndex = (Head - 1) % BufferSize;
        while (currentIndex < 0)
        {
            currentIndex += BufferSize;
        }

        for (int i = 0; i < Count; i++)
        {
            // A strict comparison, unlike GetSnapshotsAtOrAfter, so a snapshot at exactly the
            // given tick is left out.
            if (Buffer[currentIndex].Tick > tick)
            {
                result.Add(Buffer[currentIndex]);
            }
            currentIndex = (currentIndex - 1) % BufferSize;
            while (currentIndex < 0)
            {
                currentIndex += BufferSize;
            }
        }
        
        return result;
    }

    public List<T> GetSnapshotsWithinRange(int startTick, int endTick)
    {
        List<T> result = new List<T>();
        if (Count == 0) return result;

        int currentIndex = (Head - 1) % BufferSize;
        while (currentIndex < 0)
        {
            currentIndex += BufferSize;
        }

        for (int i = 0; i < Count; i++)
        {
            // Both bounds are inclusive.
            if (Buffer[currentIndex].Tick >= startTick && Buffer[currentIndex].Tick <= endTick)
            {
                result.Add(Buffer[currentIndex]);
            }
            currentIndex = (currentIndex - 1) % BufferSize;
            while (currentIndex < 0)
            {
                currentIndex += BufferSize;
            }
        }
        return result;
    }

    public bool ShouldStoreSnapshot(int tick)
    {
        // With the default of 60, ticks 0, 60 and 120 qualify; a value of zero throws
        // DivideByZeroException.
        return (tick % TicksPerStoredSnapshot == 0);
    }
}
