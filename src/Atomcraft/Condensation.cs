/*
 * Describes a condensation rule in two forms. CondensationRule is the loaded form and refers to
 * its target by material type ID. CondensationSaveData is the serializable form and uses the
 * type's name instead. Each form has a constructor that builds it from the other, with Materials
 * translating between names and IDs.
 */
using System;
using Godot;


namespace Atomcraft;

public class CondensationRule
{
    public short TargetMaterialTypeId;
    public int Temperature;
    public int Amount;
    public int Probability;

    public CondensationRule(CondensationSaveData saveData)
    {
        // Resolves the name once at load; an unknown name gives -1.
        TargetMaterialTypeId = Materials.ToMaterialTypeId(saveData.TargetMaterialName);
        Temperature = saveData.Temperature;
        Amount = saveData.Amount;
        Probability = saveData.Probability;
    }
}

[Serializable]
public class CondensationSaveData
{
    public string TargetMaterialName;
    public int Temperature;
    public int Amount;
    public int Probability;

    /// <summary>
    /// Leaves all fields at their defaults: a null name and zero numbers.
    /// </summary>
    public CondensationSaveData()
    {
    }

    public CondensationSaveData(string targetMaterialName, int temperature, int amount, int probability)
    {
        TargetMaterialName = targetMaterialName;
        Temperature = temperature;
        Amount = amount;
        Probability = probability;
    }

    /// <summary>
    /// An ID that Materials cannot resolve is logged and saved with a null name. The numeric fields
    /// are still copied.
    /// </summary>
    public CondensationSaveData(CondensationRule condensationRule)
    {
        var materialType = Materials.TryGetMaterialType(condensationRule.TargetMaterialTypeId);
        if (!materialType.HasValue)
            GD.PrintErr($"Condensation material type with ID {condensationRule.TargetMaterialTypeId} not found in Materials singleton.");

        TargetMaterialName = materialType.HasValue ? materialType.Value.Name : null;
        Temperature = condensationRule.Temperature;
        Amount = condensationRule.Amount;
        Probability = condensationRule.Probability;
    }
}
