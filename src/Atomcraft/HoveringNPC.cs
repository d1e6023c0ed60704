/*
 * Banner shown while hovering an NPC. Init binds the background and a label keyed BANNER_NPC, and
 * each localization change refills the label with the current interact-key binding.
 */
using Godot;

namespace Atomcraft;

public partial class HoveringNPC : BannerType
{
    private TextureRect Background;
    private LocalizedLabel Label;
    public override BannerId ID { get; } = BannerId.HoveringNPC;

    public override void Init()
    {
        Background = GetNode<TextureRect>("Background");
        Label = GetNode<LocalizedLabel>("Label")
            .Init("BANNER_NPC")
        ;
    }

    public override void OnLocalizationChanged()
    {
        Label.OnLocalizationChanged(Game.DeviceSettings.GetKeyBindingString("KB_InteractWithBackground"));
    }
}
