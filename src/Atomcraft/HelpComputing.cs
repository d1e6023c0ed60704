/*
 * Shows one help page from a Godot scene. Init binds a title label and four text labels by node
 * path, each to a fixed localization key, and hooks the escape button to close the help screen.
 * OnOpen and OnClose toggle visibility, and a language change makes every label reload its text.
 * Init has to run first, because every label field stays null until it does.
 */
using Godot;

namespace Atomcraft;

public partial class HelpComputing : HelpScreen
{
    public override HelpGuideNodeId ID => HelpGuideNodeId.Computing;
    private TextureRect Dimmer;
    private Button ButtonEscape;
    private LocalizedLabel LabelTipsPage;
    private LocalizedLabel LabelExample1;
    private LocalizedLabel LabelExample2;
    private LocalizedLabel LabelExample3;
    private LocalizedLabel LabelTitle;

    private string LocIdTitle;

    /// <summary>
    /// Paths are relative to this node. The method returns this so the caller can chain the setup.
    /// </summary>
    public override HelpComputing Init(string locIdTitle)
    {
        LocIdTitle = locIdTitle;
        Dimmer = GetNode<TextureRect>("Dimmer");
        LabelTipsPage = GetNode<LocalizedLabel>("TipsPage/Label").Init("HELP_PIXEL_CRAFTING_1");
        LabelExample1 = GetNode<LocalizedLabel>("Example_1/Label").Init("HELP_PIXEL_CRAFTING_2");
        LabelExample2 = GetNode<LocalizedLabel>("Example_2/Label").Init("HELP_PIXEL_CRAFTING_3");
        LabelExample3 = GetNode<LocalizedLabel>("Example_3/Label").Init("HELP_PIXEL_CRAFTING_4");
        LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init(LocIdTitle);
        ButtonEscape = GetNode<Button>("ButtonEscape");
        // The handler is subscribed here only. A second Init call would add another handler, so
        // one press would call CloseHelpScreen twice.
        ButtonEscape.Pressed += OnButtonEscapePressed;
        return this;
    }

    public override void OnOpen()
    {
        // The title is refreshed before the page becomes visible, so it never appears with stale
        // text.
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
        // Refresh runs last, so the title always ends up as Tr of the stored key.
        Refresh();
    }

    void OnButtonReturnToTitlePressed()
    {
        Refresh();
        Gameplay.CloseCurrentWindow();
    }

    public void OnButtonEscapePressed()
    {
        GD.Print("HelpComputing: Escape pressed, closing help book.");
        HelpGuideSystem.CloseHelpScreen();
    }

    private void Refresh()
    {
        // Tr looks the key up in the active translation. If nothing matches, Godot returns the key
        // itself.
        LabelTitle.Text = Tr(LocIdTitle);
    }

    public override void OnClose()
    {
        // Focus is dropped before hiding so that no hidden control keeps keyboard input.
        ReleaseFocus();
        Visible = false;
    }

    public override void Process(float delta)
    {
    }
}
