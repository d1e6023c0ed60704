/*
 * Displays one NPC deal that trades up to three material costs for a single tool. Init binds the
 * child nodes and the button handler. ApplySettings stores an NPCSuperDealSettings and calls
 * Refresh, which fills the price slots, hides unused ones, sets the output icon and marks the deal
 * out of stock when the local player already owns the tool. Process recolors the background on
 * hover according to CanBuy and shows a tooltip for a hovered price or the output icon. Pressing
 * the button checks CanBuy again before it sends the deal message and notifies the deals window.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft;

public partial class NPCSuperDeal : Control
{
    private List<UIPrice> Prices = [];
    private NinePatchRect NinePatchRect;
    private static Texture2D UnhoveredBG = ResourceLoader.Load<Texture2D>("res://Art/UI/ui_upgrade_gray.png");
    private static Texture2D HoveredCanBuyBG = ResourceLoader.Load<Texture2D>("res://Art/UI/ui_upgrade_green.png");
    private static Texture2D HoveredCannotBuyBG = ResourceLoader.Load<Texture2D>("res://Art/UI/ui_upgrade_red.png");
    private TextureRect OutputTextureRect;
    private Button Button;
    private Control OutOfStock;
    private NPCSuperDealSettings Settings;
    private int DealIndex;

    /// <summary>
    /// Init must run before ApplySettings, Refresh or Process, because they use the nodes it looks
    /// up. It returns this so the caller can chain the call.
    /// </summary>
    public NPCSuperDeal Init(int dealIndex)
    {
        DealIndex = dealIndex;
        var inputs = GetNode<Control>("Input");
        // The three fixed slots set Prices.Count, and Refresh shows no more costs than that.
        Prices.Add(inputs.GetNode<UIPrice>("Price1").Init());
        Prices.Add(inputs.GetNode<UIPrice>("Price2").Init()); 
        Prices.Add(inputs.GetNode<UIPrice>("Price3").Init());

        OutputTextureRect = GetNode<TextureRect>("OutputTextureRect");
        Button = GetNode<Button>("Button");
        Button.Pressed += OnButtonPressed;

        NinePatchRect = GetNode<NinePatchRect>("NinePatchRect");
        OutOfStock = GetNode<Control>("OutOfStock");

        return this;
    }

    public void OnLocalizationChanged()
    {
        foreach (var price in Prices)
        {
            price.OnLocalizationChanged();
        }
    }

    private void OnButtonPressed()
    {
        // A press before ApplySettings does nothing.
        if (Settings == null)
        {
            return;
        }

        // CanBuy is checked again here because Refresh only disables the button for a tool the
        // player already owns, not for missing materials or full equipment space.
        if (!Settings.CanBuy())
        {
            GD.Print("Cannot buy NPCSuperDeal: requirements not met");
            return;
        }

        // All required items match, send buy message
        ClientMsg_NpcDeal.SendMessage(0, 0, NPCWindow.NPCType.NPCActorTypeName, true, Game.LocalPlayerSnapshot.PlayerId, Game.Tick);
        // The window is notified right after the message is sent, without waiting for any reply.
        NpcDealsWindow.OnBought();
    }

    

    public void ApplySettings(NPCSuperDealSettings settings)
    {
        Settings = settings;
        Refresh();
    }

    public void Refresh()
    {
        if (Settings == null)
        {
            GD.PrintErr("Cannot refresh NPCSuperDeal: Settings is null");
            return;
        }

        // An unknown tool name stops Refresh before the stock, price and icon state change, so
        // whatever the previous settings showed stays on screen.
        var toolType = Data.ToolTypes.Get(Settings.OutputToolTypeName);
        if (toolType == null)
        {
            GD.PrintErr($"ToolType {Settings.OutputToolTypeName} not found for NPCSuperDeal");
            return;
        }

        int toolTypeId = Data.ToolTypes.GetIDFromName(Settings.OutputToolTypeName);
        // When the player already owns the tool, the button is disabled but the prices below are
        // still filled in.
        if (Game.LocalPlayerSnapshot.HasEquipment(toolTypeId))
        {
            OutOfStock.Visible = true;
            Button.Disabled = true;
        }
        else
        {
            OutOfStock.Visible = false;
            Button.Disabled = false;
        }

        for (int i = 0; i < Prices.Count; i++)
        {
            // For example, with two costs, slots 0 and 1 show each cost with its own checkmark,
            // and slot 2 is hidden.
            if (i < Settings.InputMaterialCosts.Count)
            {
                Prices[i].SetPrice(Settings.InputMaterialCosts[i]);
                bool havemats = Game.LocalPlayerSnapshot.CanAffordMaterialCost(Settings.InputMaterialCosts[i]);
                Prices[i].ShowCheckmark(havemats);
                Prices[i].Visible = true;
            }
            else
            {
                Prices[i].Visible = false;
            }
        }

        if (Settings.OutputToolTypeName != null)
        {
            OutputTextureRect.Texture = toolType.ToolbarIcon;
        }
        else
        {
            GD.PrintErr("OutputToolType is null in NPCSuperDealSettings");
            OutputTextureRect.Texture = null;
        }
    }

    /// <summary>
    /// The test uses global coordinates, so the control's position inside parent containers does
    /// not shift it.
    /// </summary>
    bool IsHovered => GetGlobalRect().HasPoint(GetGlobalMousePosition());

    public void Process(float delta)
    {
        if (Settings == null)
        {
            return;
        }

        // The gray background is set again on every unhovered call, so the color follows the mouse
        // without enter or exit signals.
        if (!IsHovered)
        {
            NinePatchRect.Texture = UnhoveredBG;
            return;
        }

        // Is hovered
        if (Settings.CanBuy())
        {
            NinePatchRect.Texture = HoveredCanBuyBG;
        }
        else
        {
            NinePatchRect.Texture = HoveredCannotBuyBG;
        }

        // Tooltips
        int toolTypeId = Data.ToolTypes.GetIDFromName(Settings.OutputToolTypeName);
        // An out-of-stock deal still gets the hover color but shows no tooltips.
        if (Game.LocalPlayerSnapshot.HasEquipment(toolTypeId))
        {
            return;
        }

        for (int i = 0; i < Prices.Count; i++)
        {
            var price = Prices[i];
            // Checking Visible skips hidden slots, which keeps i within the costs that Refresh
            // laid out. The break limits the tooltip to one price.
            if (price.Visible && price.IsHovered())
            {
                string text = "";
                var priceSettings = Settings.InputMaterialCosts[i];
                string materialName = priceSettings.MaterialTypeId.ToMaterial().GetLocalizedNameWithBackup();
                string amountText = priceSettings.Amount.GetMaterialAmountString();
                text = $"{materialName} x{amountText}";
                Gameplay.Tooltip.Show(text, GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
                break;
            }
        }

        // This check runs after the price loop, so when the mouse is inside both rects, the output
        // tooltip's Show call comes last.
        if (OutputTextureRect.GetGlobalRect().HasPoint(GetGlobalMousePosition()) && Settings.OutputToolTypeName != null)
        {
            var toolType = Data.ToolTypes.Get(Settings.OutputToolTypeName);
            Gameplay.Tooltip.Show(Tr(toolType.LocId), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
        }
    }
}
