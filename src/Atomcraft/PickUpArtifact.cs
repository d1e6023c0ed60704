/*
 * Banner prompting the player to pick up an artifact; it shows one fixed localized message that is
 * re-translated when the language changes.
 */
using Godot;

namespace Atomcraft;

public partial class PickUpArtifact : BannerType
{
    public override BannerId ID { get; } = BannerId.PickUpArtifact;

	private TextureRect Background;
    private LocalizedLabel Label;

	public override void Init()
	{
        Background = GetNode<TextureRect>("Background");
        // The label is bound to its key once here, so it must exist before OnLocalizationChanged
        // is called.
        Label = GetNode<LocalizedLabel>("Label").Init("BANNER_PICK_UP_ARTIFACT");
    }

    public override void OnLocalizationChanged()
    {
        Label.OnLocalizationChanged();
    }
}
