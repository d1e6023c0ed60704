/*
 * Shows a hover tooltip for an upgrade tree node, with its name, description, up to three material
 * costs, an optional freeze hint and a side tooltip, and resizes the panel to fit. Init must run
 * first: it resolves the child nodes and records the panel's designed size, which every later
 * resize starts from. SetTimedOverride makes Show display a single localized message in place of
 * the node's content until Process has counted the duration down. Process also lets the player
 * click a visible cost, once the MaterialGuide upgrade is owned, to open the guide at that
 * material and hide the tooltip.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft;
public partial class UpgradeTooltip : Control
{
    #region Properties
    /// <summary>
    /// Returns the panel's current size, which Show changes for each node, not the fixed size
    /// recorded by Init.
    /// </summary>
    public Vector2 Width => Panel.Size;
    #endregion



    #region Fields
    private Panel Panel;
    private LocalizedLabel LabelUpgradeName;
    private Control Description;
    private Control Freeze;
    private LocalizedLabel LabelDescription;
    private LocalizedLabel LabelFreeze;
    private List<UIUpgradeCost> UpgradeCosts;
    private UpgradeSideTooltip SideTooltip;
    private Vector2 PanelOutlineSize; // Unused for now
    /// <summary>
    /// Each Show computes the panel height from this recorded size rather than from the current
    /// one, so repeated resizes don't build on each other.
    /// </summary>
    private Vector2 PanelSize;
    private UpgradeState HoveredUpgradeState;
    private string TimedOverrideLocId;
    /// <summary>
    /// Process lowers this by the frame delta, and the override applies only while it stays above
    /// zero.
    /// </summary>
    private float TimedOverrideDurationRemaining;
    #endregion

    #region Methods
    /// <summary>
    /// Returns itself so the call can be chained. It must run before the other methods, since they
    /// all use the nodes resolved here.
    /// </summary>
    public UpgradeTooltip Init()
    {
        Panel = GetNode<Panel>("Panel");
        PanelSize = Panel.Size;

        LabelUpgradeName = GetNode<LocalizedLabel>("LabelUpgradeName").Init("");

        Description = GetNode<Control>("VBoxContainer/Description");
        Freeze = GetNode<Control>("VBoxContainer/Freeze");
        LabelDescription = GetNode<LocalizedLabel>("VBoxContainer/Description/LabelDescription").Init("");
        LabelFreeze = GetNode<LocalizedLabel>("VBoxContainer/Freeze/LabelFreeze").Init("UPGRADE_TOOLTIP_FREEZE");

        UpgradeCosts = new();
        // The cost slots are scene children named Cost_1 to Cost_3, and how many there are sets
        // how many costs Show can display.
        for (int i = 1; i <= 3; i++)
        {
            UIUpgradeCost price = GetNode<UIUpgradeCost>($"VBoxContainer/Cost_{i}");
            price.Init();
            UpgradeCosts.Add(price);
        }

        SideTooltip = GetNode<UpgradeSideTooltip>("SideTooltip");
        SideTooltip.Init();
        SideTooltip.Visible = false;

        Visible = false;

        return this;
    }

    public void OnLocalizationChanged()
    {
        LabelUpgradeName.OnLocalizationChanged();
        LabelDescription.OnLocalizationChanged();
        LabelFreeze.OnLocalizationChanged();
        foreach (UIUpgradeCost cost in UpgradeCosts)
            cost.OnLocalizationChanged();
        SideTooltip.OnLocalizationChanged();
    }

    /// <summary>
    /// Takes effect on the next Show call, and a duration of zero or less never activates the
    /// override.
    /// </summary>
    public void SetTimedOverride(string locId, float duration)
    {
        TimedOverrideLocId = locId;
        TimedOverrideDurationRemaining = duration;
    }

    /**
     * <summary>
     * position is the top-left corner of the tooltip.
     * </summary>
     */
    public void Show(UpgradeTreeNode node, Vector2 position, float elapsed)
    {
        // Hidden first so a side tooltip from the previously hovered node doesn't linger. Only the
        // normal branch shows it again.
        SideTooltip.Hide();

        // While the override runs, the node is ignored and HoveredUpgradeState keeps its previous
        // value. The height uses the same 150 reduction as the layout without costs.
        if (TimedOverrideDurationRemaining > 0)
        {
            LabelDescription.Text = Tr(TimedOverrideLocId);
            Description.Visible = true;
            Freeze.Visible = false;
            foreach (UIUpgradeCost cost in UpgradeCosts)
                cost.Visible = false;
            Panel.Size = new Vector2(PanelSize.X, PanelSize.Y - 150);
            GlobalPosition = position;
            Visible = true;
            return;
        }

        HoveredUpgradeState = node.UpgradeState;
        UpgradeLevel level = HoveredUpgradeState.GetUpgradeLevel();

        #region Temporary
        if (node.IsDemoBlocked)
        {
            LabelUpgradeName.Text = "???";
            Description.Visible = true;
            LabelDescription.Text = Tr("TOOLTIP_DEMO_UPGRADE_BLOCKED");
        }
        else if (node.IsSilhouetted)
        {
            LabelUpgradeName.Text = "???";
            Description.Visible = false;
        }
        #endregion
        else
        {
            LabelUpgradeName.Text = node.LocalizedUpgradeName;
            Description.Visible = true;
            LabelDescription.Text = node.LocalizedUpgradeDescription;

            if (node.ShowSideTooltip)
            {
                // Placed just right of the panel, using the designed width rather than the current
                // one.
                SideTooltip.Show(node.LocalizedSideTooltipName, node.LocalizedSideTooltipDescription,
                    position + new Vector2(PanelSize.X, 0));
            }
            else
            {
                SideTooltip.Hide();
            }
        }

        // Every slot is reset to hidden so that slots beyond this level's cost count stay hidden.
        for (int i = 0; i < UpgradeCosts.Count; i++)
        {
            UpgradeCosts[i].Visible = false;
        }
        if ((node.HasUpgrade && !level.ForceShowCosts) || node.IsMaxLevel)
        {
            // Hide the cost and freeze elements
            Panel.Size = new Vector2(PanelSize.X, PanelSize.Y - 150);
            Freeze.Visible = false;
        }
        else
        {
            int index = 0;
            foreach (KeyValuePair<short, int> cost in level.Costs)
            {
                // Costs beyond the available slots are logged and dropped instead of indexing past
                // the list.
                if (index >= UpgradeCosts.Count)
                {
                    GD.PrintErr($"Not showing all costs for upgrade {HoveredUpgradeState.UpgradeName} because there are more costs ({level.Costs.Count}) than UI elements to show them ({UpgradeCosts.Count})");
                    break;
                }
                MaterialCost mc = new() { MaterialTypeId = cost.Key, Amount = cost.Value };
                UpgradeCosts[index].SetPrice(mc);

                index++;
            }

            // The freeze hint appears only once MaterialGuide is owned, the same condition that
            // makes costs clickable in Process.
            Freeze.Visible = Game.LocalPlayerSaveData.HasUpgrade("MaterialGuide");

            // Resize tooltip accordingly
            int iterations = Mathf.Min(level.Costs.Count, UpgradeCosts.Count);
            float demoOffset = node.IsDemoBlocked ? 50 : 0;
            // For example, with 3 slots, 2 costs, a node that is neither silhouetted nor
            // demo-blocked and the freeze hint visible, the height is PanelSize.Y - 50 + 75, which
            // is PanelSize.Y + 25.
            float newy = PanelSize.Y - ((UpgradeCosts.Count - iterations) * 50) - (node.IsSilhouetted? 50 : 0) + demoOffset + (Freeze.Visible? 75 : 0);
            Panel.Size = new(PanelSize.X, newy);
        }

        GlobalPosition = position;
        Visible = true;
    }

    public void Hide()
    {
        Visible = false;
    }

    /// <summary>
    /// Meant to be called every frame with the frame delta.
    /// </summary>
    public void Process(float delta)
    {
        if (TimedOverrideDurationRemaining > 0)
        {
            TimedOverrideDurationRemaining -= delta;
        }

        foreach (UIUpgradeCost cost in UpgradeCosts)
        {
            // A cost is outlined only while it is actually clickable, and every other cost has its
            // outline cleared.
            if (Visible && cost.Visible && cost.IsHovered && Game.LocalPlayerSaveData.HasUpgrade("MaterialGuide"))
            {
                if (Input.IsActionJustPressed("LMB"))
                {
                    GuideWindow.OpenToMaterial(HubTab.Guide, cost.MaterialCost.MaterialTypeId);
                    Hide();
                    // Returning stops the loop, so the remaining costs keep their outline state
                    // until the next frame.
                    return;
                }
                cost.Price.ShowOutline(true);
            }
            else
            {
                cost.Price.ShowOutline(false);
            }
        }
    }
    #endregion
}
