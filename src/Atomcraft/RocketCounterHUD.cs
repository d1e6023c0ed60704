/*
 * Shows a rocket count in a localized label. Init must run before the other methods, since they
 * use the label it fetches, and the control stays hidden until Show is called.
 */
using Godot;

namespace Atomcraft;

public partial class RocketCounterHUD : Control
{
    public LocalizedLabel LabelRocketCount;

    public RocketCounterHUD Init()
    {
        LabelRocketCount = GetNode<LocalizedLabel>("LabelRocketCount").Init("");
        Visible = false;
        return this;
    }

    public void OnLocalizationChanged()
    {
        LabelRocketCount.OnLocalizationChanged();
    }

    public void SetRocketCount(int count)
    {
        LabelRocketCount.Text = $"{count}";
    }

    public void Show(int count)
    {
        LabelRocketCount.Text = $"{count}";
        Visible = true;
    }

    public new void Hide() => Visible = false;
}
