/*
 * Banner for entering a spaceship; its localized label is filled with the interact-with-background
 * key binding.
 */
using Godot;

namespace Atomcraft;

public partial class EnterSpaceship : BannerType
{
	public override BannerId ID => BannerId.EnterSpaceship;

	private TextureRect Background;
	private LocalizedLabel Label;

	public override void Init()
	{
		Background = GetNode<TextureRect>("Background");
		Label = GetNode<LocalizedLabel>("Label").Init("BANNER_ENTER_SPACESHIP");
	}

	public override void OnLocalizationChanged()
	{
		// Fetched on each call, not cached in Init.
		Label.OnLocalizationChanged(Game.DeviceSettings.GetKeyBindingString("KB_InteractWithBackground"));
	}
}
