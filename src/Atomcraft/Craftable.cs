/*
 * Describes a crafted material by its per-unit ingredient costs. Helpers scale those costs by
 * stack size, work out how many units a player snapshot can afford, build a colored cost string
 * and read or set the unlock state in world save data. Craft sends a craft message with the
 * current inventory slot, the local player id and the game tick.
 */
using System.Collections.Generic;
namespace Atomcraft;
public class Craftable {
  public short MaterialTypeId;
  public List<MaterialCost> RequiredMaterials;
  public string LocIdDescription;
  public bool InDemo;
  public void Craft(int stackSize) {
    ClientMsg_Craft.SendMessage(MaterialTypeId, stackSize, Inventory.CurrentSlotIndex, Avatars.LocalPlayerId, Game.Tick);
  }

  /// <summary>
  /// Takes the minimum of owned / per-unit amount, using integer division. With 7 A at 2 each (3)
  /// and 10 B at 5 each (2), it returns (2, B). Ties keep the earlier ingredient, and an empty list
  /// returns (int.MaxValue, -1).
  /// </summary>
  public (int, short) GetMaxCraftableAmount(SimPlayerSnapshot playerSnapshot) {
    int maxCraftingAmount = int.MaxValue;
    short limitMaterialType = -1;
    foreach(MaterialCost materialCost in RequiredMaterials) {
      int requiredMaterialAmount = playerSnapshot.GetAmountOfMaterialType(materialCost.MaterialTypeId);

      int maxCraftableAmount = requiredMaterialAmount / materialCost.Amount;

      if(maxCraftableAmount < maxCraftingAmount) {
        limitMaterialType = materialCost.MaterialTypeId;
        maxCraftingAmount = maxCraftableAmount;
      }
    }

    return (maxCraftingAmount, limitMaterialType);
  }
  public CraftResultType CanCraft(SimPlayerSnapshot playerSnapshot, int stackSize) {
    // The free-craft cheat skips the material check, so the result is always Success.
    if(!Cheats.FreeCraftables) {
      List<MaterialCost> costs = GetMaterialCostForStackSize(stackSize);
      //check if player has enough materials
      bool hasMaterials = playerSnapshot.CanAffordMaterialCosts(costs);
      if(!hasMaterials) {
        return CraftResultType.Failed_InsufficientMaterialsForCost;
      }
    }

    return CraftResultType.Success;
  }

  /// <summary>
  /// Each per-unit amount is multiplied by the stack size, for example 3 per unit × 4 = 12.
  /// </summary>
  public List<MaterialCost> GetMaterialCostForStackSize(int stackSize) {
    var rt = new List<MaterialCost>();
    foreach(MaterialCost requiredMaterial in RequiredMaterials) {
      rt.Add(new MaterialCost(requiredMaterial.MaterialTypeId, requiredMaterial.Amount * stackSize));
    }

    return rt;
  }
  /// <summary>
  /// One line per ingredient, wrapped in red BBCode color tags when the local player has too
  /// little. The trailing newline is trimmed.
  /// </summary>
  public string GetCraftCost(int stackSize) {
    string rt = "";
    foreach(MaterialCost requirement in RequiredMaterials) {
      BaseMaterial mat = Utils.ToMaterial(requirement.MaterialTypeId);
      int costAmount = requirement.Amount * stackSize;
      bool sufficient = Game.LocalPlayerSnapshot.GetAmountOfMaterialType(requirement.MaterialTypeId) >= costAmount;
      if(!sufficient) {
        rt += "[color=ff0000]";
      }
      rt += $"{mat.GetLocalizedNameWithBackup()} x{costAmount}";
      if(!sufficient) {
        rt += "[/color]";
      }
      rt += "\n";
    }

    return rt.TrimEnd('\n');
  }
  public bool IsLocked() {
    return !IsUnlocked();
  }
  public bool IsUnlocked() {
    // With no world save, every craftable counts as locked.
    if(Game.SaveData_World == null) { return false; }
    // Unlock state is keyed by the material's name, not its id.
    return Game.SaveData_World.IsCraftableUnlocked(Utils.ToMaterial(MaterialTypeId).Name);
  }
  public void Unlock() {
    Game.SaveData_World.UnlockCraftable(Utils.ToMaterial(MaterialTypeId).Name);
  }
}
