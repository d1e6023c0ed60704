/*
 * Shows the reclamation help page. Init finds the title label, the tips label, three example
 * labels and the escape button in the scene tree, and gives each label a translation key. OnOpen
 * and OnLocalizationChanged rewrite every label's text through Tr. The escape button passes
 * closing to HelpGuideSystem. Init must run before any other call, because the other methods use
 * the fields it fills.
 */
using Godot;
using Atomcraft;

namespace Atomcraft
{
    public partial class HelpReclamation : HelpScreen
    {
        public override HelpGuideNodeId ID => HelpGuideNodeId.Reclamation;

        private TextureRect Dimmer;
        private Button ButtonEscape;
        private LocalizedLabel LabelTipsPage;
        private LocalizedLabel LabelExample1;
        private LocalizedLabel LabelExample2;
        private LocalizedLabel LabelExample3;
        private LocalizedLabel LabelTitle;

        /// <summary>
        /// Title translation key, kept so Refresh can translate it again after a language change.
        /// </summary>
        private string LocIdTitle;

        /// <summary>
        /// Overrides with the concrete return type, so a caller can chain members of this class.
        /// The node paths must match the scene layout.
        /// </summary>
        public override HelpReclamation Init(string locIdTitle)
        {
            LocIdTitle = locIdTitle;

            Dimmer = GetNode<TextureRect>(nameof(Dimmer));
            LabelTipsPage = GetNode<LocalizedLabel>("TipsPage/Label").Init("HELP_RECLAMATION_1");
            LabelExample1 = GetNode<LocalizedLabel>("Example_1/Label").Init("HELP_RECLAMATION_2");
            LabelExample2 = GetNode<LocalizedLabel>("Example_2/Label").Init("HELP_RECLAMATION_3");
            LabelExample3 = GetNode<LocalizedLabel>("Example_3/Label").Init("HELP_RECLAMATION_4");
            LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init(LocIdTitle);
            ButtonEscape = GetNode<Button>(nameof(ButtonEscape));
            // The handler is attached here, so each extra call to Init would attach another one.
            ButtonEscape.Pressed += OnButtonEscapePressed;

            return this;
        }
        public override void OnOpen()
        {
            Refresh();
            // Text is refreshed before the page is shown, so it appears in the current language.
            Visible = true;
        }

        public override void OnLocalizationChanged()
        {
            LabelTipsPage.OnLocalizationChanged();
            LabelExample1.OnLocalizationChanged();
            LabelExample2.OnLocalizationChanged();
            LabelExample3.OnLocalizationChanged();
            LabelTitle.OnLocalizationChanged();
            // The labels update first, then Refresh writes the Tr results over their Text.
            Refresh();
        }

        private void OnButtonReturnToTitlePressed()
        {
            Refresh();
            Gameplay.CloseCurrentWindow();
        }

        public void OnButtonEscapePressed()
        {
            GD.Print("HelpReclamation: Escape pressed, closing help book.");
            // Closing goes through HelpGuideSystem instead of setting Visible here.
            HelpGuideSystem.CloseHelpScreen();
        }

        /// <summary>
        /// These keys must stay the same as the keys given to the labels in Init.
        /// </summary>
        private void Refresh()
        {
            LabelTitle.Text = Tr(LocIdTitle);
            LabelTipsPage.Text = Tr("HELP_RECLAMATION_1");
            LabelExample1.Text = Tr("HELP_RECLAMATION_2");
            LabelExample2.Text = Tr("HELP_RECLAMATION_3");
            LabelExample3.Text = Tr("HELP_RECLAMATION_4");
        }

        public override void OnClose()
        {
            // Keyboard focus is released so the hidden page keeps no input.
            ReleaseFocus();
            Visible = false;
        }
        /// <summary>
        /// This page has no work to do each frame.
        /// </summary>
        public override void Process(float delta) { }
    }
}
