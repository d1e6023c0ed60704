/*
 * Stores the world grid as flat row-major arrays of material type ids and heat values, plus one
 * flag per cell that marks cells already updated in the current tick. Each accessor comes in
 * index, x/y and vector forms, and none of them throws on an out-of-range position: reads return
 * -2 and writes do nothing. Every cell starts with material id -1 and heat 290. The flag array
 * exists only after ResetUpdatedWithinCurrentTick has run, so that call must come before any flag
 * is read or set. StructureLock is exposed for callers to lock on; no method here takes it.
 */
using System;
using System.Runtime.CompilerServices;
using Godot;

namespace Atomcraft;

public class SimField
{
    private readonly object _structureLock = new();
    public object StructureLock { get { return _structureLock; } }

    //This value is a fail-safe for some movement mechamics
    //It means things will not be able to move out of the world if false.
    //Mostly, this is relevant for particles flying into the negative Y direction at the top of the world.
    public bool AllowMovingOutOfBounds = true;

    private short[] _materialTypeIdMap;
    /// <summary>
    /// When an existing map is replaced outside world loading, the setter logs an error with the
    /// thread id and stack trace, but it still assigns the new value.
    /// </summary>
    public short[] MaterialTypeIdMap { get { return _materialTypeIdMap; } set { if (_materialTypeIdMap != null && !Simulation.IsWorldLoading) { GD.PrintErr($"MaterialTypeIdMap reassigned outside a protected load! Thread {System.Environment.CurrentManagedThreadId}\n{System.Environment.StackTrace}"); } _materialTypeIdMap = value; } }

    private short[] _heatMap;
    /// <summary>
    /// Uses the same guarded setter as MaterialTypeIdMap.
    /// </summary>
    public short[] HeatMap { get { return _heatMap; } set { if (_heatMap != null && !Simulation.IsWorldLoading) { GD.PrintErr($"HeatMap reassigned outside a protected load! Thread {System.Environment.CurrentManagedThreadId}\n{System.Environment.StackTrace}"); } _heatMap = value; } }

    public int Width;
    public int Height;
    /// <summary>
    /// Null until ResetUpdatedWithinCurrentTick runs. It is indexed the same way as the two maps.
    /// </summary>
    public bool[] UpdatedWithinCurrentTick;
    /// <summary>
    /// When set, SetHeatmapToAmbientValue uses this value instead of the height-based ambient
    /// temperature.
    /// </summary>
    public int? AmbientTemperature;

    public SimField(int width, int height, bool allowMovingOutOfBounds)
    {
        Width = width;
        Height = height;
        AllowMovingOutOfBounds = allowMovingOutOfBounds;
        int numPos = width * height;
        // These first assignments go through the guarded setters while the backing fields are
        // still null, so they don't log.
        MaterialTypeIdMap = new short[numPos];
        HeatMap = new short[numPos];

        for (int i = 0; i < numPos; i++)
        {
            MaterialTypeIdMap[i] = -1;
            HeatMap[i] = 290;
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public int Index(int x, int y)
    {
        // Row-major order: with Width 100, (3, 2) maps to 3 + 2*100 = 203. No bounds check here,
        // so callers check first.
        return x + y * Width;
    }

    public bool OutOfBounds(int x, int y)
    {
        return x < 0 || x >= Width || y < 0 || y >= Height;
    }

    public void ResetUpdatedWithinCurrentTick()
    {
        int len = Width * Height;
        // Reallocates only when the grid size has changed; otherwise the existing array is reused
        // and zeroed.
        if (UpdatedWithinCurrentTick == null || UpdatedWithinCurrentTick.Length != len)
        {
            UpdatedWithinCurrentTick = new bool[len];
        }

        Array.Clear(UpdatedWithinCurrentTick, 0, UpdatedWithinCurrentTick.Length);
    }

    public bool GetUpdatedWithinCurrentTick(int idx)
    {
        // An out-of-range index reads as not updated.
        if (idx < 0 || idx >= UpdatedWithinCurrentTick.Length) return false;
        return UpdatedWithinCurrentTick[idx];
    }

    public bool GetUpdatedWithinCurrentTick(int x, int y)
    {
        // x and y are checked separately, because an index check alone would let an x past the
        // width wrap into the next row. With Width 100, (100, 0) would give index 100, which is
        // cell (0, 1).
        if (x < 0 || x >= Width || y < 0 || y >= Height) return false;
        return UpdatedWithinCurrentTick[Index(x, y)];
    }

    public bool GetUpdatedWithinCurrentTick(Vector2I pos)
    {
        if (pos.X < 0 || pos.X >= Width || pos.Y < 0 || pos.Y >= Height) return false;
        return UpdatedWithinCurrentTick[Index(pos.X, pos.Y)];
    }

    public void SetUpdatedWithinCurrentTick(int idx)
    {
        // Writes to out-of-range positions are dropped.
        if (idx < 0 || idx >= UpdatedWithinCurrentTick.Length) return;
        UpdatedWithinCurrentTick[idx] = true;
    }

    public void SetUpdatedWithinCurrentTick(int x, int y)
    {
        if (x < 0 || x >= Width || y < 0 || y >= Height) return;
        UpdatedWithinCurrentTick[Index(x, y)] = true;
    }

    public void SetUpdatedWithinCurrentTick(Vector2I pos)
    {
        if (pos.X < 0 || pos.X >= Width || pos.Y < 0 || pos.Y >= Height) return;
        UpdatedWithinCurrentTick[Index(pos.X, pos.Y)] = true;
    }

    public short Get(int idx)
    {
        // -2 marks an out-of-range read and differs from the -1 the constructor fills in.
        if (idx < 0 || idx >= MaterialTypeIdMap.Length) return -2;
        return MaterialTypeIdMap[idx];
    }

    public short Get(int x, int y)
    {
        if (x < 0 || x >= Width || y < 0 || y >= Height) return -2;
        return MaterialTypeIdMap[Index(x, y)];
    }

    public short Get(Vector2I pos)
    {
        if (pos.X < 0 || pos.X >= Width || pos.Y < 0 || pos.Y >= Height) return -2;
        return MaterialTypeIdMap[Index(pos.X, pos.Y)];
    }

    public void Set(int idx, short value)
    {
        if (idx < 0 || idx >= MaterialTypeIdMap.Length) return;
        MaterialTypeIdMap[idx] = value;
    }

    public void Set(int x, int y, short value)
    {
        if (x < 0 || x >= Width || y < 0 || y >= Height) return;
        MaterialTypeIdMap[Index(x, y)] = value;
    }

    public void Set(Vector2I pos, short value)
    {
        if (pos.X < 0 || pos.X >= Width || pos.Y < 0 || pos.Y >= Height) return;
        MaterialTypeIdMap[Index(pos.X, pos.Y)] = value;
    }

    public short GetHeatmap(int idx)
    {
        // Heat reads return the same -2 for out-of-range positions as material reads do.
        if (idx < 0 || idx >= HeatMap.Length) return -2;
        return HeatMap[idx];
    }

    public short GetHeatmap(int x, int y)
    {
        if (x < 0 || x >= Width || y < 0 || y >= Height) return -2;
        return HeatMap[Index(x, y)];
    }

    public short GetHeatmap(Vector2I pos)
    {
        if (pos.X < 0 || pos.X >= Width || pos.Y < 0 || pos.Y >= Height) return -2;
        return HeatMap[Index(pos.X, pos.Y)];
    }

    public void SetHeatmap(int idx, short value)
    {
        if (idx < 0 || idx >= HeatMap.Length) return;
        // Negative heat is clamped to 0, so -15 is stored as 0. There is no upper clamp.
        if (value < 0) value = 0;
        HeatMap[idx] = value;
    }

    public void SetHeatmap(int x, int y, short value)
    {
        if (x < 0 || x >= Width || y < 0 || y >= Height) return;
        if (value < 0) value = 0;
        HeatMap[Index(x, y)] = value;
    }

    public void SetHeatmap(Vector2I pos, short value)
    {
        if (pos.X < 0 || pos.X >= Width || pos.Y < 0 || pos.Y >= Height) return;
        if (value < 0) value = 0;
        HeatMap[Index(pos.X, pos.Y)] = value;
    }

    public void SetMaterialAndHeat(int idx, short materialTypeId, short heatValue)
    {
        // Unlike SetHeatmap, this writes heatValue as given, with no clamping.
        if (idx < 0 || idx >= MaterialTypeIdMap.Length) return;
        MaterialTypeIdMap[idx] = materialTypeId;
        HeatMap[idx] = heatValue;
    }

    public void SetMaterialAndHeat(int posX, int posY, short materialTypeId, short heatValue)
    {
        if (posX < 0 || posX >= Width || posY < 0 || posY >= Height) return;
        int idx = Index(posX, posY);
        MaterialTypeIdMap[idx] = materialTypeId;
        HeatMap[idx] = heatValue;
    }

    public void SwapMaterialAndHeat(int sourceIdx, int targetIdx)
    {
        if (sourceIdx < 0 || sourceIdx >= MaterialTypeIdMap.Length || targetIdx < 0 || targetIdx >= MaterialTypeIdMap.Length) return;

        // Both cells are read before either is written, so neither value is lost. If the two
        // indices are equal, the cell stays the same.
        short tempMaterialTypeId = MaterialTypeIdMap[sourceIdx];
        short targetMaterialTypeId = MaterialTypeIdMap[targetIdx];
        short tempHeat = HeatMap[sourceIdx];
        short targetHeat = HeatMap[targetIdx];

        MaterialTypeIdMap[sourceIdx] = targetMaterialTypeId;
        HeatMap[sourceIdx] = targetHeat;

        MaterialTypeIdMap[targetIdx] = tempMaterialTypeId;
        HeatMap[targetIdx] = tempHeat;
    }

    /// <summary>
    /// The caller passes the material ids instead of having them read from the map, and the cells
    /// get whatever ids are passed. Heat is still swapped from the array.
    /// </summary>
    public void SwapMaterialAndHeat(int sourceIdx, int targetIdx, short sourceMaterialIndex, short targetMaterialIndex)
    {
        if (sourceIdx < 0 || sourceIdx >= MaterialTypeIdMap.Length || targetIdx < 0 || targetIdx >= MaterialTypeIdMap.Length) return;

        short tempHeat = HeatMap[sourceIdx];
        short targetHeat = HeatMap[targetIdx];

        MaterialTypeIdMap[sourceIdx] = targetMaterialIndex;
        HeatMap[sourceIdx] = targetHeat;

        MaterialTypeIdMap[targetIdx] = sourceMaterialIndex;
        HeatMap[targetIdx] = tempHeat;
    }

    /// <summary>
    /// Writes the passed materials and heats crosswise without reading the arrays: the source cell
    /// gets the target's values and the target cell gets the source's. Nothing is written if either
    /// position is out of bounds.
    /// </summary>
    public void SwapMaterialAndHeat(int sourceX, int sourceY, int targetX, int targetY, short sourceMaterialIndex, short targetMaterialIndex, short sourceHeat, short targetHeat)
    {
        if (sourceX < 0 || sourceX >= Width || sourceY < 0 || sourceY >= Height ||
            targetX < 0 || targetX >= Width || targetY < 0 || targetY >= Height)
            return;

        int sourceIndex = Index(sourceX, sourceY);
        int targetIndex = Index(targetX, targetY);

        MaterialTypeIdMap[sourceIndex] = targetMaterialIndex;
        HeatMap[sourceIndex] = targetHeat;

        MaterialTypeIdMap[targetIndex] = sourceMaterialIndex;
        HeatMap[targetIndex] = sourceHeat;
    }

    public void SetHeatmapToAmbientValue(Vector2I pos)
    {
        SetHeatmapToAmbientValue(pos.X, pos.Y);
    }

    public void SetHeatmapToAmbientValue(int x, int y)
    {
        if (x < 0 || x >= Width || y < 0 || y >= Height) return;

        //Overridden?
        if (AmbientTemperature != null)
        {
            // An override in AmbientTemperature takes precedence over the height-based value.
            HeatMap[Index(x, y)] = (short)AmbientTemperature;
            return;
        }

        // Without an override, ambient heat depends only on the row y.
        int temperature = Utils.GetAmbientTemperature(y).HeatmapValue;
        HeatMap[Index(x, y)] = (short)temperature;
    }
}
