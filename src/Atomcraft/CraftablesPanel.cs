/*
 * Sets up the crafting side panel as a singleton, initialising its craftables list, category info
 * panel and category filter buttons, and forwards localisation and refresh calls to its children.
 * Process is meant to run each frame and shows a tooltip beside the mouse for whichever category
 * button or craftable button is hovered.
 */
namespace Atomcraft;

using Godot;

public partial class CraftablesPanel : Control
{
    public static CraftablesPanel   Instance                { get; private set; }

    public CraftableCategoryButtons CategoryButtons         { get; private set; }
    public CraftablesList           CraftablesList          { get; private set; }
    private CategoryInfoPanel       CategoryInfoPanel;

    public CraftablesPanel Init()
    {
        if (Instance != null)
        {
            GD.PrintErr("CraftablesPanel instance already exists!");
            // Returns null before any child is initialised, and the first instance stays
            // registered.
            return null;
        }
        Instance = this;

        CraftablesList         = GetNode<CraftablesList>("CraftablesList").Init();

        CategoryInfoPanel      = GetNode<CategoryInfoPanel>("CategoryInfoPanel").Init();
        CategoryButtons        = GetNode<CraftableCategoryButtons>("CategoryButtons").Init();

        return this;
    }

    public void OnLocalizationChanged()
    {
        CraftablesList.OnLocalizationChanged();
    }

    public void Refresh()
    {
        CraftablesList.Refresh();
        CategoryButtons.Refresh();
    }

    public void Process(float delta)
    {
        // Show tooltip for hovered category filter buttons
        foreach (var buttonFilter in CategoryButtons.AllButtons)
        {
            if (buttonFilter.IsHovered() == false)
                continue;

            // Locked categories get an upgrade-required line above the category name in the same
            // tooltip.
            if (buttonFilter.IsUnlocked)
            {
                // The tooltip text is the translated category name, placed at the mouse plus the
                // hub window's shared tooltip offset.
                Gameplay.Tooltip.Show(Tr(buttonFilter.LocIdCraftableCategory), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
            }
            else
            {
                Gameplay.Tooltip.Show(Tr("CRAFTABLE_CATEGORY_UPGRADE_REQUIRED") + "\n" + Tr(buttonFilter.LocIdCraftableCategory), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
            }
        }

        // Show tooltip for all craftable buttons
        foreach (var craftableBtn in CraftablesList.CraftableButtons)
        {
            if (craftableBtn.Button.IsHovered() == false)
                continue;
            
            // Craftables without a description id get no tooltip.
            if (craftableBtn.Craftable.LocIdDescription != null)
            {
                Gameplay.Tooltip.Show(Tr(craftableBtn.Craftable.LocIdDescription), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
            }
        }
    }
}
