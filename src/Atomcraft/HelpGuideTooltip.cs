/*
 * Drives a hover tooltip for upgrade nodes in the help guide. Init caches the child nodes and
 * three cost rows once, and it must run before Show or OnLocalizationChanged. Show picks the name
 * and description from the node's state and hides every cost row. It then refills the rows from
 * the upgrade's first cost level and resizes the panel from the height recorded at Init.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft;

public partial class HelpGuideTooltip : Control
{
    private Panel Panel;
    private LocalizedLabel LabelUpgradeName;
    private Control Description;
    private LocalizedLabel LabelDescription;
    private List<UIUpgradeCost> UpgradeCosts;
    private Vector2 PanelOutlineSize;
    private Vector2 PanelSize;

    private Upgrade HoveredUpgrade;

    public Vector2 Width { get { return Panel.Size; } }

    public HelpGuideTooltip Init()
    {
        Panel = GetNode<Panel>("Panel");
        // Recorded once, so every Show resizes from this baseline rather than from the previous,
        // already shrunk size.
        PanelSize = Panel.Size;

        LabelUpgradeName = GetNode<LocalizedLabel>("LabelUpgradeName");

        Description = GetNode<Control>("VBoxContainer/Description");
        LabelDescription = GetNode<LocalizedLabel>("VBoxContainer/Description/LabelDescription");

        UpgradeCosts = new List<UIUpgradeCost>();
        // Cost rows are found by the fixed names Cost_1 to Cost_3, so there are exactly three
        // rows.
        for(int i = 1; i <= 3; ++i)
        {
            UIUpgradeCost cost = GetNode<UIUpgradeCost>($"VBoxContainer/Cost_{i}");
            cost.Init();
            UpgradeCosts.Add(cost);
        }

        Visible = false;

        return this;
    }

    public void OnLocalizationChanged()
    {
        LabelUpgradeName.OnLocalizationChanged();
        LabelDescription.OnLocalizationChanged();
        foreach(UIUpgradeCost cost in UpgradeCosts)
            cost.OnLocalizationChanged();
    }

    public void Show(HelpGuideNode node, Vector2 position)
    {
        HoveredUpgrade = node.Upgrade;
        // Read before the branches, so the upgrade needs at least one cost level even when no
        // costs are shown.
        UpgradeLevel level0 = HoveredUpgrade.UpgradeCosts[0];

        // Order matters: coming soon wins over demo blocked, which wins over silhouetted, and only
        // the last case shows the real name.
        if(node.IsComingSoon)
        {
            LabelUpgradeName.Text = "???";
            Description.Visible = true;
            LabelDescription.Text = Tr("TOOLTIP_COMING_SOON");
        }
        else if(node.IsDemoBlocked)
        {
            LabelUpgradeName.Text = "???";
            Description.Visible = true;
            LabelDescription.Text = Tr("TOOLTIP_DEMO_UPGRADE_BLOCKED");
        }
        else if(node.IsSilhouetted)
        {
            LabelUpgradeName.Text = "???";
            Description.Visible = false;
        }
        else
        {
            LabelUpgradeName.Text = node.LocalizedUpgradeName;
            Description.Visible = true;
            LabelDescription.Text = node.LocalizedUpgradeDescription;
        }

        // Disable all cost elements before looping
        for(int i = 0; i < UpgradeCosts.Count; i++)
            UpgradeCosts[i].Visible = false;

        // Set Material costs
        if(node.HasUpgrade || node.IsComingSoon)
        {
            // Hide Cost UI if Upgrade is already researched or if it does not exist yet
            Panel.Size = new Vector2(PanelSize.X, PanelSize.Y - 150);
        }
        else
        {
            // Map MaterialCosts to UpgradeCosts
            int nr = 0;
            foreach(var kvp in level0.Costs)
            {
                // Costs beyond the third row are reported and dropped rather than shown.
                if(nr >= UpgradeCosts.Count)
                {
                    GD.PrintErr($"Not showing all costs for upgrade {HoveredUpgrade.Name} because there are more costs ({level0.Costs.Count}) than UI elements to show them ({UpgradeCosts.Count})");
                    break;
                }

                MaterialCost cost = new MaterialCost(){MaterialTypeId = kvp.Key, Amount = kvp.Value};
                UpgradeCosts[nr].SetPrice(cost);
                nr++;
            }

            int amountActiveCostUi = Mathf.Min(level0.Costs.Count, UpgradeCosts.Count);
            float demoWarningHeight = node.IsDemoBlocked ? 50 : 0;
            // Each empty row removes 50, a silhouette removes 50 and a demo block adds 50. For
            // example, two costs on a plain node give PanelSize.Y minus 50.
            float height = PanelSize.Y - (UpgradeCosts.Count - amountActiveCostUi) * 50 - (node.IsSilhouetted ? 50 : 0) + demoWarningHeight;
            Panel.Size = new Vector2(PanelSize.X, height);
        }

        GlobalPosition = position;
        Visible = true;
    }

    /// <summary>
    /// Declared with new, so it hides the base Hide instead of overriding it, and a call through a
    /// base-typed reference does not reach this method.
    /// </summary>
    public new void Hide()
    {
        Visible = false;
    }
}
