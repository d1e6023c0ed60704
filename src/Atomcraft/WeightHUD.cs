/*
 * Heads-up display showing the local avatar's carry weight and encumbrance percent, tinted by
 * load, with a "slowed" label that blinks while the avatar is slowed. Init must bind both labels
 * before Process or OnLocalizationChanged runs.
 */
using Godot;

namespace Atomcraft;

public partial class WeightHUD : Control
{
    private LocalizedLabel LabelAmount;
    private LocalizedLabel LabelSlowed;

    public WeightHUD Init()
    {
        LabelAmount = GetNode<LocalizedLabel>("LabelAmount").Init("");
        LabelSlowed = GetNode<LocalizedLabel>("LabelSlowed").Init("HUD_SLOWED");
        return this;
    }

    /// <summary>
    /// Ratios of 1.0 and above are red, 0.66 up to 1.0 are yellow, and anything lower is white. For
    /// example, 0.7 gives yellow.
    /// </summary>
    private Color GetColorFromPercent(float percent)
    {
        if (percent >= 1.0)
        {
            return Colors.Red;
        }
        else if (percent >= 0.66)
        {
            return Colors.Yellow;
        }
        else
        {
            return Colors.White;
        }
    }

    public void OnLocalizationChanged()
    {
        LabelAmount.OnLocalizationChanged();
        LabelSlowed.OnLocalizationChanged();
    }

    public void Process(float delta)
    {
        if (Avatars.LocalAvatar == null)
            return;

        Avatar avatar = Avatars.LocalAvatar;
        float carryRatio = avatar.EncumbranceRatio;
        // "P0" writes the ratio as a whole-number percent, so 0.734 becomes about 73%. Spacing and
        // symbol follow the current culture.
        string percentageString = carryRatio.ToString("P0");
        LabelAmount.Text = $"{avatar.CurrentCarryWeight} ({percentageString})";
        LabelAmount.Modulate = GetColorFromPercent(carryRatio);
        if (!Game.LocalAvatar.IsSlowed)
        {
            LabelSlowed.Visible = false;
            return;
        }
        // The label shows during the first half of each whole unit of Game.Time and hides during
        // the second half, which makes it blink.
        LabelSlowed.Visible = (Game.Time % 1) < 0.5;
    }
}
