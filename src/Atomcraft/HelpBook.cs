/*
 * Shows a help book as a front cover followed by two-page spreads, with buttons that turn pages or
 * close the screen. Init must run first, since it looks up the child nodes by path and hooks each
 * button's press to a handler. Each page turn changes CurrentPageIndex and then calls Refresh,
 * which picks the visible parts and fills the labels from translation keys built from that index.
 * OnOpen restarts at the cover, and a language change rewrites every label.
 */
using System.Reflection.Metadata;
using Godot;

namespace Atomcraft;
public partial class HelpBook : HelpScreen {
	private TextureRect Dimmer = null!;
	private Control FrontCover = null!;
	private Control LeftPage = null!;
	private Control RightPage = null!;
	private Control BackCover = null!;
	private Button ButtonEscape = null!;
	private Button ButtonTitleRight = null!;
	private Button ButtonLeft = null!;
	private Button ButtonRight = null!;
	private Button ButtonReturnToTitle = null!;
	private LocalizedLabel LabelBookTitle = null!;
	private LocalizedLabel LabelTitle = null!;
	private LocalizedLabel LabelPageLeft = null!;
	private LocalizedLabel LabelPageRight = null!;

	private const int MAX_PAGE_INDEX = 6;
	/// <summary>
	/// 0 means the front cover; otherwise it is the left page number of the shown spread, which
	/// page turns set to 1, 3 or 5.
	/// </summary>
	private int CurrentPageIndex = 0;
	private string LocIdTitle = null!;

	public override HelpGuideNodeId ID => HelpGuideNodeId.Basics;

	/// <summary>
	/// From the cover it goes to spread 1, then steps by two, and -1 means there is no later
	/// spread, e.g. 0 → 1 → 3 → 5 → -1.
	/// </summary>
	private int GetNextPageIndex() {
		if (CurrentPageIndex == 0) {
			return 1;
		}
		else if (CurrentPageIndex < 5) {
			return CurrentPageIndex + 2;
		}
		return -1;
	}
	/// <summary>
	/// Returns -1 on the cover; indices 1 and 2 go back to the cover and others step back by two,
	/// e.g. 5 → 3 → 1 → 0.
	/// </summary>
	private int GetPrevPageIndex() {
		if (CurrentPageIndex == 0) {
			return -1;
		}
		else if (CurrentPageIndex == 1 || CurrentPageIndex == 2) {
			return 0;
		}
		return CurrentPageIndex - 2;
	}

	public override HelpBook Init(string locIdTitle) {
		this.LocIdTitle = locIdTitle;
		Dimmer = GetNode<TextureRect>("Dimmer");
		FrontCover = GetNode<Control>("FrontCover");
		LeftPage = GetNode<Control>("LeftPage");
		RightPage = GetNode<Control>("RightPage");
		BackCover = GetNode<Control>("BackCover");
		LabelBookTitle = FrontCover.GetNode<LocalizedLabel>("Label");
		LabelPageLeft = LeftPage.GetNode<LocalizedLabel>("Label");
		LabelPageRight = RightPage.GetNode<LocalizedLabel>("Label");
		LabelTitle = GetNode<LocalizedLabel>("LabelTitle");
		ButtonEscape = GetNode<Button>("ButtonEscape");
		ButtonTitleRight = FrontCover.GetNode<Button>("ButtonTitleRight");
		ButtonLeft = LeftPage.GetNode<Button>("ButtonLeft");
		ButtonRight = RightPage.GetNode<Button>("ButtonRight");
		ButtonReturnToTitle = RightPage.GetNode<Button>("ButtonReturnToTitle");

		ButtonEscape.Pressed += OnButtonEscapePressed;
		ButtonTitleRight.Pressed += OnButtonTitleRightPressed;
		ButtonLeft.Pressed += OnButtonLeftPressed;
		ButtonRight.Pressed += OnButtonRightPressed;
		ButtonReturnToTitle.Pressed += OnButtonReturnToTitlePressed;
		return this;
	}
	public override void OnOpen() {
		CurrentPageIndex = 0;
		Refresh();
		Visible = true;
	}
	/// <summary>
	/// Labels are told of the new language first, then Refresh sets their text again through Tr.
	/// </summary>
	public override void OnLocalizationChanged() {
		LabelBookTitle.OnLocalizationChanged();
		LabelPageLeft.OnLocalizationChanged();
		LabelPageRight.OnLocalizationChanged();
		LabelTitle.OnLocalizationChanged();
		Refresh();
	}

	/// <summary>
	/// The cover's own right button turns to the first spread, just like the right page button.
	/// </summary>
	private void OnButtonTitleRightPressed() {
		OnButtonRightPressed();
	}
	private void OnButtonLeftPressed() {
		int index = GetPrevPageIndex();
		if (index == -1) {
			return;
		}
		CurrentPageIndex = index;
		Refresh();
	}
	private void OnButtonRightPressed() {
		int index = GetNextPageIndex();
		if (index == -1) {
			return;
		}
		CurrentPageIndex = index;
		Refresh();
	}
	/// <summary>
	/// Resets to the cover before closing so the book opens there next time.
	/// </summary>
	private void OnButtonReturnToTitlePressed() {
		CurrentPageIndex = 0;
		Refresh();
		Gameplay.CloseCurrentWindow();
	}
	public void OnButtonEscapePressed() {
		GD.Print("HelpBook: Escape pressed, closing help book.");
		HelpGuideSystem.CloseHelpScreen();
	}

	/// <summary>
	/// Shows either the cover alone or both pages, with the back cover hidden in both cases; on the
	/// cover it returns before the page texts, so they keep their last values.
	/// </summary>
	private void Refresh() {
		// reset the visibility of all pages
		if (CurrentPageIndex == 0) {
			// front cover
			FrontCover.Visible = true;
			LeftPage.Visible = false;
			RightPage.Visible = false;
			BackCover.Visible = false;
		} else {
			FrontCover.Visible = false;
			LeftPage.Visible = true;
			RightPage.Visible = true;
			BackCover.Visible = false;
		}

		// Refresh the content of the pages
		LabelTitle.Text = Tr(LocIdTitle);
		if (CurrentPageIndex == 0) {
			// front cover
			LabelBookTitle.Text = Tr("HELPBOOK_TITLE");
			return;
		}
		// The right page takes the next key, e.g. index 3 fills HELPBOOK_PAGE_3 and
		// HELPBOOK_PAGE_4.
		LabelPageLeft.Text = Tr("HELPBOOK_PAGE_" + CurrentPageIndex);
		LabelPageRight.Text = Tr("HELPBOOK_PAGE_" + (CurrentPageIndex + 1));
	}

	public override void OnClose() {
		ReleaseFocus();
		Visible = false;
	}
	public override void Process(float delta) { }
}
