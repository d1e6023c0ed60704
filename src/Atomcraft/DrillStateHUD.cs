/*
 * Heads-up panel for the drill tools. It claims both the "Drill" and "Teledrill" type names and
 * caches its child nodes in static fields during Init. It redraws the cursor-mode icon from the
 * current toolbar tool's upgraded icon on open and on every Process tick. Init must run first,
 * since Refresh reads the fields it fills.
 */
using Godot;

namespace Atomcraft;

public partial class DrillStateHUD : Control, IToolStateHUD
{
    public static MaterialLabel MaterialLabel;
    public static TextureRect Icon;
    private static LocalizedLabel Label_Instructions;

	public string ToolTypeName => "Drill";
	
	public bool AppliesToToolTypeName(string toolTypeName)
	{
		return toolTypeName == "Drill" || toolTypeName == "Teledrill";
	}
	
    public IToolStateHUD Init()
    {
        MaterialLabel = GetNode<MaterialLabel>("MaterialLabel").Init();
        Icon = GetNode<TextureRect>("Icon_CursorMode");
        Label_Instructions = GetNode<LocalizedLabel>("Label_Instructions");
        return this;
    }
    
    public void OnLocalizationChanged()
    {
        MaterialLabel.OnLocalizationChanged();
    }

    void IToolStateHUD.Show()
    {
        Show();
    }

    void IToolStateHUD.Hide()
    {
        Hide();
    }

    public void OnOpen()
	{
        Refresh();
	}

    public void Refresh()
    {
        Icon.Texture = ToolbarHUD.CurrentToolType.GetUpgradedToolbarIcon();
        Icon.Visible = true;
    }

    /// <summary>
    /// Refreshing each tick keeps the icon following ToolbarHUD.CurrentToolType while the panel is
    /// open.
    /// </summary>
    public void Process(float elapsed)
    {
        Refresh();
    }
}
