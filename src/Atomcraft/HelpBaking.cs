/*
 * Runs a help page that shows a title, four localized text blocks and an escape button. Init must
 * run before the page opens: it finds the child nodes by path, binds each label to a translation
 * key and hooks up the escape button. Both opening the page and a language change call Refresh,
 * which writes translated text for the same keys into the labels. OnClose hides the page and drops
 * focus.
 */
using Godot;

namespace Atomcraft;

public partial class HelpBaking : HelpScreen
{
    private TextureRect Dimmer;
    private Button ButtonEscape;
    private LocalizedLabel LabelTipsPage;
    private LocalizedLabel LabelExample1;
    private LocalizedLabel LabelExample2;
    private LocalizedLabel LabelExample3;
    private LocalizedLabel LabelTitle;
    private string         LocIdTitle;

    public override HelpGuideNodeId ID => HelpGuideNodeId.Baking;

    /// <summary>
    /// Returns this so the call can be chained where the page is created; the title key is kept so
    /// Refresh can translate it again later.
    /// </summary>
    public override HelpBaking Init(string locIdTitle)
    {
        LocIdTitle = locIdTitle;

        Dimmer = GetNode<TextureRect>("Dimmer");
        LabelTipsPage = GetNode<LocalizedLabel>("TipsPage/Label").Init("HELP_BAKING_1");
        LabelExample1 = GetNode<LocalizedLabel>("Example_1/Label").Init("HELP_BAKING_2");
        LabelExample2 = GetNode<LocalizedLabel>("Example_2/Label").Init("HELP_BAKING_3");
        LabelExample3 = GetNode<LocalizedLabel>("Example_3/Label").Init("HELP_BAKING_4");
        LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init(LocIdTitle);
        ButtonEscape = GetNode<Button>("ButtonEscape");
        // Each Init call adds one more handler, so Init is meant to run once per node.
        ButtonEscape.Pressed += OnButtonEscapePressed;

        return this;
    }

    public override void OnOpen()
    {
        // Text is refreshed before the page turns visible, so it never shows in the old language.
        Refresh();
        Visible = true;
    }

    public override void OnLocalizationChanged()
    {
        LabelTipsPage.OnLocalizationChanged();
        LabelExample1.OnLocalizationChanged();
        LabelExample2.OnLocalizationChanged();
        LabelExample3.OnLocalizationChanged();
        LabelTitle.OnLocalizationChanged();
        // Refresh runs after the labels' own handlers, so its Tr results are what the labels end
        // up showing.
        Refresh();
    }

    void OnButtonReturnToTitlePressed()
    {
        Refresh();
        Gameplay.CloseCurrentWindow();
    }

    public void OnButtonEscapePressed()
    {
        GD.Print("HelpBaking: Escape pressed, closing help book.");
        HelpGuideSystem.CloseHelpScreen();
    }

    void Refresh()
    {
        // Tr is looked up on every call, so the text follows the current locale.
        LabelTitle.Text = Tr(LocIdTitle);
        LabelTipsPage.Text = Tr("HELP_BAKING_1");
        LabelExample1.Text = Tr("HELP_BAKING_2");
        LabelExample2.Text = Tr("HELP_BAKING_3");
        LabelExample3.Text = Tr("HELP_BAKING_4");
    }

    public override void OnClose()
    {
        ReleaseFocus();
        Visible = false;
    }

    public override void Process(float delta) { }
}
