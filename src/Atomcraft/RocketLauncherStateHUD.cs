using Godot;

namespace Atomcraft;

public partial class RocketLauncherStateHUD : Control, IToolStateHUD
{
    /// <summary>
    /// Static, so the last HUD instance to run Init owns this reference for every caller.
    /// </summary>
    public static MaterialLabel MaterialLabel;

    public string ToolTypeName => "Rocket Launcher";

    public bool AppliesToToolTypeName(string toolTypeName)
    {
        // Must match ToolTypeName exactly; the comparison is case-sensitive.
        return toolTypeName == "Rocket Launcher";
    }

    /// <summary>
    /// Returns this so creation and Init can be chained by the caller.
    /// </summary>
    public IToolStateHUD Init()
    {
        // Get required child-node-node references
        MaterialLabel = GetNode<MaterialLabel>("MaterialLabel").Init();

        return this;
    }

    public void OnLocalizationChanged()
    {
        MaterialLabel.OnLocalizationChanged();
    }

    /**
     * Must implement this since this is an interface method.
     */
    void IToolStateHUD.Show()
    {
        base.Show();
    }

    /**
     * Must implement this since this is an interface method.
     */
    void IToolStateHUD.Hide()
    {
        base.Hide();
    }

    public void OnOpen()
    {
    }

    public void Process(float elapsed)
    {
    }
}
