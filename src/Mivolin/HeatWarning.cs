/*
 * Shows a translated heat warning that blinks while the local avatar is near a damaging
 * temperature, the player owns the Thermometer upgrade and no heat immunity is active, and hides
 * it otherwise. Init must run before Process or OnLocalizationChanged.
 */
using Godot;

namespace Atomcraft;

public partial class HeatWarning : Control
{
    private Label LabelWarning;

    public HeatWarning Init()
    {
        LabelWarning = GetNode<Label>("LabelWarning");

        OnLocalizationChanged();

        return this;
    }

    public void OnLocalizationChanged()
    {
        var text = TranslationServer.Translate("GAMEPLAY_WARNING_HOT");
        LabelWarning.Text = text;
    }

    public void Process(float delta)
    {
        if (Avatars.LocalAvatar == null)
        {
            Hide();
            return;
        }

        if (Avatars.LocalAvatar.NearDamagingTemperature &&
            Game.LocalPlayerSaveData.HasUpgrade("Thermometer") &&
            !Avatars.LocalAvatar.StatusEffectState.HasEffect(StatusEffectEnum.HeatImmunity))
        {
            var blinkDuration = 1f;
            // The warning is visible for the first half of each second of game time: Time 3.2
            // gives 0.2 and shows it, while 3.7 gives 0.7 and hides it.
            var blink = Game.Time % blinkDuration < blinkDuration / 2;

            if (blink)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }
        else
        {
            Hide();
        }
    }
}
