/*
 * Upgrade holds a named chain of per-level costs, and the local player's saved level for that name
 * is used directly as the index of the next UpgradeLevel to buy. CanBuy first checks whether that
 * level has run past the chain and reports MaxLevelReached, otherwise it hands the snapshot and
 * the next level's costs to Simulation. UpgradeLevel keeps a material-id-to-count cost map and
 * turns it into tooltip text.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft
{
    public class Upgrade
    {
        public string Name; // Banner, Windows, Survival, Radar etc
        public List<UpgradeLevel> UpgradeCosts;

        /// <summary>
        /// A null cost list counts as zero levels.
        /// </summary>
        public int Levels
        {
            get
            {
                if(UpgradeCosts == null)
                {
                    return 0;
                }
                return UpgradeCosts.Count;
            }
        }

        /// <summary>
        /// level is the count already bought, so with three costs, levels 0 to 2 still have a next
        /// cost and level 3 or above is max.
        /// </summary>
        public bool IsMaxLevel(int level)
        {
            if(level >= UpgradeCosts.Count)
            {
                return true;
            }
            return false;
        }

        public CanBuyTestResult CanBuy
        {
            get
            {
                int level = Game.LocalPlayerSaveData.GetUpgradeLevel(Name);

                if (IsMaxLevel(level) == true)
                {
                    return CanBuyTestResult.MaxLevelReached;
                }

                // The saved level doubles as the index of the next cost to pay.
                return Simulation.CanBuyUpgradeLevel(Game.LocalPlayerSnapshot, UpgradeCosts[level]);
            }
        }
    }

    public class UpgradeLevel
    {
        public int ToolTypeId = -1;
        public string TooltipLocId; // Used for Upgrades tab tooltip
        public string LocIdDescription; // Displayed next to icon
        public Texture2D Icon;
        public Dictionary<short, int> Costs; // material id -> count
        public int CostCount { get { return Costs.Count; } } // The number of material types, not the number required
        public bool ForceShowCosts;
        public bool IsFullGameOnly;

        /// <summary>
        /// Builds one "Name xCount" line per material and trims the trailing newline, so an empty
        /// Costs map gives an empty string.
        /// </summary>
        public string GetCostStringForTooltip()
        {
            string text = "";
            foreach (KeyValuePair<short, int> kvp in Costs)
            {
                BaseMaterial m = Utils.ToMaterial(kvp.Key);
                int count = kvp.Value;
                text += $"{m.Name} x{count}\n";
            }

            return text.TrimEnd('\n');
        }
    }
}
