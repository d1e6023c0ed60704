/*
 * Shows the forge-design help page. It binds a caller-chosen title and four fixed translation keys
 * to labels and closes through HelpGuideSystem when escape is pressed. Init must run before any
 * other member, because it caches the nodes they use. OnOpen may also advance the tutorial: during
 * step 6 it tries to complete the subgoal for opening this page. It then refreshes the text and
 * shows the page. OnClose releases focus and hides the page, and Process does nothing per frame.
 */
using Godot;

namespace Atomcraft;

public partial class HelpForgeDesign : HelpScreen
{
    public override HelpGuideNodeId ID => HelpGuideNodeId.ForgeDesign;

    private TextureRect Dimmer;
    private Button ButtonEscape;

    private LocalizedLabel LabelTipsPage;
    private LocalizedLabel LabelExample1;
    private LocalizedLabel LabelExample2;
    private LocalizedLabel LabelExample3;
    private LocalizedLabel LabelTitle;

    private string LocIdTitle;


    /// <summary>
    /// Returns this for chaining; the node paths below must match the scene tree.
    /// </summary>
    public override HelpForgeDesign Init(string locIdTitle)
    {
        LocIdTitle = locIdTitle;

        Dimmer = GetNode<TextureRect>("Dimmer");

        LabelTipsPage = GetNode<LocalizedLabel>("TipsPage/Label").Init("HELP_FORGE_DESIGN_1");
        LabelExample1 = GetNode<LocalizedLabel>("Example_1/Label").Init("HELP_FORGE_DESIGN_2");
        LabelExample2 = GetNode<LocalizedLabel>("Example_2/Label").Init("HELP_FORGE_DESIGN_3");
        LabelExample3 = GetNode<LocalizedLabel>("Example_3/Label").Init("HELP_FORGE_DESIGN_4");
        LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init(LocIdTitle);

        ButtonEscape = GetNode<Button>("ButtonEscape");
        ButtonEscape.Pressed += OnButtonEscapePressed;

        return this;
    }

    public override void OnOpen()
    {
        // Only an unfinished tutorial sitting at step 6 counts this visit. For example, with
        // TutorialStep 6 and TutorialComplete false the subgoal is attempted; at step 7, or once
        // the tutorial is complete, opening the page has no tutorial effect.
        if (!Game.LocalProfile.TutorialComplete && Game.LocalProfile.TutorialStep == 6)
        {
            TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.AccessHelpForgeDesign);
        }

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
        // Refresh runs after the labels react, so the Text values set from Tr are the ones left on
        // screen.
        Refresh();
    }

    private void OnButtonReturnToTitlePressed()
    {
        Refresh();

        Gameplay.CloseCurrentWindow();
    }

    public void OnButtonEscapePressed()
    {
        GD.Print("HelpForgeDesign: Escape pressed, closing help book.");
        HelpGuideSystem.CloseHelpScreen();
    }

    void Refresh()
    {
        LabelTitle.Text = Tr(LocIdTitle);
        LabelTipsPage.Text = Tr("HELP_FORGE_DESIGN_1");
        LabelExample1.Text = Tr("HELP_FORGE_DESIGN_2");
        LabelExample2.Text = Tr("HELP_FORGE_DESIGN_3");
        LabelExample3.Text = Tr("HELP_FORGE_DESIGN_4");
    }

    public override void OnClose()
    {
        // Focus is released before hiding, so the hidden page does not keep input focus.
        ReleaseFocus();

        Visible = false;
    }

    public override void Process(float delta)
    {
    }
}
