/*
 * Cake help screen: Init binds four localized body labels, a title label and the escape button,
 * and OnOpen refreshes the title and shows the screen. Init must come first, since the other
 * methods use the fields it sets. Pressing escape closes the screen through HelpGuideSystem, and
 * OnClose hides it.
 */
using Godot;

namespace Atomcraft;

public partial class HelpCake : HelpScreen
{
    TextureRect Dimmer;

    Button ButtonEscape;
    LocalizedLabel LabelTipsPage;
    LocalizedLabel LabelExample1;
    LocalizedLabel LabelExample2;
    LocalizedLabel LabelExample3;
    LocalizedLabel LabelTitle;
 

    public override HelpGuideNodeId ID => HelpGuideNodeId.Cake;

    string LocIdTitle;
    /// <summary>
    /// Each Init call subscribes another Pressed handler; the returned this allows chaining.
    /// </summary>
    public override HelpCake Init(string locIdTitle)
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
        GD.Print("HelpCake: Escape pressed, closing help book.");
        HelpGuideSystem.CloseHelpScreen();
    }


    /// <summary>
    /// Only the title is rewritten with Tr here; the other labels change only through their own
    /// OnLocalizationChanged calls.
    /// </summary>
    void Refresh()
    {

        

        LabelTitle.Text = Tr(LocIdTitle);
    }

    /// <summary>
    /// Focus is released before hiding so the hidden screen keeps no input.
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
