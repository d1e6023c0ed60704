/*
 * Shows the current toolbar tool's help text in a child Label, and does nothing before Init or
 * while no tool is selected.
 */
using Godot;
using Atomcraft;

public partial class ToolInstructions : Control
{
    private Label Label;

    public ToolInstructions Init()
    {
        Label = GetNode<Label>("Label");
        UpdateInstructions();
        return this;
    }

    public void UpdateInstructions()
    {
        if (Label == null) return;
        if (ToolbarHUD.CurrentToolType == null) return;
        Label.Text = ToolbarHUD.CurrentToolType.HelpString;
    }
}
