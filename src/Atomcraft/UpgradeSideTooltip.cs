/*
 * A hover tooltip that shows a title and a description at a given global position, and stays
 * hidden until Show is called. Init must run first to fetch the child nodes; Show sets the text,
 * then resizes the panel to fit both labels in a deferred call.
 */
using Godot;

namespace Atomcraft;

public partial class UpgradeSideTooltip : Control
{
    private Panel Panel;
    private LocalizedLabel LabelUpgradeName;
    private LocalizedLabel LabelDescription;

    private Vector2 PanelOutlineSize;
    private Vector2 PanelSize;

    private UpgradeState HoveredUpgradeState;

    public Vector2 Width => Panel.Size;

    public UpgradeSideTooltip Init()
    {
        Panel = GetNode<Panel>("Panel");
        PanelSize = Panel.Size;
        LabelUpgradeName = GetNode<LocalizedLabel>("LabelUpgradeName").Init("");
        LabelDescription = GetNode<LocalizedLabel>("LabelDescription").Init("");
        Visible = false;
        return this;
    }

    public void OnLocalizationChanged()
    {
        LabelUpgradeName.OnLocalizationChanged();
        LabelDescription.OnLocalizationChanged();
    }

    public void Show(string localizedTitleString, string localizedDescriptionString, Vector2 position)
    {
        LabelUpgradeName.Text = localizedTitleString;
        LabelDescription.Text = localizedDescriptionString;

        // Deferred so the labels have laid out the new text before FitPanelToLabel reads their
        // sizes.
        CallDeferred(MethodName.FitPanelToLabel);

        GlobalPosition = position;

        Visible = true;
    }

    public new void Hide()
    {
        Visible = false;
    }

    private void FitPanelToLabel()
    {
        // The panel spans the wider label plus 16 of padding; for example, widths 120 and 200 give
        // 216.
        var width = Mathf.Max(LabelUpgradeName.Size.X, LabelDescription.Size.X) + 16;
        var height = LabelUpgradeName.Size.Y + LabelDescription.Size.Y + 16;
        Panel.Size = new Vector2(width, height);
    }
}
