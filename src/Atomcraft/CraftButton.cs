/*
 * Crafts the selected craftable at the panel's count when pressed, or flashes the label red when
 * the local player cannot. Init must run before Refresh or Process, which use the label it binds.
 * Process is not a Godot override, so an owner has to call it each frame to run the flash and the
 * hover tooltip.
 */
using Godot;
using System;

namespace Atomcraft;

public partial class CraftButton : Button
{
    private LocalizedLabel LabelCraft;

    private float FlashTimer;
    private const float FlashDuration = 1f;

    public CraftButton Init()
    {
        LabelCraft = GetNode<LocalizedLabel>("Label").Init("HUB_CRAFTING_CRAFT");

        Pressed += OnButtonPressed;
        return this;
    }

    public void OnLocalizationChanged()
    {
        Refresh();
    }

    public void Refresh()
    {
        // The count is passed to the label as its format argument. Resetting to white also ends
        // any visible flash, but a running FlashTimer recolours the label on the next Process.
        LabelCraft.OnLocalizationChanged(CurrentCraftablePanel.Count.ToString());
        LabelCraft.Modulate = Colors.White;
    }

    private void OnButtonPressed()
    {
        if (CurrentCraftablePanel.CurrentCraftable == null)
        {
            GD.PrintErr("No craftable selected!");
            return;
        }

        if (CurrentCraftablePanel.CurrentCraftable.CanCraft(Game.LocalPlayerSnapshot, CurrentCraftablePanel.Count) != CraftResultType.Success)
        {
            GD.PrintErr($"Cannot craft {CurrentCraftablePanel.Count} of {Utils.ToMaterial(CurrentCraftablePanel.CurrentCraftable.MaterialTypeId).Name}.");
            StartFlashing();
            return;
        }

        CurrentCraftablePanel.CurrentCraftable.Craft(CurrentCraftablePanel.Count);
        // Redraws the hub after a successful craft so it shows the new state.
        HubWindow.Refresh();
    }

    private void StartFlashing()
    {
        FlashTimer = FlashDuration;
    }

    public void Process(float elapsed)
    {
        if (FlashTimer > 0f)
        {
            // Example: starting at 1 with elapsed 0.3 per call, the first three calls leave 0.7,
            // 0.4 and 0.1 and keep flashing. The fourth reaches -0.2, clamps to zero and restores
            // white.
            FlashTimer -= elapsed;
            if (FlashTimer <= 0f)
            {
                FlashTimer = 0f;
                LabelCraft.Modulate = Colors.White;
            }
            else
            {
                // flash red
                LabelCraft.Modulate = (Game.Time * 4f % 1f < 0.5f) ? Colors.White : Colors.Red;
            }
        }

        if (IsHovered() && CurrentCraftablePanel.CurrentCraftable != null)
        {
            (int maxAmount, short materialTypeId) = CurrentCraftablePanel.CurrentCraftable.GetMaxCraftableAmount(Game.LocalPlayerSnapshot);
            if (maxAmount == 0)
            {
                Gameplay.Tooltip.Show(Tr("CRAFTING_NOT_ENOUGH_MATERIALS"), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
            }
            else
            {
                // The translated string's %1 takes the amount and %2 takes the material's
                // localized name.
                string text = Tr("CRAFTING_AMOUNT_CRAFTABLE").Replace("%1", maxAmount.ToString()).Replace("%2", Utils.ToMaterial(materialTypeId).GetLocalizedNameWithBackup());
                Gameplay.Tooltip.Show(text, GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
            }
        }
    }
}
