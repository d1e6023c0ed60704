/*
 * Label showing Consts.VersionName, set in Init and on every localization change.
 */
using Godot;

namespace Atomcraft;

public partial class FrontendVersionLabel : Label
{
	public FrontendVersionLabel Init()
	{
		OnLocalizationChanged();
		return this;
	}

	public void OnLocalizationChanged()
	{
		Text = Consts.VersionName;
	}
}
