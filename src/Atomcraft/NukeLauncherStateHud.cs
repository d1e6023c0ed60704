/*
 * Heads-up panel for the tool named "Nuke Launcher", holding a single material label. Init must
 * run before OnLocalizationChanged, because it sets the static label that is shared by every
 * instance.
 */
using Godot;

namespace Atomcraft;

public partial class NukeLauncherStateHUD : Control, IToolStateHUD
{
    public static MaterialLabel MaterialLabel;

    public string ToolTypeName => "Nuke Launcher";

    public bool AppliesToToolTypeName(string toolTypeName)
    {
        return toolTypeName == ToolTypeName;
    }

    public IToolStateHUD Init()
    {
        MaterialLabel = GetNode<MaterialLabel>("MaterialLabel").Init();

        return this;
    }

    public void OnLocalizationChanged()
    {
        MaterialLabel.OnLocalizationChanged();
    }

    /// <summary>
    /// Explicit interface members forward to the Control's own Show and Hide.
    /// </summary>
    void IToolStateHUD.Show() => Show();
    void IToolStateHUD.Hide() => Hide();

    public void OnOpen() { }

    public void Process(float elapsed) { }
}
