/*
 * Plain data record for a reaction with no behaviour. It holds arrays and counts for inputs,
 * outputs and catalysts, two flags, nullable temperature fields, an integer probability, and a
 * temperature change that starts at zero rather than null.
 */
using Godot;
using static IncidentReport;

public class Reaction
{
    public string Name;
    public string PrimaryInput;
    public short[] InputTypes;
    public int[] InputAmounts;
    public int InputTypeCount;
    public int InputCellCount;
    public short[] OutputTypes;
    public int[] OutputAmounts;
    public int OutputTypeCount;
    public int OutputCellCount;
    public short[] OutputsAsArray;
    public short[] CatalystTypes;
    public int[] CatalystAmounts;
    public int CatalystTypeCount;
    public int CatalystCellCount;
    public bool Blender;
    public bool Electrolysis;
    public short? Temperature;
    public short? MaxTemperature;
    public int Probability;
    public short? ChangeInTemperature = 0;
    
}
