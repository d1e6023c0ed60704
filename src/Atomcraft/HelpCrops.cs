/*
 * Shows a crops help page: a title plus four text labels, each tied to a fixed translation key,
 * and an escape button that closes the page through HelpGuideSystem. Init has to run first,
 * because it caches the node references that OnOpen, OnLocalizationChanged and Refresh use.
 * Opening the page rewrites its text and then shows it. Closing releases focus and hides it.
 */
using Godot;

namespace Atomcraft;

public partial class HelpCrops : HelpScreen
{
	public override HelpGuideNodeId ID => HelpGuideNodeId.Crops;

	private TextureRect Dimmer;
    private Button ButtonEscape;

    private LocalizedLabel LabelTipsPage;
	private LocalizedLabel LabelExample1;
    private LocalizedLabel LabelExample2;
    private LocalizedLabel LabelExample3;
	private LocalizedLabel LabelTitle;

    private string LocIdTitle;


    /// <summary>
    /// Returns this so the caller can chain calls; each node path must exist in the scene or
    /// GetNode fails.
    /// </summary>
    public override HelpCrops Init(string locIdTitle)
	{
		LocIdTitle = locIdTitle;

		Dimmer = GetNode<TextureRect>("Dimmer");

		LabelTipsPage = GetNode<LocalizedLabel>("TipsPage/Label").Init("HELP_CROPS_1");
		LabelExample1 = GetNode<LocalizedLabel>("Example_1/Label").Init("HELP_CROPS_2");
		LabelExample2 = GetNode<LocalizedLabel>("Example_2/Label").Init("HELP_CROPS_3");
		LabelExample3 = GetNode<LocalizedLabel>("Example_3/Label").Init("HELP_CROPS_4");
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
		// The labels are updated first, then Refresh writes Tr of the same keys into their Text,
		// so the translated strings are what stay shown.
		Refresh();
	}

	private void OnButtonReturnToTitlePressed()
    {
        Refresh();

        Gameplay.CloseCurrentWindow();
    }

    public void OnButtonEscapePressed()
    {
        GD.Print("HelpCrops: Escape pressed, closing help book.");
        HelpGuideSystem.CloseHelpScreen();
    }

	void Refresh()
	{
		// The title key comes from Init's argument, so the caller decides which title this page
		// shows.
		LabelTitle.Text = Tr(LocIdTitle);
        LabelTipsPage.Text = Tr("HELP_CROPS_1");
        LabelExample1.Text = Tr("HELP_CROPS_2");
        LabelExample2.Text = Tr("HELP_CROPS_3");
        LabelExample3.Text = Tr("HELP_CROPS_4");
	}

	public override void OnClose()
	{
		ReleaseFocus();

        Visible = false;
	}

	public override void Process(float delta) 
	{ 
	}
}
