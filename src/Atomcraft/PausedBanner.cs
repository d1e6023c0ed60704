/*
 * Runs the paused banner, which holds a background and a label showing the localized BANNER_PAUSED
 * text.
 */
using Godot;
using Godot.Bridge;


namespace Atomcraft;

public partial class PausedBanner : BannerType
{
    public override BannerId ID => BannerId.Paused;

    private TextureRect Background;
    private LocalizedLabel Label;

    //called once after the banner is loaded into the game
    public override void Init()
    {
        Background = GetNode<TextureRect>("Background");
        Label = GetNode<LocalizedLabel>("Label").Init("BANNER_PAUSED");
    }

    public override void OnLocalizationChanged()
    {
        // Only the label is re-translated, because the background is just an image.
        Label.OnLocalizationChanged();
	}
}
