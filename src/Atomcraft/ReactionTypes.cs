using System.Collections.Generic;
using Godot;

namespace Atomcraft;

/// <summary>
/// Static collection of reaction types that can be used in the game.
/// </summary>
public static class ReactionTypes {
  public static List<ReactionType> List { get; private set; }

  /// <summary>
  /// Dictionary mapping BaseMaterial names to lists of reactions that use it as an input.
  /// </summary>
  public static Dictionary<string, List<ReactionType>> ReactionTypesByInputMaterialTypeId { get; private set; }

  /// <summary>
  /// Dictionary mapping BaseMaterial names to lists of reactions that use it as an output.
  /// </summary>
  public static Dictionary<string, List<ReactionType>> ReactionTypesByOutputMaterialTypeId { get; private set; }

  /// <summary>
  /// Dictionary mapping BaseMaterial formulae to lists of reactions that use it as an input.
  /// </summary>
  public static Dictionary<string, List<ReactionType>> ReactionTypesByInputFormula { get; private set; }

  /// <summary>
  /// Dictionary mapping BaseMaterial formulae to lists of reactions that use it as an output.
  /// </summary>
  public static Dictionary<string, List<ReactionType>> ReactionTypesByOutputFormula { get; private set; }
  /// <summary>
  /// Initializes the ReactionTypes collection.
  /// </summary>
  public static void Init() {
    // Every collection is replaced rather than cleared, so calling Init again discards everything
    // loaded before.
    List = [];

    // Initialize dictionaries
    ReactionTypesByInputMaterialTypeId = [];
    ReactionTypesByOutputMaterialTypeId = [];
    ReactionTypesByInputFormula = [];
    ReactionTypesByOutputFormula = [];

    // Resources are loaded first, then the user directory. Both loads must finish before
    // PopulateDictionaries so the lookups cover reactions from both sources.
    FileManager.LoadReactionsFromResources();
    FileManager.LoadReactionsFromUserDirectory(false);

    // Populate dictionaries after loading
    PopulateDictionaries();
  }

  /// <summary>
  /// Populates the BaseMaterial-to-Reaction dictionaries from the loaded reactions.
  /// </summary>
  private static void PopulateDictionaries() {
    // The indexes are rebuilt only here. Reactions added later through Add stay out of them until
    // Init runs again.
    ReactionTypesByInputMaterialTypeId.Clear();
    ReactionTypesByOutputMaterialTypeId.Clear();
    ReactionTypesByInputFormula.Clear();
    ReactionTypesByOutputFormula.Clear();

    foreach (var reaction in List) {
      // Process Inputs
      foreach (string materialName in reaction.Inputs.Keys) {
        if (!ReactionTypesByInputMaterialTypeId.ContainsKey(materialName)) {
          ReactionTypesByInputMaterialTypeId[materialName] = [];
        }
        // The Contains guard keeps each reaction listed once per key.
        if (!ReactionTypesByInputMaterialTypeId[materialName].Contains(reaction)) {
          ReactionTypesByInputMaterialTypeId[materialName].Add(reaction);
        }

        // Also add by formula if the material exists
        BaseMaterial material = Utils.ToMaterial(materialName);
        if (material != null && material.Formula != null) {
          if (!ReactionTypesByInputFormula.ContainsKey(material.Formula)) {
            ReactionTypesByInputFormula[material.Formula] = [];
          }
          if (!ReactionTypesByInputFormula[material.Formula].Contains(reaction)) {
            ReactionTypesByInputFormula[material.Formula].Add(reaction);
          }
        }
      }

      // Process Outputs
      foreach (string materialName in reaction.Outputs.Keys) {
        if (!ReactionTypesByOutputMaterialTypeId.ContainsKey(materialName)) {
          ReactionTypesByOutputMaterialTypeId[materialName] = [];
        }
        if (!ReactionTypesByOutputMaterialTypeId[materialName].Contains(reaction)) {
          ReactionTypesByOutputMaterialTypeId[materialName].Add(reaction);
        }

        // Also add by formula if the material exists
        BaseMaterial material = Utils.ToMaterial(materialName);
        if (material != null && material.Formula != null) {
          if (!ReactionTypesByOutputFormula.ContainsKey(material.Formula)) {
            ReactionTypesByOutputFormula[material.Formula] = [];
          }
          if (!ReactionTypesByOutputFormula[material.Formula].Contains(reaction)) {
            ReactionTypesByOutputFormula[material.Formula].Add(reaction);
          }
        }
      }
    }
  }

  /// <summary>
  /// Adds a <see cref="ReactionType"/> to the list.
  /// </summary>
  /// <param name="reactionType">The reaction type to add.</param>
  /// <param name="overwrite">Whether to overwrite an existing reaction with the same name.</param>
  public static void Add(ReactionType reactionType, bool overwrite = false) {
    if (List == null) {
      GD.PrintErr("ReactionTypes list is not initialized. Call ReactionTypes.Init() first.");
      return;
    }
    for (int i = 0; i < List.Count; i++) {
      if (List[i].Name == reactionType.Name) {
        if (overwrite) {
          List[i] = reactionType;
          return;
        }
        return;
      }
    }
    List.Add(reactionType);
  }

  /// <summary>
  /// Gets a <see cref="ReactionType"/> by its name.
  /// </summary>
  /// <param name="name">The name of the reaction type.</param>
  /// <returns>The reaction type if found, otherwise null.</returns>
  public static ReactionType GetByName(string name) {
    foreach (var reactionType in List) {
      if (reactionType.Name == name) {
        return reactionType;
      }
    }
    return null;
  }

  /// <summary>
  /// Gets reactions that use a specific BaseMaterial as an input.
  /// </summary>
  /// <param name="formula">The formula of the input material.</param>
  /// <returns>List of reaction types that use the material as an input, or an empty list if none found.</returns>
  public static List<ReactionType> GetByInputFormula(string formula) {
    if (ReactionTypesByInputFormula.ContainsKey(formula)) {
      return ReactionTypesByInputFormula[formula];
    }
    return [];
  }

  /// <summary>
  /// Gets reactions that use a specific BaseMaterial as an output.
  /// </summary>
  /// <param name="formula">The formula of the output material.</param>
  /// <returns>List of reaction types that use the material as an output, or an empty list if none found.</returns>
  public static List<ReactionType> GetByOutputFormula(string formula) {
    if (ReactionTypesByOutputFormula.ContainsKey(formula)) {
      return ReactionTypesByOutputFormula[formula];
    }
    return [];
  }

  /// <summary>
  /// Gets reactions that use a specific BaseMaterial as an input.
  /// </summary>
  /// <param name="baseMaterialName">The name of the input material.</param>
  /// <returns>List of reaction types that use the material as an input, or an empty list if none found.</returns>
  public static List<ReactionType> GetByInputMaterialTypeId(string baseMaterialName) {
    if (ReactionTypesByInputMaterialTypeId.ContainsKey(baseMaterialName)) {
      return ReactionTypesByInputMaterialTypeId[baseMaterialName];
    }
    return [];
  }

  /// <summary>
  /// Gets reactions that use a specific BaseMaterial as an output.
  /// </summary>
  /// <param name="baseMaterialName">The name of the output material.</param>
  /// <returns>List of reaction types that use the material as an output, or an empty list if none found.</returns>
  public static List<ReactionType> GetByOutputMaterialTypeId(string baseMaterialName) {
    if (ReactionTypesByOutputMaterialTypeId.ContainsKey(baseMaterialName)) {
      return ReactionTypesByOutputMaterialTypeId[baseMaterialName];
    }
    return [];
  }

  /// <summary>
  /// Returns a list of material names that are only used as outputs and never as inputs in any reaction.
  /// </summary>
  public static List<string> GetOutputOnlyMaterialNames() {
    HashSet<string> inputSet = [];
    HashSet<string> outputSet = [];
    foreach (var reactionType in List) {
      foreach (var input in reactionType.Inputs.Keys)
        inputSet.Add(input);
      foreach (var output in reactionType.Outputs.Keys)
        outputSet.Add(output);
    }
    var outputOnly = new List<string>();
    foreach (var output in outputSet) {
      if (!inputSet.Contains(output))
        outputOnly.Add(output);
    }
    return outputOnly;
  }
}
