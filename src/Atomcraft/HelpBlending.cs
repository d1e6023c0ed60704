/*
 * Runs a help page with a title, four localized labels and an escape button. Init must run before
 * the page opens: it finds the child nodes by path, binds each label to a key and hooks up the
 * escape button. Refresh runs on open and on a language change. It rewrites only the title from
 * the stored key, so the four text labels depend on their own OnLocalizationChanged. OnClose hides
 * the page and releases focus.
 */
using Godot;

namespace Atomcraft;

public partial class HelpBlending : HelpScreen
{
    private TextureRect Dimmer;
    private Button ButtonEscape;
    private LocalizedLabel LabelTipsPage;
    private LocalizedLabel LabelExample1;
    private LocalizedLabel LabelExample2;
    private LocalizedLabel LabelExample3;
    private LocalizedLabel LabelTitle;

    private string LocIdTitle;

    public override HelpGuideNodeId ID => HelpGuideNodeId.Blending;

    /// <summary>
    /// Returns this for chaining; the title key is stored for later translation in Refresh.
    /// </summary>
    public override HelpBlending Init(string locIdTitle)
    {
        LocIdTitle = locIdTitle;

        Dimmer = GetNode<TextureRect>("Dimmer");
        LabelTipsPage = GetNode<LocalizedLabel>("TipsPage/Label").Init("HELP_BAKING_1");
        LabelExample1 = GetNode<LocalizedLabel>("Example_1/Label").Init("HELP_BAKING_2");
        LabelExample2 = GetNode<LocalizedLabel>("Example_2/Label").Init("HELP_BAKING_3");
        LabelExample3 = GetNode<LocalizedLabel>("Example_3/Label").Init("HELP_BAKING_4");
        LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init(LocIdTitle);
        ButtonEscape = GetNode<Button>("ButtonEscape");
        ButtonEscape.Pressed += OnButtonEscapePressed;

        return this;
    }

    public override void OnOpen()
    {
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
        // The labels update first, then Refresh applies the title again from LocIdTitle.
        Refresh();
    }

    void OnButtonReturnToTitlePressed()
    {
        Refresh();
        Gameplay.CloseCurrentWindow();
    }

    public void OnButtonEscapePressed()
    {
        GD.Print("HelpBlending: Escape pressed, closing help book.");
        HelpGuideSystem.CloseHelpScreen();
    }

    void Refresh()
    {
        LabelTitle.Text = Tr(LocIdTitle);
    }

    public override void OnClose()
    {
        ReleaseFocus();
        // Focus is released before hiding, so the hidden page keeps no keyboard input.
        Visible = false;
    }
    public override void Process(float delta) { }
}
