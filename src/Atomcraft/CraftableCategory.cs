/*
 * Plain data for a crafting category: localization ids, icon, member material ids, costs and
 * upgrade name.
 */
using Godot;
using System.Collections.Generic;
namespace Atomcraft;
public class CraftableCategory {
  public string LocId;
  public string LocIdTitle;
  public string LocIdDescription;
  public Texture2D Icon;
  public List<int> MaterialTypeIds;
  public int CostsRequired;
  public List<MaterialCost> Costs;
  public string UpgradeName;
}
