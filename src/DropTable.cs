using Godot;
using System.Collections.Generic;
using Atomcraft;

/// <summary>
/// DropTable takes a dictionary mapping material names to a specified rate of drop,
/// expressed as a percentage where 10000 = 100%. Expressing percentages as integers
/// avoids any floating point errors.
/// 
/// The DropTable constructor will create an array that has
/// one entry per unit of drop rate, with each one specifying which drop should occur.
/// If the total drop rate exceeds 100%, the array holds a single "no drop" (-1) entry.
/// The Roll() method hashes the x,y provided and maps this to one of those entries,
/// returning the material type id.
/// </summary>
public class DropTable
{
    public short[] Lookup;
    
    public DropTable(Dictionary<string, int> dropRates)
    {
        int totalDrop = 0;

        foreach (KeyValuePair<string, int> entry in dropRates)
        {
            totalDrop += entry.Value;
        }
        
        // Rates are out of Consts.ONE_HUNDRED_PERCENT; an oversized total yields a one-entry table
        // that always rolls -1.
        if (totalDrop > Consts.ONE_HUNDRED_PERCENT)
        {
            GD.PrintErr($"DropTable: total drop rate exceeds {Consts.ONE_HUNDRED_PERCENT}: {totalDrop}");
            Lookup = new short[1];
            Lookup[0] = -1;
            return;
        }
        // One slot per rate unit, e.g. rates 300 and 200 give 500 slots, 300 of the first material
        // then 200 of the second.
        Lookup = new short[totalDrop];
        int currentIndex = 0;
        foreach (KeyValuePair<string, int> entry in dropRates)
        {
            string name = entry.Key;
            int rate = entry.Value;
            short materialId = Materials.GetBaseMaterialId(name);
            if (materialId == -1)
            {
                GD.PrintErr($"DropTable: material not found: {name}");
                // Slots for an unknown material stay zero-filled, so rolls landing there return id
                // 0 rather than -1.
                continue;
            }
            for (int i = 0; i < rate; i++)
            {
                Lookup[currentIndex] = materialId;
                currentIndex++;
            }
        }
    }

    public short Roll(int x, int y)
    {
        if (Lookup == null || Lookup.Length == 0)
        {
            return -1;
        }
        // The same x,y always rolls the same entry; casting to uint keeps a negative hash from
        // producing a negative index.
        uint index = (uint)RNG.GetPositionalHash(x, y) % (uint)Lookup.Length;
        return Lookup[index];
    }
}
