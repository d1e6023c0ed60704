/*
 * Builds one help screen. Init looks up child nodes by path, binds four fixed text keys and a
 * caller-supplied title key to labels, and wires the escape button, so it must run before OnOpen,
 * OnLocalizationChanged or Refresh, which use those fields. OnOpen refreshes the title and shows
 * the screen, and OnClose drops focus and hides it.
 */
using Godot;

namespace Atomcraft;


public partial class HelpFuels : HelpScreen
{
    #region Nodes
    TextureRect Dimmer;
    Button ButtonEscape;
    LocalizedLabel LabelTipsPage;
    LocalizedLabel LabelExample1;
    LocalizedLabel LabelExample2;
    LocalizedLabel LabelExample3;
    LocalizedLabel LabelTitle;
    #endregion

    #region Variables
    private string LocIdTitle;
    #endregion

    #region Readonly Properties
    public override HelpGuideNodeId ID => HelpGuideNodeId.Fuels; 


    /// <summary>
    /// Returns the same instance so the call can be chained where the screen is created.
    /// </summary>
    public override HelpFuels Init(string locIdTitle)
    {
        LocIdTitle = locIdTitle;

        //Nodes
        Dimmer = GetNode<TextureRect>("Dimmer");

        LabelTipsPage = GetNode<LocalizedLabel>("TipsPage/Label").Init("HELP_SOURCE_ORES_1");
        LabelExample1 = GetNode<LocalizedLabel>("Example_1/Label").Init("HELP_SOURCE_ORES_2");
        LabelExample2 = GetNode<LocalizedLabel>("Example_2/Label").Init("HELP_SOURCE_ORES_3");
        LabelExample3 = GetNode<LocalizedLabel>("Example_3/Label").Init("HELP_SOURCE_ORES_4");
        // The title key comes from the argument and is kept in LocIdTitle so Refresh can translate
        // it again later.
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
        // Runs after the label updates, so the title ends as Tr(LocIdTitle) whatever the title
        // label's own update wrote.
        Refresh();
    }
    void OnButtonReturnToTitlePressed()
    {
        Refresh();
        Gameplay.CloseCurrentWindow();
    }

    public void OnButtonEscapePressed()
    {
        GD.Print("HelpFuels: Escape pressed, closing help book.");
        // Close the help book when escape is pressed
        HelpGuideSystem.CloseHelpScreen();
    }
    void Refresh()
    {
        // Tr looks the key up in the active translation and returns the key itself when no entry
        // exists.
        LabelTitle.Text = Tr(LocIdTitle);
    }
    public override void OnClose()
    {
        // Gives up keyboard focus before hiding, so a hidden screen keeps no input focus.
        ReleaseFocus();
        Visible = false;
    }

    public override void Process(float delta)
    {
    }

    #endregion
}
