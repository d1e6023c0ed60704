/*
 * Describes one reaction: a name, input, output and catalyst counts keyed by material string,
 * optional temperature values and a probability. It can compare itself to another reaction by
 * inputs and outputs, and it can format itself as equation-like text. When formatting, each key is
 * resolved through Utils.ToMaterial so the material's formula is shown, falling back to the raw
 * key when there is no formula.
 */
using System;
using System.Collections.Generic;

namespace Atomcraft;

[Serializable]
public class ReactionType {
  public string Name;
  public string PrimaryInput;
  public Dictionary<string, int> Inputs;
  public Dictionary<string, int> Outputs;
  public Dictionary<string, int> Catalysts;
  public bool Electrolysis;
  public short? Temperature;
  /// <summary>
  /// Unlike Temperature and MaxTemperature, which start null, this starts at 0.
  /// </summary>
  public short? ChangeInTemperature = 0;
  public short? MaxTemperature;
  public int Probability;

  public ReactionType() {
    Inputs = new Dictionary<string, int>();
    Outputs = new Dictionary<string, int>();
    Catalysts = new Dictionary<string, int>();
  }

  /// <summary>
  /// Only Inputs and Outputs are compared; name, catalysts, temperatures, electrolysis and
  /// probability play no part.
  /// </summary>
  public bool HasSameInputsAndOutputs(ReactionType other) {
    if (other == null) {
      return false;
    }

    // Check if inputs match
    if (Inputs.Count != other.Inputs.Count || Outputs.Count != other.Outputs.Count) {
      return false;
    }

    foreach (var kvp in Inputs) {
      if (!other.Inputs.ContainsKey(kvp.Key) || other.Inputs[kvp.Key] != kvp.Value) {
        return false;
      }
    }

    // Check if outputs match
    foreach (var kvp in Outputs) {
      if (!other.Outputs.ContainsKey(kvp.Key) || other.Outputs[kvp.Key] != kvp.Value) {
        return false;
      }
    }

    return true;
  }

  private string GetCatalystSubstring() {
    if (Catalysts == null || Catalysts.Count == 0) {
      return "";
    }

    string output = " Catalysts: ";

    foreach (var kvp in Catalysts) {
      BaseMaterial material = Utils.ToMaterial(kvp.Key);
      string n = material?.Formula;

      if (n == null || n == "") {
        n = kvp.Key;
      }

      output += $"{kvp.Value} {n} + ";
    }
    // Strips the trailing " + " left by the loop; for example {A:2, B:1} with no formulas becomes
    // "2 A + 1 B".
    output = output.TrimEnd(' ', '+');
    return output;
  }

  public override string ToString() {
    string output = "";

    foreach (var kvp in Inputs) {
      BaseMaterial material = Utils.ToMaterial(kvp.Key);
      string n = material?.Formula;
      
      if (n == null || n == "") {
        n = kvp.Key;
      }
      output += $"{kvp.Value} {n} + ";
    }

    output = output.TrimEnd(' ', '+') + " -> ";

    foreach (var kvp in Outputs) {
      BaseMaterial material = Utils.ToMaterial(kvp.Key);
      string n = material?.Formula;
      
      if (n == null || n == "") {
        n = kvp.Key;
      }
      output += $"{kvp.Value} {n} + ";
    }

    output = output.TrimEnd(' ', '+');

    // A temperature of 0 is treated like an unset one and is left out.
    if (Temperature != null && Temperature != 0) {
      short numberInKelvin = (short)Temperature;
      Temperature temp = new Temperature(numberInKelvin);
      output += $", {temp.ToString()}";
    }

    // Catalysts come last and add nothing when there are none.
    output += GetCatalystSubstring();

    return output;
  }
}
