/*
 * Drives the spaceship tab of an NPC window, showing either a broken panel with a repair cost and
 * Give button or a repaired panel, based on the NPC's saved IsShipRepaired flag. Calls run in the
 * order Init, ApplySettings, then Refresh through OnOpen or OnLocalizationChanged. Refresh does
 * nothing until ApplySettings has set NPCType. Pressing Give only sends a repair request message,
 * and the view changes only when Refresh next runs.
 */
using Godot;
using MessagePack;
using System;
using static Atomcraft.InputBinding.InputBindingUtils;

namespace Atomcraft
{
    public partial class NpcSpaceshipWindow : Control, INpcTabWindow
    {
        private TextureRect Ship;
        private Control BrokenPanel;
        private Control FixedPanel;
        private LocalizedLabel LabelBroken;
        private LocalizedLabel LabelShipRepaired;
        private LocalizedLabel LabelRewards;
        private LocalizedLabel LabelGive;
        private MaterialCostUIElement MaterialCostUIElement;
        private Button ButtonGive;
        private NPCType NPCType;
        /// <summary>
        /// Refresh and RefreshMessage set this from save data, and Process reads it to decide
        /// whether cost tooltips apply. It stays false until the first Refresh.
        /// </summary>
        private bool IsRepaired;

        public NpcSpaceshipWindow Init()
        {
            this.BrokenPanel = GetNode<Control>("BrokenPanel");
            this.FixedPanel = GetNode<Control>("FixedPanel");
            this.LabelBroken = GetNode<LocalizedLabel>("BrokenPanel/Label").Init("NPC_SPACESHIP_LABEL_HELP_REPAIR");
            this.LabelShipRepaired = GetNode<LocalizedLabel>("FixedPanel/LabelShipRepaired").Init("NPC_SPACESHIP_LABEL_SHIP_REPAIRED");
            this.LabelRewards = GetNode<LocalizedLabel>("FixedPanel/LabelRewards").Init("NPC_SPACESHIP_LABEL_REWARDS");
            this.Ship = GetNode<TextureRect>("Ship");
            this.MaterialCostUIElement = this.BrokenPanel.GetNode<MaterialCostUIElement>("MaterialCostUIElement").Init();
            this.ButtonGive = this.BrokenPanel.GetNode<Button>("ButtonGive");
            this.ButtonGive.Pressed += OnButtonGivePressed;
            this.LabelGive = this.ButtonGive.GetNode<LocalizedLabel>("Label").Init("NPC_SPACESHIP_LABEL_BUTTON_GIVE");
            return this;
        }

        public void OnLocalizationChanged()
        {
            this.LabelBroken.OnLocalizationChanged();
            this.LabelShipRepaired.OnLocalizationChanged();
            this.LabelRewards.OnLocalizationChanged();
            this.LabelGive.OnLocalizationChanged();
            this.MaterialCostUIElement.OnLocalizationChanged();
            // Refresh rewrites the label texts with Tr and posts the greeting again in the new
            // language.
            this.Refresh();
        }


        public void ApplySettings(NPCType npcType)
        {
            this.NPCType = npcType;

            // Get Ship Type based on NPCType
            var shipTypeName = npcType.NPCSpaceshipTypeName;
            var shipType = Data.NPCSpaceshipTypes.Get(shipTypeName);
            // When the type is missing, NPCType has already been updated, but the cost element
            // keeps whatever it showed before.
            if (shipType == null)
            {
                GD.PrintErr($"NpcSpaceshipWindow.ApplySettings: Could not find spaceship type for NPC {npcType.NPCActorTypeName}");
                return;
            }


            this.MaterialCostUIElement.Show(shipType.RepairCost);
        }

        public void OnOpen()
        {
            this.Refresh();
        }

        private void RefreshMessage()
        {
            // Set the Portrait message
            var npcName = NPCType.NPCActorTypeName;
            var npcState = Game.SaveData_World.GetNPCState(npcName);
            // A missing NPC state counts as not repaired, so an NPC with no saved state shows the
            // broken panel.
            this.IsRepaired = npcState?.IsShipRepaired ?? false;
            if (this.IsRepaired)
            {
                var locId = NPCWindow.NPCType.DialogueTree.LocIdSpaceshipRepairTabCompleteGreeting;
                // The greeting depends on the repair state; both versions are translated with Tr
                // and written to the portrait with a 1.0 duration.
                NPCWindow.WritePortraitTextFixedDuration(this.Tr(locId), 1.0f);
            }
            else
            {
                var locId = NPCWindow.NPCType.DialogueTree.LocIdSpaceshipRepairTabGreeting;
                NPCWindow.WritePortraitTextFixedDuration(this.Tr(locId), 1.0f);
            }
        }

        private void OnButtonGivePressed()
        {
            var npcName = NPCType.NPCActorTypeName;
            // Only a request is sent here, tagged with the local player id and the current
            // simulation tick; this window changes nothing itself.
            ClientMsg_RepairNPCShip.SendMessage(npcName, Game.LocalPlayerId, Simulation.CurrentState.Tick);
        }

        public void Refresh()
        {
            // Without a local player snapshot, or without an NPCType from ApplySettings, the whole
            // refresh is skipped and the panels stay as they were.
            if (Game.LocalPlayerSnapshot == null)
                return;

            if (this.NPCType == null)
                return;

            // This is set even when the ship is repaired, although the button then sits in the
            // hidden BrokenPanel.
            this.ButtonGive.Disabled = !this.MaterialCostUIElement.CanAfford();

            // Get Ship Type based on NPCType
            var npcName = NPCType.NPCActorTypeName;
            var npcState = Game.SaveData_World.GetNPCState(npcName);
            this.IsRepaired = npcState?.IsShipRepaired ?? false;
            var shipTypeName = NPCType.NPCSpaceshipTypeName;
            var shipType = Data.NPCSpaceshipTypes.Get(shipTypeName);

            // States
            this.Ship.Texture = this.IsRepaired ? shipType.Repaired : shipType.Broken;
            this.BrokenPanel.Visible = !this.IsRepaired;
            this.FixedPanel.Visible = this.IsRepaired;
            this.LabelBroken.Text = this.Tr("NPC_SPACESHIP_LABEL_HELP_REPAIR");
            this.LabelShipRepaired.Text = this.Tr("NPC_SPACESHIP_LABEL_SHIP_REPAIRED");
            this.LabelRewards.Text = this.Tr("NPC_SPACESHIP_LABEL_REWARDS");
            this.LabelGive.Text = this.Tr("NPC_SPACESHIP_LABEL_BUTTON_GIVE");

            // Dialogue
            this.RefreshMessage();
        }

        public void Process(float delta)
        {
            if (!this.IsRepaired)
            {
                // The hit test has two steps: first the whole cost element's rect in BrokenPanel's
                // local coordinates, then each initialized price entry's Region in that entry's
                // own coordinates.
                var mousePosition = this.BrokenPanel.GetLocalMousePosition();
                var rect = this.MaterialCostUIElement.GetRect();
                if (rect.HasPoint(mousePosition))
                {
                    foreach (var uiPrice in this.MaterialCostUIElement.UIPrices)
                    {
                        if (uiPrice.IsInitialized)
                        {
                            var mousePositionRect = uiPrice.GetLocalMousePosition();
                            // A hit shows that entry's cost tooltip at the global mouse position
                            // plus HubWindow.TOOLTIP_OFFSET.
                            if (uiPrice.Region.GetRect().HasPoint(mousePositionRect))
                                Gameplay.Tooltip.Show(uiPrice.GetCostStringForTooltip(), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
                        }
                    }
                }
            }
        }
    }
}
