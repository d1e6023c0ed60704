using System;
using System.Runtime.CompilerServices;
using Godot;
using Godot.NativeInterop;
using MessagePack;

namespace Atomcraft;

public static class Heat
{
    /// <summary>
    /// Conductance divides the difference by these rates, so a larger value moves heat more slowly;
    /// the setters take a short but nothing stops a zero rate.
    /// </summary>
    private static short HEAT_CONDUCTANCE_RATE_SOLID = 64;
    private static short HEAT_CONDUCTANCE_RATE_AIR = 12;
    private static short HEAT_RETURN_RATE = 12;
    
    public static void SetHeatConductanceRateSolid(short rate)
    {
        HEAT_CONDUCTANCE_RATE_SOLID = rate;
    }
    public static void SetHeatConductanceRateAir(short rate)
    {
        HEAT_CONDUCTANCE_RATE_AIR = rate;
    }
    public static void SetHeatReturnRate(short rate)
    {
        HEAT_RETURN_RATE = rate;
    }

    /// <summary>
    /// Nothing in this file reads this allowance.
    /// </summary>
    private const short HEAT_DIFFERENCE_ALLOWANCE = 9;

    [ThreadStatic]
    private static Vector2I[] _adjacentBuffer;
    
    /*
    * Moves heat between a tile and its neighbours.
    */
    public static void Conductance(int posX, int posY, int tick, SimField field)
    {
        // One buffer per thread, because conductance can run on several threads at once and the
        // neighbour list is rewritten on every call.
        var adjacent = _adjacentBuffer ??= new Vector2I[8];
        Utils.GetAdjacentArray(posX, posY, adjacent, tick);

        var heatmap = field.GetHeatmap(posX, posY);
        var mat = field.Get(posX, posY);

        if (mat == Materials.HEAT_INSULATOR) return;

        Span<short> adjacentHeat = stackalloc short[adjacent.Length];
        int validCount = 0;

        // Build arrays of just the valid neighbors
        for (int i = 0; i < adjacent.Length; i++)
        {
            if (field.Get(adjacent[i]) == Materials.NO_SIMULATE) continue;

            adjacentHeat[validCount] = field.GetHeatmap(adjacent[i]);
            // The valid neighbours are packed into the front of the same buffer so that index i
            // pairs with adjacentHeat[i].
            adjacent[validCount] = adjacent[i];
            validCount++;
        }

        for (int i = 0; i < validCount; i++)
        {
            var adjHeat = adjacentHeat[i];
            // heatmap is read once before the loop and carried through it, so every neighbour's
            // exchange uses the origin's current heat; each write to the origin builds on the last.
            var heatDiff = ShortMath.Subtract(adjHeat, heatmap);
            
            // Bein lazy
            if (heatDiff == 0) continue;
            
            var absHeatDiff = heatDiff < 0 ? ShortMath.Subtract(0, heatDiff) : heatDiff;

            // Determine conductance rate based on material type
            var conductanceRate = Materials.GetHeatConductance(mat) ?? (mat == Materials.AIR ? HEAT_CONDUCTANCE_RATE_AIR : HEAT_CONDUCTANCE_RATE_SOLID);

            // Calculate amount of heat to transfer
            var heatChange = ShortMath.Divide(absHeatDiff, conductanceRate);
            // Dividing a difference of 100 at rate 64 moves 1 unit; a rate of 1 would move the
            // full difference.
            heatChange = absHeatDiff < heatChange ? absHeatDiff : heatChange; // Don't go above the max possible difference

            // Apply sign back
            var signedChange = heatDiff < 0 ? ShortMath.Subtract(0, heatChange) : heatChange;

            // Update both tiles
            field.SetHeatmap(adjacent[i], ShortMath.Subtract(adjHeat, signedChange));
            
            var newHeatValue = ShortMath.Add(heatmap, signedChange); // the new heat of the origin tile

            // Overflow Protection
            if (signedChange > 0 && newHeatValue < heatmap)
            {
                newHeatValue = short.MaxValue; // Clamp
            }
            if (signedChange < 0 && newHeatValue > heatmap)
            {
                newHeatValue = short.MinValue; // Clamp
            }

            field.SetHeatmap(posX, posY, newHeatValue);
            heatmap = newHeatValue;
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static short GetReturnToAmbientRate(short materialTypeId)
    {
        if (materialTypeId == Materials.AIR) return HEAT_RETURN_RATE;
        
        var rate = Materials.GetReturnToAmbientRate(materialTypeId); 
        
        if (rate == null) return HEAT_RETURN_RATE;

        return rate.Value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void AverageToAmbient(int posX, int posY, int tick, SimField field)
    {
        var matId = field.Get(posX, posY);

        if (matId == Materials.NO_SIMULATE) return; // indestructible border 

        var heatmap = field.GetHeatmap(posX, posY);
        var ambientVal = Utils.GetAmbientTemperatureHeatmapValue(posY);
        var diff = ShortMath.Subtract(ambientVal, heatmap); 

        // Don't bother to simulate an already ambient tile
        if (diff == 0) return; 

        // insulators use instant cooling
        if ( matId == Materials.HEAT_INSULATOR )
        {
            field.SetHeatmap(posX, posY, ambientVal);
            return;
        }

        // Anything other than air drifts only on every tenth tick, so solids keep their heat about
        // ten times longer.
        if (matId != Materials.AIR && tick % 10 != 0) return;
        

        var absHeatDiff = diff < 0 ? ShortMath.Subtract(0, diff) : diff;
        // Warming toward ambient always moves 1 unit per step, while cooling uses the material
        // rate; e.g. air 40 above ambient cools by 12, 12, 12 and then 4.
        var heatRate = diff > 0 ? (short) 1 : GetReturnToAmbientRate(matId); // Gaining heat from ambient is slower

        // Calculate amount of heat to transfer
        var heatChange = absHeatDiff < heatRate ? absHeatDiff : heatRate; // Don't go above the max possible difference
        
        var signedChange = diff > 0 ? heatChange : ShortMath.Subtract(0, heatChange); // Apply sign back
        
        field.SetHeatmap(posX, posY, ShortMath.Add(heatmap, signedChange));
    }
    
}
