/*
 * Builds a lookup array with one slot per unit of drop rate, so rates of 3 for A and 2 for B give
 * A, A, A, B, B. It also records each distinct key.
 */
using Godot;
using System.Collections.Generic;

public class GenericDropTable<T>
{
    public T[] Lookup;
    public HashSet<T> UniqueValues;
    
    public GenericDropTable(Dictionary<T, int> dropRates)
    {
        int totalDrop = 0;

        UniqueValues = new();
        foreach (KeyValuePair<T, int> entry in dropRates)
        {
            totalDrop += entry.Value;
            UniqueValues.Add(entry.Key);
        }
        
        if (totalDrop > Consts.ONE_HUNDRED_PERCENT)
        {
            GD.PrintErr($"DropTable: total drop rate exceeds {Consts.ONE_HUNDRED_PERCENT}: {totalDrop}");
            // When the total is over the limit, Lookup stays null while UniqueValues has already
            // been filled.
            return;
        }
        Lookup = new T[totalDrop];
        int currentIndex = 0;
        foreach (KeyValuePair<T, int> entry in dropRates)
        {
            T name = entry.Key;
            int rate = entry.Value;
            for (int i = 0; i < rate; i++)
            {
                Lookup[currentIndex] = name;
                currentIndex++;
            }
        }
    }
}
