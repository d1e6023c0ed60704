/*
 * Holds a mapping of material names to counts, and derives a chemical formula string and a total
 * weight from it. Both walk the dictionary in its enumeration order and resolve each name through
 * Materials. The keys "+", "*" and "+H2O" are treated as markers rather than materials. Names that
 * cannot be resolved are logged and skipped instead of throwing.
 */
using System.Collections.Generic;
using Godot;
namespace Atomcraft;

public class Composition
{
    /// <summary>
    /// Material Name, Amount
    /// </summary>
    public Dictionary<string, int> Elements;
                                
    public Composition()
    {
        Elements = new Dictionary<string, int>();
    }

    /// <summary>
    /// Takes a <see cref="Serializable_Composition"/> and converts it into a <see cref="Composition"/>
    /// </summary>
    public Composition(Serializable_Composition serializableComposition)
    {
        Elements = new Dictionary<string, int>();
        // Assigns by indexer, so a repeated key keeps the last value instead of throwing.
        foreach (var (key, value) in serializableComposition.Elements)
            Elements[key] = value;
    }

    /// <summary>
    /// Separates the Composition into its individual Elements.
    /// </summary>
    /// <returns>A List of Strings containing each Element Name in the Composition.</returns>
    public List<string> SeparateElements()
    {
        var elements = new List<string>();
        foreach (var element in Elements) elements.Add(element.Key);
        return elements;
    }

    /// <summary>
    /// Markers are copied verbatim and counts are appended only above 1. Material formula "OH" with
    /// parentheses enabled and count 2 gives "(OH)2", while count 1 gives "(OH)".
    /// </summary>
    public string GetFormula()
    {
        var formula = "";
        foreach (var element in Elements)
        {
            if (element.Key == "+")
            {
                formula += "+";
                continue;
            }

            if (element.Key == "*")
            {
                formula += "*";
                continue;
            }

            if (element.Key == "+H2O")
            {
                formula += "+H2O";
                continue;
            }

            var material = Materials.Get(element.Key);
            if (material != null)
            {
                if (material.MaterialType.ShowParenthesesWhenInFormula)
                    formula += "(" + material.Formula + ")";
                else
                    formula += material.Formula;

                if (element.Value > 1)
                    formula += element.Value;
            }
            else
            {
                GD.PrintErr($"Material {element.Key} not found in Materials singleton.");
            }
        }

        return formula;
    }

    /// <summary>
    /// Each material's weight comes from the first available source: its own Composition, evaluated
    /// recursively, then its Weight, then its type's Weight. Each is multiplied by the count. For
    /// example, a sub-composition weighing 18 with count 2 adds 36. A material with none of these
    /// is logged and adds nothing.
    /// </summary>
    public int GetWeight()
    {
        var totalWeight = 0;
        foreach (var element in Elements)
        {
            // Markers carry no weight.
            if (element.Key is "+" or "*" or "+H2O")
                continue;

            var material = Materials.Get(element.Key);
            if (material == null)
            {
                GD.PrintErr($"Material {element.Key} not found in Materials singleton.");
                continue;
            }
            if (material.Composition != null)
                totalWeight += material.Composition.GetWeight() * element.Value;
            else if (material.Weight > 0)
                totalWeight += material.Weight * element.Value;
            else if (material.MaterialType.Weight > 0)
                totalWeight += material.MaterialType.Weight * element.Value;
            else
                GD.PrintErr($"Sub-Material {element.Key} has no weight or composition defined, using 0 as fallback.");
        }

        return totalWeight;
    }
}
