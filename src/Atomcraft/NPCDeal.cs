/*
 * Displays one NPC trade offer as a UI panel and lets the local player buy it. NpcDealsWindow
 * calls Init once with the panel's category slot, then calls ApplySettingsAndState. That binds an
 * NPCDealSettings (what is paid and received) and an NPCDealState (which deal is rolled and its
 * restock timer), and fills the input and output widgets through Refresh. Each frame Process swaps
 * the hover background and shows tooltips. Pressing the button rechecks CanBuy against the local
 * player snapshot and sends a deal message.
 */
using Godot;

namespace Atomcraft {
    public partial class NPCDeal : Control {
        /// <summary>
        /// Loaded once for all instances. Process shows gray when the panel is not hovered, green
        /// when it is hovered and CanBuy passes, and red when it is hovered but CanBuy fails.
        /// </summary>
        private static Texture2D UnhoveredBG = ResourceLoader.Load<Texture2D>("res://Art/UI/ui_upgrade_gray.png");
        private static Texture2D HoveredCanBuyBG = ResourceLoader.Load<Texture2D>("res://Art/UI/ui_upgrade_green.png");
        private static Texture2D HoveredCannotBuyBG = ResourceLoader.Load<Texture2D>("res://Art/UI/ui_upgrade_red.png");
        /// <summary>
        /// Each hover test compares the mouse with that control's global rectangle, so it holds
        /// wherever the panel sits in the window.
        /// </summary>
        private bool IsHovered => GetGlobalRect().HasPoint(GetGlobalMousePosition());
        private bool IsHoveringInput => Input.GetGlobalRect().HasPoint(GetGlobalMousePosition());
        private bool IsHoveringOutput => Output.GetGlobalRect().HasPoint(GetGlobalMousePosition());
        private NinePatchRect NinePatchRect;
        private TextureRect InputTextureRect;
        private TextureRect OutputTextureRect;
        private Control Input;
        private Control Output;
        private UIPrice InputPrice;
        private UIPrice OutputPrice;
        private Button Button;
        private Control OutOfStock;
        private NPCDealSettings Settings;
        private NPCDealState DealState;
        private int CategoryIndex;
        private int DealIndex;

        /// <summary>
        /// Must run before any other member, because every cached node and the button handler are
        /// set here. It returns the instance so the caller can add it to its list in one
        /// expression.
        /// </summary>
        public NPCDeal Init(int categoryIndex) {
            this.CategoryIndex = categoryIndex;
            NinePatchRect = GetNode<NinePatchRect>("NinePatchRect");
            Input = GetNode<Control>("Input");
            Output = GetNode<Control>("Output");
            InputTextureRect = Input.GetNode<TextureRect>("InputTextureRect");
            OutputTextureRect = Output.GetNode<TextureRect>("OutputTextureRect");
            InputPrice = Input.GetNode<UIPrice>("InputPrice").Init();
            OutputPrice = Output.GetNode<UIPrice>("OutputPrice").Init();
            Button = GetNode<Button>("Button");
            Button.Pressed += OnButtonPressed;
            OutOfStock = GetNode<Control>("OutOfStock");
            return this;
        }

        public void OnLocalizationChanged() {
            InputPrice.OnLocalizationChanged();
            OutputPrice.OnLocalizationChanged();
        }

        /// <summary>
        /// Settings stays null until ApplySettingsAndState runs, so pressing an unbound panel does
        /// nothing. Requirements are checked again here because the button's enabled state only
        /// follows the restock timer, not affordability.
        /// </summary>
        private void OnButtonPressed() {
            if (Settings == null) {
                return;
            }
            if (!Settings.CanBuy()) {
                GD.Print("Cannot buy NPCDeal: requirements not met");
                return;
            }

            // Only a message is sent; no materials or tools change here. The NPC's reply text is
            // shown right away.
            ClientMsg_NpcDeal.SendMessage(CategoryIndex, DealIndex, NPCWindow.NPCType.NPCActorTypeName, false, Game.LocalPlayerSnapshot.PlayerId, Game.Tick);
            NpcDealsWindow.OnBought();
        }

        /// <summary>
        /// Out-of-stock display is decided from the timer only at this moment. The panel stays
        /// disabled, even after the timer reaches zero, until this runs again, for example from
        /// NpcDealsWindow.Refresh.
        /// </summary>
        public void ApplySettingsAndState(NPCDealSettings settings, NPCDealState dealState, int dealIndex) {
            Settings = settings;
            this.DealState = dealState;
            // The index sent on purchase is the rolled deal identity; the panel's slot is kept
            // separately in CategoryIndex.
            this.DealIndex = dealState.DealIdentity;
            if (this.DealState.TimeUntilDealIsSet > 0) {
                OutOfStock.Visible = true;
                Button.Disabled = true;
            }
            else {
                OutOfStock.Visible = false;
                Button.Disabled = false;
            }
            Refresh();
        }

        /// <summary>
        /// Each side shows either a price widget for a material or a tool icon for a tool. The
        /// other widget is hidden, so a panel rebound to a different deal shows no stale content.
        /// </summary>
        public void Refresh() {
            if (Settings == null) {
                GD.PrintErr("Cannot refresh NPCDeal: Settings is null");
                return;
            }
            switch (Settings.InputType) {
                case NPCDealInputType.Material:
                    InputTextureRect.Visible = false;
                    var materialCost = Settings.InputMaterialCost;
                    InputPrice.SetPrice(materialCost);
                    // Only the input side gets an affordability checkmark, because the output is
                    // what the player receives.
                    bool affordable = Game.LocalPlayerSnapshot.CanAffordMaterialCost(materialCost);
                    InputPrice.ShowCheckmark(affordable);
                    InputPrice.Visible = true;
                    break;
                case NPCDealInputType.Tool:
                    InputTextureRect.Visible = true;
                    var toolType = Data.ToolTypes.Get(Settings.InputToolTypeName);
                    InputTextureRect.Texture = toolType.ToolbarIcon;
                    InputPrice.Visible = false;
                    break;
            }
            switch (Settings.OutputType) {
                case NPCDealOutputType.Material:
                    OutputTextureRect.Visible = false;
                    var materialCost = Settings.OutputMaterialCost;
                    OutputPrice.SetPrice(materialCost);
                    OutputPrice.Visible = true;
                    break;
                case NPCDealOutputType.Tool:
                    OutputTextureRect.Visible = true;
                    var toolType = Data.ToolTypes.Get(Settings.OutputToolTypeName);
                    OutputTextureRect.Texture = toolType.ToolbarIcon;
                    OutputPrice.Visible = false;
                    break;
            }
        }

        /// <summary>
        /// Out-of-stock panels are skipped entirely, so their background keeps the texture last set
        /// and they show no tooltips.
        /// </summary>
        public void Process(float delta) {
            if (Settings == null) {
                return;
            }
            if (DealState == null) {
                return;
            }
            if (OutOfStock.Visible) {
                return;
            }
            if (!IsHovered) {
                NinePatchRect.Texture = UnhoveredBG;
            }
            else {
                if (Settings.CanBuy()) {
                    NinePatchRect.Texture = HoveredCanBuyBG;
                }
                else {
                    NinePatchRect.Texture = HoveredCannotBuyBG;
                }

                // Tooltips appear only while the deal is available. Input and output are each
                // tested against their own rectangle.
                if (DealState.TimeUntilDealIsSet <= 0) {
                    if (IsHoveringInput) {
                        switch (Settings.InputType) {
                            case NPCDealInputType.Material:
                                string priceText = InputPrice.GetCostStringForTooltip();
                                // Material tooltips translate the price widget's cost string,
                                // while tool tooltips translate the tool's localization id.
                                Gameplay.Tooltip.Show(Tr(priceText), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
                                break;
                            case NPCDealInputType.Tool:
                                var toolType = Data.ToolTypes.Get(Settings.InputToolTypeName);
                                Gameplay.Tooltip.Show(Tr(toolType.LocId), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
                                break;
                        }
                    }
                    if (IsHoveringOutput) {
                        switch (Settings.OutputType) {
                            case NPCDealOutputType.Material:
                                string priceText = OutputPrice.GetCostStringForTooltip();
                                Gameplay.Tooltip.Show(Tr(priceText), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
                                break;
                            case NPCDealOutputType.Tool:
                                var toolType = Data.ToolTypes.Get(Settings.OutputToolTypeName);
                                Gameplay.Tooltip.Show(Tr(toolType.LocId), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
                                break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Data for one deal. InputType selects whether InputMaterialCost or InputToolTypeName is used,
    /// and OutputType does the same for the output fields.
    /// </summary>
    public class NPCDealSettings {
        public NPCDealInputType InputType;
        public MaterialCost InputMaterialCost;
        public string InputToolTypeName;
        public NPCDealOutputType OutputType;
        public MaterialCost OutputMaterialCost;
        public string OutputToolTypeName;

        /// <summary>
        /// Both sides must pass. For example, with an input cost of 3 of a material and 5 held, 5
        /// &gt;= 3 passes, but the result is still false if the output is a tool and
        /// HasSpaceForEquipment fails. An enum value not covered by a switch leaves its flag false.
        /// </summary>
        public bool CanBuy() {
            bool inputSatisfied = false;
            switch (InputType) {
                case NPCDealInputType.Material:
                    var materialCost = InputMaterialCost;
                    if (Game.LocalPlayerSnapshot.GetAmountOfMaterial(materialCost.MaterialTypeId) >= materialCost.Amount) {
                        inputSatisfied = true;
                    }
                    break;
                case NPCDealInputType.Tool:
                    // A tool input is met only when the player already owns that equipment.
                    var toolTypeId = Data.ToolTypes.GetIDFromName(InputToolTypeName);
                    if (Game.LocalPlayerSnapshot.HasEquipment(toolTypeId)) {
                        inputSatisfied = true;
                    }
                    break;
            }

            bool outputSatisfied = false;
            switch (OutputType) {
                case NPCDealOutputType.Material:
                    outputSatisfied = true; // Always satisfied, just execute deal
                    break;
                case NPCDealOutputType.Tool:
                    if (Game.LocalPlayerSnapshot.HasSpaceForEquipment()) {
                        outputSatisfied = true;
                    }
                    break;
            }
            return inputSatisfied && outputSatisfied;
        }
    }

    /// <summary>
    /// Tracks which deal is rolled for one category slot and the time left before it can be bought
    /// again.
    /// </summary>
    public class NPCDealState {
        public int DealIdentity;
        public float TimeUntilDealIsSet;

        /// <summary>
        /// numPossibleDeals must be positive, because modulo by zero throws. With 4 deals and old
        /// identity 2, a draw of 10 gives 10 % 4 = 2 and is redrawn, then a draw of 7 gives 3. With
        /// a single deal the loop stops after one draw, giving 0.
        /// </summary>
        public void RerollDealIdentityAndResetTimer(int numPossibleDeals) {
            var oldDealIndex = DealIdentity;
            do {
                DealIdentity = (int)(GD.Randi() % numPossibleDeals);
            } while (DealIdentity == oldDealIndex && numPossibleDeals > 1);

            // Every reroll starts a full cooldown, and NPCDeal shows the panel as out of stock for
            // that time.
            TimeUntilDealIsSet = NpcDealsWindow.DEAL_COOLDOWN_TIME;
        }

        /// <summary>
        /// Counting stops once the timer is no longer positive, but it can end slightly below zero:
        /// 0.01 minus a delta of 0.016 gives -0.006. Readers only test &gt; 0 or &lt;= 0.
        /// </summary>
        public void Process(float delta) {
            if (TimeUntilDealIsSet > 0) {
                TimeUntilDealIsSet -= delta;
            }
        }
    }
}
