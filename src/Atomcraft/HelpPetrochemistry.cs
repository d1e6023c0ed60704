/*
 * Runs the «Petrochemistry» help screen. Init finds the child nodes by path, binds each text label
 * to a localization key and wires the Escape button, so Init must run before OnOpen,
 * OnLocalizationChanged or OnClose use those fields. OnOpen refreshes the title and then shows the
 * node. OnClose drops focus and hides it. Pressing Escape hands the closing over to
 * HelpGuideSystem.
 */
using Godot;

namespace Atomcraft;

/// <summary>
/// НАЗНАЧЕНИЕ: экран справки «Нефтехимия». Показывает заголовок, страницу
/// советов и три примера с локализованными текстами.
/// Кнопка Escape закрывает книгу справки через `HelpGuideSystem.CloseHelpScreen()`.
/// </summary>
public partial class HelpPetrochemistry : HelpScreen
{
	// ───── Переопределения ─────
	public override HelpGuideNodeId ID => HelpGuideNodeId.Petrochemistry;

	private TextureRect Dimmer;
	private Button ButtonEscape;
	private LocalizedLabel LabelTipsPage;
	private LocalizedLabel LabelExample1;
	private LocalizedLabel LabelExample2;
	private LocalizedLabel LabelExample3;
	private LocalizedLabel LabelTitle;
	private string LocIdTitle;

	public override HelpPetrochemistry Init(string locIdTitle)
	{
		// The title key is kept in a field because Refresh translates it again on every open and
		// language change.
		LocIdTitle = locIdTitle;
		Dimmer = GetNode<TextureRect>("Dimmer");
		LabelTipsPage = GetNode<LocalizedLabel>("TipsPage/Label").Init("HELP_RECLAMATION_1");
		LabelExample1 = GetNode<LocalizedLabel>("Example_1/Label").Init("HELP_RECLAMATION_2");
		LabelExample2 = GetNode<LocalizedLabel>("Example_2/Label").Init("HELP_RECLAMATION_3");
		LabelExample3 = GetNode<LocalizedLabel>("Example_3/Label").Init("HELP_RECLAMATION_4");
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
		// Each label updates itself first, and Refresh then sets the title text again from the
		// stored key.
		Refresh();
	}

	private void OnButtonReturnToTitlePressed()
	{
		Refresh();
		Gameplay.CloseCurrentWindow();
	}

	public void OnButtonEscapePressed()
	{
		GD.Print("HelpPetrochemistry: Escape pressed, closing help book.");
		HelpGuideSystem.CloseHelpScreen();
	}

	// Вызывается из OnOpen и OnLocalizationChanged.
	private void Refresh()
	{
		// Only the title is rewritten here; the other labels rely on their own
		// OnLocalizationChanged.
		LabelTitle.Text = Tr(LocIdTitle);
	}

	public override void OnClose()
	{
		// Focus is released before hiding, so the hidden screen does not keep keyboard focus.
		ReleaseFocus();
		Visible = false;
	}

	public override void Process(float delta) { }
}
