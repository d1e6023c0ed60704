/*
 * Help screen for source ores: Init looks up the title, the tip label and three example labels by
 * node path and wires the escape button, and afterwards OnOpen, OnLocalizationChanged and OnClose
 * show, retranslate or hide it. Init has to run first, since every other member reads the fields
 * it fills.
 */
using Godot;

namespace Atomcraft;

public partial class HelpSourceOres : HelpScreen
{
	public override HelpGuideNodeId ID => HelpGuideNodeId.SourceOres;

	TextureRect Dimmer;
	Button ButtonEscape;
	LocalizedLabel 
		LabelTipsPage,
		LabelExample1,
		LabelExample2,
		LabelExample3,
		LabelTitle
	;

	string LocIdTitle;
	public override HelpSourceOres Init(string locIdTitle)
	{
		LocIdTitle = locIdTitle;

		Dimmer = GetNode<TextureRect>("Dimmer");

		LabelTipsPage = GetNode<LocalizedLabel>("TipsPage/Label").Init("HELP_SOURCE_ORES_1");
		
		LabelExample1 = GetNode<LocalizedLabel>("Example_1/Label").Init("HELP_SOURCE_ORES_2");
		LabelExample2 = GetNode<LocalizedLabel>("Example_2/Label").Init("HELP_SOURCE_ORES_3");
		LabelExample3 = GetNode<LocalizedLabel>("Example_3/Label").Init("HELP_SOURCE_ORES_4");

		// The title key comes from the caller and is kept in LocIdTitle so that Refresh can
		// translate it again later.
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

		// Runs after the labels update themselves, so the Tr text assigned in Refresh is what ends
		// up displayed.
		Refresh();
	}

	void OnButtonReturnToTitlePressed()
	{
		Refresh();
		Gameplay.CloseCurrentWindow();
	}

	public void OnButtonEscapePressed()
	{
		GD.Print("HelpSourceOres: Escape pressed, closing help book.");
		HelpGuideSystem.CloseHelpScreen();
	}

	void Refresh()
	{
		LabelTitle.Text = Tr(LocIdTitle);
		LabelTipsPage.Text = Tr("HELP_SOURCE_ORES_1");
		LabelExample1.Text = Tr("HELP_SOURCE_ORES_2");
		LabelExample2.Text = Tr("HELP_SOURCE_ORES_3");
		LabelExample3.Text = Tr("HELP_SOURCE_ORES_4");
	}

	public override void OnClose()
	{
		// Gives up keyboard focus before the screen is hidden.
		ReleaseFocus();
		Visible = false;
	}

	public override void Process(float delta)
	{	
	}

}
