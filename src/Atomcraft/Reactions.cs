/*
 * Builds the Reaction list from the already loaded ReactionTypes.List, then attaches each reaction
 * to the material named by its PrimaryInput. A separate pass then has each of those materials run
 * ConvertReactionList. ReactionTypes.Init must run first.
 */
using System.Collections.Generic;
using Godot;

namespace Atomcraft;

///<summary>
/// Static Reactions class that holds a list of reactions.
/// </summary>
public static class Reactions {
  public static List<Reaction> List;

  public static void Init() {
    // An existing list is kept, and Add is called without overwrite, so entries are appended to
    // it.
    if (List == null) {
      List = [];
    }
    foreach (var reaction in ReactionTypes.List) {
      Add(reaction);
    }

    foreach (var reaction in List) {
      BaseMaterial baseMaterial = Materials.TryGetBaseMaterial(Materials.ToMaterialTypeId(reaction.PrimaryInput));

      if (baseMaterial == null) {
        GD.PrintErr("Material not found: " + reaction.PrimaryInput + $" in reaction: {reaction.Name}");
        continue;
      } else {
        baseMaterial.AddReaction(reaction);
      }
    }

    // This runs only after every reaction is attached. A material that is the primary input of
    // several reactions gets ConvertReactionList once per reaction.
    foreach (var reaction in List) {
      BaseMaterial baseMaterial = Materials.TryGetBaseMaterial(Materials.ToMaterialTypeId(reaction.PrimaryInput));

      if (baseMaterial == null) {
        GD.PrintErr("Material not found: " + reaction.PrimaryInput + $" in reaction: {reaction.Name}");
        continue;
      } else {
        baseMaterial.ConvertReactionList();
      }
    }
  }

  /// <summary>
  /// With overwrite, the first entry with the same name is replaced. Otherwise, or when no name
  /// matches, the reaction is appended even if that name already exists.
  /// </summary>
  public static Reaction Add(ReactionType reactionType, bool overwrite = false) {
    Reaction reaction = Utils.ToReaction(reactionType);
    List ??= [];

    if (overwrite) {
      for (int i = 0; i < List.Count; i++) {
        if (List[i].Name == reaction.Name) {
          List[i] = reaction;
          return reaction;
        }
      }
    }

    List.Add(reaction);
    return reaction;
  }
}
