/*
 * Shows a fixed help screen with one tips page and three examples, each label bound to its own
 * localization id, plus a title whose id is passed to Init. Init must run first, since it resolves
 * the child nodes and wires the escape button; OnOpen and OnLocalizationChanged then reset the
 * title text, and OnClose hides the screen.
 */
using Godot;

namespace Atomcraft;

public partial class HelpParticlePhysics : HelpScreen
{
	TextureRect Dimmer;
	Button ButtonEscape;
	LocalizedLabel LabelTipsPage, LabelExample1, LabelExample2, LabelExample3, LabelTitle;
	string LocIdTitle;

	public override HelpGuideNodeId ID => HelpGuideNodeId.ParticlePhysics;

	/// <summary>
	/// Returns this so a caller can chain Init onto node creation; every path given to GetNode must
	/// match the scene's child nodes.
	/// </summary>
	public override HelpParticlePhysics Init(string locIdTitle)
	{
		LocIdTitle = locIdTitle;

		Dimmer = GetNode<TextureRect>("Dimmer");
		LabelTipsPage = GetNode<LocalizedLabel>("TipsPage/Label").Init("HELP_NUCLEAR_1");
		LabelExample1 = GetNode<LocalizedLabel>("Example_1/Label").Init("HELP_NUCLEAR_2");
		LabelExample2 = GetNode<LocalizedLabel>("Example_2/Label").Init("HELP_NUCLEAR_3");
		LabelExample3 = GetNode<LocalizedLabel>("Example_3/Label").Init("HELP_NUCLEAR_4");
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

	void OnButtonReturnToTitlePressed()
	{
		Refresh();
		Gameplay.CloseCurrentWindow();
	}

	public void OnButtonEscapePressed()
	{
		GD.Print($"HelpParticlePhysics: Escape pressed, closing help book.");
		HelpGuideSystem.CloseHelpScreen();
	}

	/// <summary>
	/// Runs after the labels refresh in OnLocalizationChanged, so the title is set last from Tr on
	/// the stored id.
	/// </summary>
	void Refresh()
	{
		LabelTitle.Text = Tr(LocIdTitle);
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
