/*
 * Heads-up panel for the tool named "Particle Accelerator", holding one material label. Init
 * stores that label in a static field shared by all instances. Init and OnOpen call Refresh, which
 * has an empty body.
 */
using Godot;

namespace Atomcraft;

public partial class ParticleAcceleratorStateHUD : Control, IToolStateHUD
{
    public static MaterialLabel MaterialLabel;

    public string ToolTypeName => "Particle Accelerator";

    public bool AppliesToToolTypeName(string toolTypeName)
    {
        return toolTypeName == ToolTypeName;
    }

    public IToolStateHUD Init()
    {
        MaterialLabel = GetNode<MaterialLabel>("MaterialLabel").Init();

        Refresh();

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

    public void OnOpen()
    {
        Refresh();
    }

    private static void Refresh()
    {

    }

    public void Process(float elapsed) { }
}
