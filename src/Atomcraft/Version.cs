/*
 * Shows the game's version name in a localized label, filling its placeholder on init and on each
 * localization change.
 */
using Godot;

namespace Atomcraft;

public partial class Version : Control
{
	private LocalizedLabel VersionLabel;

	public Version Init()
	{
		VersionLabel = GetNode<LocalizedLabel>(nameof(VersionLabel)).Init("%1");
		OnLocalizationChanged();
		return this;
	}

	public void OnLocalizationChanged()
	{
		VersionLabel.OnLocalizationChanged(Consts.VersionName);
	}
}
