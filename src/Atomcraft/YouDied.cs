/*
 * Death banner: Init stores the singleton and finds its labels, callers set the cause text, and
 * the respawn label is built from the translated BANNER_RESPAWN template with %1 replaced by the
 * current respawn key binding.
 */
using Godot;
using System;

namespace Atomcraft
{
    public partial class YouDied : BannerType
    {
        public static YouDied Instance { get; private set; } = null;
        public override BannerId ID { get; } = BannerId.YouDied;

        private Label LabelCauseOfDeath;
        private Label LabelRespawn;

        public override void Init()
        {
            Instance = this;

            LabelCauseOfDeath = GetNode<Label>("LabelCauseOfDeath");
            LabelRespawn = GetNode<Label>("LabelRespawn");

            return;
        }

        public void SetCauseOfDeath(string cause)
        {
            LabelCauseOfDeath.Text = cause;
            return;
        }

        public override void OnLocalizationChanged()
        {
            LabelRespawn.Text = Tr("BANNER_RESPAWN").Replace("%1", Game.DeviceSettings.GetKeyBindingString("KB_Respawn"));
            return;
        }

        /// <summary>
        /// Static so callers without a reference can refresh the key text; Init must have set
        /// Instance first, and nothing changes unless mouse and keyboard is the active device.
        /// </summary>
        public static void RefreshRespawnLabel()
        {
            if (InputManager.Device == InputDevice.MouseAndKeyboard)
            {
                string newText = TranslationServer.Translate("BANNER_RESPAWN");
                newText = newText.Replace("%1", Game.DeviceSettings.GetKeyBindingString("KB_Respawn"));
                Instance.LabelRespawn.Text = newText;
            }

            return;
        }
    }
}
