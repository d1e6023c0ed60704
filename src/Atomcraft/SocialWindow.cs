/*
 * Godot control that fills the hub tab window contract; Init returns this and the other hooks do
 * nothing.
 */
using Godot;

namespace Atomcraft;

public partial class SocialWindow : Control, IHubTabWindow
{
	public SocialWindow Init()
	{
		return this;
	}

    public void OnOpen()
    {
    }

    public void OnLocalizationChanged()
    {
    }

	public void Process(float delta)
	{
    }
}
