/*
 * Blinks an over-encumbered warning while the local avatar carries too much, and hides it
 * otherwise. Init must run first, since it looks up the label that OnLocalizationChanged writes
 * to; Process is then driven each frame.
 */
using Godot;

namespace Atomcraft
{
    public partial class WeightWarning : Control
    {
        Label LabelWarning;

        public WeightWarning Init()
        {
            LabelWarning = GetNode<Label>("LabelWarning");

            OnLocalizationChanged();

            return this;
        }

        public void OnLocalizationChanged()
        {
            // Update text based on current language.
            string text = Tr("GAMEPLAY_WARNING_OVERENCUMBERED");
            LabelWarning.Text = text;
        }

        public void Process(float delta)
        {
            if (Avatars.LocalAvatar is not null)
            {
                if (Avatars.LocalAvatar.IsOverEncumbered)
                {
                    float animationInterval = 0.5f * 2;
                    // Game.Time modulo 1 gives a one-second cycle: shown for the first half and
                    // hidden for the second, so at 3.2 it shows and at 3.7 it hides.
                    float animationProgress = Game.Time % animationInterval;

                    if (animationProgress < animationInterval / 2)
                    {
                        this.Show();
                    }
                    else
                    {
                        this.Hide();
                    }
                }
                else
                {
                    this.Hide();
                }
            }
            else
            {
                this.Hide();
            }
        }
    }
}
