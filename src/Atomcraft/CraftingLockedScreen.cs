/*
 * Shows an overlay on the crafting tab while the local spaceship's crafting system is not
 * functional, listing the repair's material costs and whether the player can afford each one.
 * SetPrices fills the price slots and their checkmarks. Refresh then picks one of three states
 * from the ship state and the visible slots, so prices should be set before refreshing. While the
 * overlay is visible, Process shows a cost tooltip for any initialised price slot under the mouse.
 */
namespace Atomcraft;

using Godot;
using System;
using System.Collections.Generic;

public partial class  CraftingLockedScreen : Control
{
    private Label       LabelTitle;
    private Label       LabelDescription;
    private TextureRect ShipIcon;
    private TextureRect Checkmark;

    private List<UIPrice> PriceSlots;
    /// <summary>
    /// This many visible prices must be affordable before the screen switches to its can-afford
    /// state; the count is also shown in the description text.
    /// </summary>
    private const int REQUIRED_PRICES = 3;

    private static Vector2 TOOLTIP_OFFSET = new Vector2(16, 16);

    private CraftingLockedScreenState State;

    public CraftingLockedScreen Init()
    {
        LabelTitle       = GetNode<Label>("LabelTitle");
        LabelDescription = GetNode<Label>("LabelDescription");
        ShipIcon         = GetNode<TextureRect>("ShipIcon");
        Checkmark        = GetNode<TextureRect>("Checkmark");

        PriceSlots       = new List<UIPrice>();
        // Creates one slot per system level, from 0 to the maximum, bound to child nodes named
        // Price_1 upward.
        for (int i = 0; i < Game.SpaceshipSystemMaxLevel + 1; i++)
        {
            UIPrice price = GetNode<UIPrice>($"Price_{i + 1}").Init();
            PriceSlots.Add(price);
        }

        return this;
    }

    public void SetPrices(List<MaterialCost> costs)
    {
        // Every slot is hidden first, so slots left over from an earlier, longer cost list do not
        // stay on screen.
        foreach (var priceSlot in PriceSlots)
            priceSlot.Visible = false;

        GD.Print($"CraftingWindow->SetPrices: setting {costs.Count} prices");
        GD.Print($"CraftingWindow->SetPrices: costs = " + String.Join(", ", costs));

        // Costs beyond the number of slots are dropped, and without a player snapshot every
        // checkmark is cleared.
        for (int i = 0; i < costs.Count && i < PriceSlots.Count; i++)
        {
            PriceSlots[i].SetPrice(costs[i]);

            if (Game.LocalPlayerSnapshot != null)
            {
                bool canAfford = Game.LocalPlayerSnapshot.CanAffordMaterialCost(PriceSlots[i].MaterialCost);
                PriceSlots[i].ShowCheckmark(canAfford);
            }
            else
            {
                PriceSlots[i].ShowCheckmark(false);
            }
        }
    }

    private CraftingLockedScreenState RefreshState()
    {
        bool canAffordCondition(int count) => count >= REQUIRED_PRICES;

        // Crafting system is functional, the locked screen should be hidden
        if (Game.LocalSpaceship.SystemsState.IsCraftingFunctional)
            return CraftingLockedScreenState.Unlocked;

        // Crafting system is not functional, check if player has enough material to fix it
        else {
            int affordablePricesCount = 0;

            foreach (var price in PriceSlots)
            {
                // Only slots that SetPrices made visible are counted; with no player snapshot
                // nothing is counted, which gives CannotAfford.
                if (price.Visible == false)
                    continue;

                if (Game.LocalPlayerSnapshot == null)
                    continue;

                if (Game.LocalPlayerSnapshot.CanAffordMaterialCost(price.MaterialCost))
                {
                    affordablePricesCount += 1;
                    // Stops once the third affordable price is found. For example, with four
                    // visible prices of which two are affordable, the count ends at 2 and the
                    // state is CannotAfford.
                    if (canAffordCondition(affordablePricesCount))
                        break;
                }
            }

            if (canAffordCondition(affordablePricesCount))
                return CraftingLockedScreenState.CanAfford;

            else
                return CraftingLockedScreenState.CannotAfford;
        }

    }

    public void Refresh()
    {
        State = RefreshState();
        switch (State)
        {
            case CraftingLockedScreenState.Unlocked:
                Visible = false;
                break;

            case CraftingLockedScreenState.CanAfford:
                LabelTitle.Text = Tr("TAB_CRAFTING_RETURN_TO_SHIP");
                LabelDescription.Visible = false;
                Checkmark.Visible = true;
                Visible = true;
                break;
            
            case CraftingLockedScreenState.CannotAfford:
                LabelTitle.Text = Tr("TAB_CRAFTING_COLLECT_MATERIALS_TO_FIX");
                // The %1 placeholder in the translated text is replaced by the required count, 3.
                LabelDescription.Text = Tr("TAB_CRAFTING_GET_X").Replace("%1", REQUIRED_PRICES.ToString());
                LabelDescription.Visible = true;
                Checkmark.Visible = false;
                Visible = true;
                break;
        }
    }

    public void Process(float delta)
    {
        if (Visible == false)
            return;

        foreach (var price in PriceSlots)
        {
            if (price.IsInitialized == false)
                continue;

            var localMousePos = price.GetLocalMousePosition();
            // The hit test uses the slot's Region rect in the slot's own local coordinates.
            if (price.Region.GetRect().HasPoint(localMousePos))
            {
                Gameplay.Tooltip.Show(price.GetCostStringForTooltip(), GetGlobalMousePosition() + TOOLTIP_OFFSET);
            }
        }
    }
}
