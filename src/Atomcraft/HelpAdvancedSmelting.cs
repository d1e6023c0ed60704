/*
 * Shows a help page on advanced smelting: a title whose localization key is passed in, plus four
 * fixed text blocks. Init must run before anything else, because it looks up the child nodes by
 * scene path, binds each label to its key, connects the escape button, and fills the fields that
 * every later method reads. Opening the page and changing the language both go through Refresh,
 * which rewrites all five labels with text for the current locale. Pressing escape passes closing
 * to HelpGuideSystem, and OnClose hides the node.
 */
using Atomcraft;
using Godot;
using static Atomcraft.GameData;

namespace Atomcraft;

public partial class HelpAdvancedSmelting : HelpScreen
{

    //  nodes

    private TextureRect Dimmer;
    /// <summary>
    /// Its Pressed signal is connected once, in Init.
    /// </summary>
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
    public override HelpGuideNodeId ID => HelpGuideNodeId.AdvancedSmelting;
    /// <summary>
    /// Returns itself as the concrete type so the creator can chain the call; each node path below
    /// must exist in the scene.
    /// </summary>
    public override HelpAdvancedSmelting Init(string locIdTitle) //  called by babymaker
    {

        //  save params
        this.LocIdTitle = locIdTitle;

        //  get nodes
        Dimmer = GetNode<TextureRect>("Dimmer");
        // Each label is bound to the same key that Refresh later translates, and the result of
        // Init is what gets stored in the field.
        LabelTipsPage = GetNode<LocalizedLabel>("TipsPage/Label").Init("HELP_ADVANCED_SMELTING_1");
        LabelExample1 = GetNode<LocalizedLabel>("Example_1/Label").Init("HELP_ADVANCED_SMELTING_2");
        LabelExample2 = GetNode<LocalizedLabel>("Example_2/Label").Init("HELP_ADVANCED_SMELTING_3");
        LabelExample3 = GetNode<LocalizedLabel>("Example_3/Label").Init("HELP_ADVANCED_SMELTING_4");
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
    /// The labels are alerted first, and then Refresh overwrites their Text from the same keys, so
    /// the final text comes from Refresh.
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
        GD.Print("HelpAdvancedSmelting: Escape pressed, closing help book.");
        // This page does not hide itself; closing is handed to HelpGuideSystem.
        HelpGuideSystem.CloseHelpScreen();
    }

    //-------------//
    //  REFRESHER  //
    //-------------//
    private void Refresh()
    {
        // Tr looks the key up in Godot's translation server for the active locale and returns the
        // key unchanged when there is no translation.
        LabelTitle.Text = Tr(LocIdTitle);
        LabelTipsPage.Text = Tr("HELP_ADVANCED_SMELTING_1");
        LabelExample1.Text = Tr("HELP_ADVANCED_SMELTING_2");
        LabelExample2.Text = Tr("HELP_ADVANCED_SMELTING_3");
        LabelExample3.Text = Tr("HELP_ADVANCED_SMELTING_4");
    }

    //-----------//
    //  PUBLIC   //
    //-----------//
    public override void OnClose() //  called by parent
    {
        // Focus is released before hiding so that keyboard input is not left on a hidden control.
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
