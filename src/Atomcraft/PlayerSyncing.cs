/*
 * Banner showing that a named player is syncing, with a progress percentage. ApplySettings and
 * SetProgress each store their value and redraw the label at once.
 */
using Godot;

namespace Atomcraft;

public partial class PlayerSyncing : BannerType
{
    public override BannerId ID { get; } = BannerId.PlayerSyncing;

	private TextureRect Background;
    private LocalizedLabel Label;

    private string PlayerName;
    private int ProgressPercentage;

	public override void Init()
	{
        Background = GetNode<TextureRect>("Background");
        Label = GetNode<LocalizedLabel>("Label").Init("BANNER_PLAYER_SYNCING");
    }

    public void ApplySettings(string playerName)
    {
        PlayerName = playerName;
        OnLocalizationChanged();
    }

    public void SetProgress(int percentage)
    {
        ProgressPercentage = percentage;
        OnLocalizationChanged();
    }

    public override void OnLocalizationChanged()
    {
        // Name and percentage go to the label as arguments; before ApplySettings or SetProgress
        // runs they are null and 0.
        Label.OnLocalizationChanged(PlayerName, ProgressPercentage.ToString());
    }
}
