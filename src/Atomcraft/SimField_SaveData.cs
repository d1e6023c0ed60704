/*
 * Serializable snapshot of a field's material and heat grids as 2D arrays, with the dimensions and
 * a material id-to-name table.
 */
using System;
using System.Collections.Generic;
using MessagePack;

namespace Atomcraft;

[Serializable, MessagePackObject(true)]
public class SimField_SaveData
{
    public short[,] MaterialTypeIdMap;
    public short[,] HeatMap;
    public int Width;
    public int Height;
    Dictionary<short, string> MaterialTypeIdToNameMap;
}
