/*
 * Brewing help screen: Init binds four localized body labels, a title label and the escape button
 * by node path, and OnOpen fills every label's text through Tr before showing the screen. Init
 * must run before OnOpen, OnLocalizationChanged or Refresh, because those use label fields that
 * only Init assigns. Pressing escape asks HelpGuideSystem to close the help screen, and OnClose
 * hides this node.
 */
using Godot;

namespace Atomcraft;

public partial class HelpBrewing : HelpScreen
{
    TextureRect Dimmer;

    Button ButtonEscape;
    LocalizedLabel LabelTipsPage;
    LocalizedLabel LabelExample1;
    LocalizedLabel LabelExample2;
    LocalizedLabel LabelExample3;
    LocalizedLabel LabelTitle;

    public override HelpGuideNodeId ID => HelpGuideNodeId.Brewing;

    string LocIdTitle;
    /// <summary>
    /// Node paths are relative to this node. Init subscribes the Pressed handler each time it runs,
    /// so a second call would attach it twice. It returns this so the call can be chained.
    /// </summary>
    public override HelpBrewing Init(string locIdTitle)
    {
        LocIdTitle = locIdTitle;

        Dimmer = GetNode<TextureRect>("Dimmer");

        LabelTipsPage = GetNode<LocalizedLabel>("TipsPage/Label").Init("HELP_BREWING_1");
        LabelExample1 = GetNode<LocalizedLabel>("Example_1/Label").Init("HELP_BREWING_2");
        LabelExample2 = GetNode<LocalizedLabel>("Example_2/Label").Init("HELP_BREWING_3");
        LabelExample3 = GetNode<LocalizedLabel>("Example_3/Label").Init("HELP_BREWING_4");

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

    

    /// <summary>
    /// Each label handles the change itself first, then Refresh rewrites the same keys with Tr for
    /// the current locale.
    /// </summary>
    public override void OnLocalizationChanged()
    {
        LabelTipsPage.OnLocalizationChanged();
        LabelExample1.OnLocalizationChanged();
        LabelExample2.OnLocalizationChanged();
        LabelExample3.OnLocalizationChanged();
        LabelTitle.OnLocalizationChanged();

        Refresh();
    }

    private void OnButtonReturnToTitlePressed()
    {
        Refresh();
        Gameplay.CloseCurrentWindow();
    }

    public void OnButtonEscapePressed()
    {
        GD.Print("HelpBrewing: Escape pressed, closing help book.");
        HelpGuideSystem.CloseHelpScreen();
    }


    /// <summary>
    /// The title uses the key stored by Init; the other keys are the same ones Init passed to the
    /// labels.
    /// </summary>
    void Refresh()
    {
        LabelTitle.Text = Tr(LocIdTitle);
        LabelTipsPage.Text = Tr("HELP_BREWING_1");
        LabelExample1.Text = Tr("HELP_BREWING_2");
        LabelExample2.Text = Tr("HELP_BREWING_3");
        LabelExample3.Text = Tr("HELP_BREWING_4");
    }

    /// <summary>
    /// Focus is dropped before hiding so the hidden control does not keep keyboard input.
    /// </summary>
    public override void OnClose()
    {
        ReleaseFocus();
        Visible = false;
    }

    public override void Process(float delta)
    {
    }
}
