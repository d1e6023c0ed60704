/*
 * Shows a help page about animals, built the same way as the other help screens, with a title key
 * passed in at creation and fixed text keys for its labels. Init must run first to resolve the
 * nodes by scene path, bind keys and connect the escape button. Refresh rewrites the title and
 * three text labels on open and on a language change. The third example label is bound in Init and
 * alerted on a language change, but Refresh never sets its text.
 */
using Atomcraft;
using Godot;
using static Atomcraft.GameData;

namespace Atomcraft;

public partial class HelpAnimals : HelpScreen
{

    //  nodes

    private TextureRect Dimmer;
    private Button ButtonEscape;
    private LocalizedLabel LabelTipsPage;
    private LocalizedLabel LabelExample1;
    private LocalizedLabel LabelExample2;
    private LocalizedLabel LabelExample3;
    private LocalizedLabel LabelTitle;

    //  vars

    private string LocIdTitle; //  seriized

    //--------//
    //  INIT  //
    //--------//
    public override HelpGuideNodeId ID => HelpGuideNodeId.Animals;
    /// <summary>
    /// Returns itself so the creator can chain the call; each path must match a node in the scene.
    /// </summary>
    public override HelpAnimals Init(string locIdTitle) //  called by babymaker
    {

        //  save params
        this.LocIdTitle = locIdTitle;

        //  get nodes
        Dimmer = GetNode<TextureRect>("Dimmer");
        LabelTipsPage = GetNode<LocalizedLabel>("TipsPage/Label").Init("HELP_ANIMALS_1");
        LabelExample1 = GetNode<LocalizedLabel>("Example_1/Label").Init("HELP_ANIMALS_2");
        LabelExample2 = GetNode<LocalizedLabel>("Example_2/Label").Init("HELP_ANIMALS_3");
        LabelExample3 = GetNode<LocalizedLabel>("Example_3/Label").Init("");
        LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init(LocIdTitle);
        ButtonEscape = GetNode<Button>("ButtonEscape");

        //  init
        ButtonEscape.Pressed += OnButtonEscapePressed;

        return this;
    }

    //-----------------//
    //  VISUAL EVENTS  //
    //-----------------//
    public override void OnOpen()
    {
        //  refresh
        Refresh();

        //  visibility
        this.Visible = true;
    }
    /// <summary>
    /// Every label, including the third example, gets the alert, but Refresh then overwrites only
    /// four of them.
    /// </summary>
    public override void OnLocalizationChanged()
    {
        //  call alert
        LabelTipsPage.OnLocalizationChanged();
        LabelExample1.OnLocalizationChanged();
        LabelExample2.OnLocalizationChanged();
        LabelExample3.OnLocalizationChanged();
        LabelTitle.OnLocalizationChanged();

        //  refresh
        Refresh();
    }

    //--------------------------//
    //  EVENTS: CONFIRM WINDOW  //
    //--------------------------//
    private void OnButtonReturnToTitlePressed()
    {
        //  refresh
        Refresh();

        //  close window
        Gameplay.CloseCurrentWindow();
    }

    //-----------------//
    //  EVENTS: INPUT  //
    //-----------------//
    public void OnButtonEscapePressed()
    {
        GD.Print("HelpAnimals: Escape pressed, closing help book.");
        // Closing is handed to HelpGuideSystem rather than done here.
        HelpGuideSystem.CloseHelpScreen();
    }

    //-------------//
    //  REFRESHER  //
    //-------------//
    private void Refresh()
    {
        // Tr returns the key itself when the active locale has no entry for it.
        LabelTitle.Text = Tr(LocIdTitle);
        LabelTipsPage.Text = Tr("HELP_ANIMALS_1");
        LabelExample1.Text = Tr("HELP_ANIMALS_2");
        LabelExample2.Text = Tr("HELP_ANIMALS_3");
    }

    //-----------//
    //  PUBLIC   //
    //-----------//
    public override void OnClose() //  called by parent
    {
        // Focus is dropped before hiding so that input does not stay on an invisible control.
        ReleaseFocus();
        this.Visible = false;
    }

    //-----------//
    //  PROCESS  //
    //-----------//
    public override void Process(float delta) //  called by gameplay
    {

    }

}
