/*
 * Hosts the NPC trade tab, made of four regular deal panels and one super deal panel. Init binds
 * the panels to category slots 0 to 3 and 4 and keeps them in static fields, which the static
 * OnBought relies on. Refresh reads the current NPC's saved deal states, looks up the settings for
 * each rolled deal identity and pushes them into the panels. Process and OnLocalizationChanged
 * forward the call to every panel.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft {
    public partial class NpcDealsWindow : Control, INpcTabWindow {
        /// <summary>
        /// Static, so every window instance and every Init call share one list. A panel's position
        /// in the list equals the category index it was given.
        /// </summary>
        private static List<NPCDeal> Deals = new();
        private static NPCSuperDeal SuperDeal;
        /// <summary>
        /// Set on each reroll and counted down by the delta passed to NPCDealState.Process.
        /// </summary>
        public static readonly float DEAL_COOLDOWN_TIME = 60;

        public NpcDealsWindow Init() {
            Deals.Add(GetNode<NPCDeal>("Deal1").Init(0));
            Deals.Add(GetNode<NPCDeal>("Deal2").Init(1));
            Deals.Add(GetNode<NPCDeal>("Deal3").Init(2));
            Deals.Add(GetNode<NPCDeal>("Deal4").Init(3));
            SuperDeal = GetNode<NPCSuperDeal>("SuperDeal").Init(4);
            return this;
        }

        public void OnLocalizationChanged() {
            foreach (var deal in Deals) {
                deal.OnLocalizationChanged();
            }
            SuperDeal.OnLocalizationChanged();
        }

        public void OnOpen() {
            Refresh();
            NPCWindow.WritePortraitTextFixedDuration(Tr(NPCWindow.NPCType.DialogueTree.LocIdTradeTabGreeting), 1);
        }

        /// <summary>
        /// Static, so it translates through Game.Instance rather than the window's own Tr.
        /// </summary>
        public static void OnBought() {
            NPCWindow.WritePortraitTextFixedDuration(Game.Instance.Tr(NPCWindow.NPCType.DialogueTree.LocIdTradeTabBought), 1);
        }

        /// <summary>
        /// An index outside the deal list is logged and ignored instead of throwing.
        /// </summary>
        public void ApplySettings(int categoryIndex, NPCDealSettings dealSettings, NPCDealState dealState) {
            if (categoryIndex >= 0 && categoryIndex < Deals.Count) {
                Deals[categoryIndex].ApplySettingsAndState(dealSettings, dealState, categoryIndex);
            }
            else {
                GD.PrintErr($"Invalid categoryIndex index: {categoryIndex}");
            }
        }

        public void ApplySuperDealSettings(NPCSuperDealSettings superDealSettings) {
            SuperDeal.ApplySettings(superDealSettings);
        }

        public void Refresh() {
            var npcType = NPCWindow.NPCType;
            if (npcType == null) {
                return;
            }
            // The saved state list is indexed directly by category, so it needs at least four
            // entries for the loop below.
            var npcState = Game.SaveData_World.GetNPCState(npcType.NPCActorTypeName).NPCDeals;
            var states = npcState.NPCDealStates;

            // The bound of 4 matches the four panels added in Init. A slot whose settings lookup
            // fails is skipped and keeps its previous settings.
            for (int catgoryIndex = 0; catgoryIndex < 4; catgoryIndex++) {
                if (catgoryIndex >= Deals.Count) {
                    GD.PrintErr($"Invalid NPCDealState category index {catgoryIndex} for NPC {npcType.NPCActorTypeName}");
                    continue;
                }
                var dealState = states[catgoryIndex];
                var dealSettings = npcType.GetNPCDealSettings(catgoryIndex, dealState.DealIdentity);
                if (dealSettings == null) {
                    GD.PrintErr($"Could not find NPCDealSettings for NPC {npcType.NPCActorTypeName} category {catgoryIndex} deal identity {dealState.DealIdentity}");
                    continue;
                }
                ApplySettings(catgoryIndex, dealSettings, dealState);
            }
            // All panels are refreshed again after settings are applied, so affordability
            // checkmarks follow the current player snapshot.
            ApplySuperDealSettings(npcType.SuperDeal);
            foreach (var deal in Deals) {
                deal.Refresh();
            }
            SuperDeal.Refresh();
        }

        public void Process(float delta) {
            foreach (var deal in Deals) {
                deal.Process(delta);
            }
            SuperDeal.Process(delta);
        }
    }
}
