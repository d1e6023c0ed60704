/*
 * Drives a help page whose scene holds a title and four text labels. Init resolves those labels by
 * path, gives each one a fixed key and subscribes the escape button to close the help screen. The
 * opening and closing hooks refresh the title and switch visibility. When the language changes,
 * each label reloads itself and then the title is refreshed again. Init must be called before any
 * other hook touches the label fields.
 */
using Godot;

namespace Atomcraft;

public partial class HelpCooking : HelpScreen
{
    public override HelpGuideNodeId ID => HelpGuideNodeId.Cooking;
    private TextureRect Dimmer;
    private Button ButtonEscape;
    private LocalizedLabel LabelTipsPage;
     private LocalizedLabel LabelExample1;
    private LocalizedLabel LabelExample2;
    private LocalizedLabel LabelExample3;
    private LocalizedLabel LabelTitle;

    private string LocIdTitle;

    /// <summary>
    /// The stored title key is reused by Refresh. Calling this method twice would attach the escape
    /// handler twice.
    /// </summary>
    public override HelpCooking Init(string locIdTitle)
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
        // The title text is set first, so the page shows the current language as soon as it
        // becomes visible.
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
        // The title is refreshed after all labels, so it ends up as Tr of the stored key.
        Refresh();
    }

    void OnButtonReturnToTitlePressed()
    {
        Refresh();
        Gameplay.CloseCurrentWindow();
    }

    public void OnButtonEscapePressed()
    {
        GD.Print("HelpCooking: Escape pressed, closing help book.");
        HelpGuideSystem.CloseHelpScreen();
    }

    private void Refresh()
    {
        // If the active translation has no entry for the key, Tr returns the key unchanged.
        LabelTitle.Text = Tr(LocIdTitle);
    }

    public override void OnClose()
    {
        // Focus is released before hiding so that no key input reaches the hidden page.
        ReleaseFocus();
        Visible = false;
    }

    public override void Process(float delta)
    {
    }
}
