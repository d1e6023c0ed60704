/*
 * Sets up one help page, a title plus four text labels, each tied to a localization key, and keeps
 * that text in step with the current language. Init must run first, because OnOpen and
 * OnLocalizationChanged use the label fields it fills. Init also wires the escape button so that
 * pressing it closes the help screen through HelpGuideSystem. Opening the page and changing
 * language both rewrite every label with Tr, and closing it hides the page and drops focus.
 */
using Godot;

namespace Atomcraft
{
    public partial class HelpSimpleFood : HelpScreen
    {   
        TextureRect Dimmer;
        Button ButtonEscape;    
        LocalizedLabel LabelTipsPage;
        LocalizedLabel LabelExample1;
        LocalizedLabel LabelExample2;
        LocalizedLabel LabelExample3;
        LocalizedLabel LabelTitle;
        /// <summary>
        /// Key passed to Init, kept so that Refresh can translate the title again for whichever
        /// language is active.
        /// </summary>
        string LocIdTitle;

        public override HelpGuideNodeId ID => HelpGuideNodeId.SimpleFood;

        /// <summary>
        /// Each child is looked up by its path under this node, and each label is given its key.
        /// Init returns this so that callers can chain onto it.
        /// </summary>
        public override HelpSimpleFood Init(string locIdTitle)
        {
            LocIdTitle = locIdTitle;
            Dimmer = GetNode<TextureRect>("Dimmer");
            LabelTipsPage = GetNode<LocalizedLabel>("TipsPage/Label").Init("HELP_SIMPLE_FOOD_1");
            LabelExample1 = GetNode<LocalizedLabel>("Example_1/Label").Init("HELP_SIMPLE_FOOD_2");
            LabelExample2 = GetNode<LocalizedLabel>("Example_2/Label").Init("HELP_SIMPLE_FOOD_3");
            LabelExample3 = GetNode<LocalizedLabel>("Example_3/Label").Init("HELP_SIMPLE_FOOD_4");
            LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init(LocIdTitle);
            ButtonEscape = GetNode<Button>("ButtonEscape");
            ButtonEscape.Pressed += OnButtonEscapePressed;
            return this;
        }

        public override void OnOpen()
        {
            // Text is refreshed before the page becomes visible, so its first shown frame already
            // holds translated text.
            Refresh();
            Visible = true;
        }

        public override void OnLocalizationChanged()
        {
            // Each label hears of the change first, then Refresh overwrites the same labels with
            // Tr results for the new language.
            LabelTipsPage.OnLocalizationChanged();
            LabelExample1.OnLocalizationChanged();
            LabelExample2.OnLocalizationChanged();
            LabelExample3.OnLocalizationChanged();
            LabelTitle.OnLocalizationChanged();
            Refresh();
        }
        void OnButtonReturnToTitlePressed()
        {
            Refresh();
            Gameplay.CloseCurrentWindow();
        }

        public void OnButtonEscapePressed()
        {
            GD.Print("HelpSimpleFood: Escape pressed, closing help book.");
            HelpGuideSystem.CloseHelpScreen();
        }

        void Refresh()
        {
            LabelTitle.Text = Tr(LocIdTitle);
            LabelTipsPage.Text = Tr("HELP_SIMPLE_FOOD_1");
            LabelExample1.Text = Tr("HELP_SIMPLE_FOOD_2");
            LabelExample2.Text = Tr("HELP_SIMPLE_FOOD_3");
            LabelExample3.Text = Tr("HELP_SIMPLE_FOOD_4");
        }

        public override void OnClose()
        {
            // Focus is released before hiding so that the hidden page does not keep keyboard
            // input.
            ReleaseFocus();
            Visible = false;
        }
        /// <summary>
        /// Empty body: the page has no work to do each frame.
        /// </summary>
        public override void Process(float delta)
        {
        }
    }
}
