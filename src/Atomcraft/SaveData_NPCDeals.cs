/*
 * Keeps four deal states addressed by category index, with bounds-checked get and set.
 */
using Newtonsoft.Json;
using MessagePack;
using System.Collections.Generic;
using Godot;

namespace Atomcraft
{
    // Tracks NPC shopping diversity achievement eligibility info
    public class SaveData_NPCDeals
    {
        /// <summary>
        /// Four entries are created up front, so valid indices are 0 to 3. Outside that range the
        /// getter returns null, and the setter logs an error and changes nothing.
        /// </summary>
        public List<NPCDealState> NPCDealStates = new()
        {
            new NPCDealState(),
            new NPCDealState(),
            new NPCDealState(),
            new NPCDealState(),
        };

        public NPCDealState GetNPCDealState(int categoryIndex)
        {
            if (categoryIndex < 0 || categoryIndex >= NPCDealStates.Count)
            {
                return null;
            }
            return NPCDealStates[categoryIndex];
        }
        public void SetNPCDealState(int categoryIndex, NPCDealState dealState)
        {
            if (categoryIndex < 0 || categoryIndex >= NPCDealStates.Count)
            {
                GD.PrintErr($"SetNPCDealState: Invalid category index {categoryIndex} for NPCDealStates");
                return;
            }
            // Replaces the stored object outright; a null dealState is stored as given.
            NPCDealStates[categoryIndex] = dealState;
        }
    }
}
