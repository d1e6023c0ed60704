/*
 * Wires a help screen's labels and escape button, filling each label's text from translation keys
 * and showing or hiding the screen on open and close. Init must run first: it caches the nodes,
 * gives each label its key and subscribes the escape button to closing the help screen. OnOpen and
 * OnLocalizationChanged then rewrite every label through Refresh.
 */
using Godot;
namespace Atomcraft;
/// <summary>
/// Help screen showing nuclear tips and examples under a localized title.
/// </summary>
[ScriptPath("res://Scripts/HelpNuclear.cs")]
public partial class HelpNuclear : HelpScreen
{
	private TextureRect Dimmer;
	public override HelpGuideNodeId ID => HelpGuideNodeId.Nuclear;
	private Button ButtonEscape;
	private LocalizedLabel LabelTipsPage;
	private LocalizedLabel LabelExample1;
	private LocalizedLabel LabelExample2;
	private LocalizedLabel LabelExample3;
	private LocalizedLabel LabelTitle;
	private string LocIdTitle;
	/// <summary>
	/// Must be called before OnOpen, OnLocalizationChanged or OnClose, since they use the fields
	/// assigned here.
	/// </summary>
	public override HelpNuclear Init(string locIdTitle)
	{
		LocIdTitle = locIdTitle;
		Dimmer = GetNode<TextureRect>("Dimmer");
		LabelTipsPage = GetNode<LocalizedLabel>("TipsPage/Label")
			.Init("HELP_NUCLEAR_1");
		LabelExample1 = GetNode<LocalizedLabel>("Example_1/Label")
			.Init("HELP_NUCLEAR_2");
		LabelExample2 = GetNode<LocalizedLabel>("Example_2/Label")
			.Init("HELP_NUCLEAR_3");
		LabelExample3 = GetNode<LocalizedLabel>("Example_3/Label")
			.Init("HELP_NUCLEAR_4");
		LabelTitle = GetNode<LocalizedLabel>("LabelTitle")
			.Init(LocIdTitle);
		ButtonEscape = GetNode<Button>("ButtonEscape");
		// Escape closes through the help guide system, not through Gameplay.CloseCurrentWindow.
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
		// Runs after the labels' own updates, so the Tr texts set here are the ones left showing.
		Refresh();
	}
	private void OnButtonReturnToTitlePressed()
	{
		Refresh();
		Gameplay.CloseCurrentWindow();
	}
	public void OnButtonEscapePressed()
	{
		GD.Print("HelpNuclear: Escape pressed, closing help book.");
		HelpGuideSystem.CloseHelpScreen();
	}
	/// <summary>
	/// Sets each label with Tr using the same keys given to its Init; the title uses the key stored
	/// by Init.
	/// </summary>
	private void Refresh()
	{
		LabelTitle.Text = Tr(LocIdTitle);
		LabelTipsPage.Text = Tr("HELP_NUCLEAR_1");
		LabelExample1.Text = Tr("HELP_NUCLEAR_2");
		LabelExample2.Text = Tr("HELP_NUCLEAR_3");
		LabelExample3.Text = Tr("HELP_NUCLEAR_4");
	}
	public override void OnClose()
	{
		// Focus is released before hiding so this control does not keep it while invisible.
		ReleaseFocus();
		Visible = false;
	}
	public override void Process(float delta)
	{
	}
}
