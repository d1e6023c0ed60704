/*
 * Shows one help page. Init caches the child nodes and initializes the image and text children.
 * SetHelpPage then stores a page, and Refresh pushes its title, optional image and text key into
 * them. Refresh reads HelpPage, so SetHelpPage must run before Refresh or OnLocalizationChanged.
 */
using Godot;
namespace Atomcraft;
/// <summary>
/// A panel for displaying a help page's title, text and image.
/// </summary>
[ScriptPath("res://Scripts/HelpPagePanel.cs")]
public partial class HelpPagePanel : Control
{
	private LocalizedLabel LabelTitle;
	private Button ButtonForward;
	private Button ButtonBack;
	private ScrollContainer ScrollContainer;
	private VBoxContainer VBoxContainer;
	private HelpImages HelpImages;
	private HelpTextBlock HelpTextBlock;
	private HelpPage HelpPage;

	public HelpPagePanel Init()
	{
		LabelTitle = GetNode<LocalizedLabel>("LabelTitle");
		ButtonForward = GetNode<Button>("ButtonForward");
		ButtonBack = GetNode<Button>("ButtonBack");
		ScrollContainer = GetNode<ScrollContainer>("ScrollContainer");
		VBoxContainer = GetNode<VBoxContainer>("ScrollContainer/VBoxContainer");
		HelpImages = GetNode<HelpImages>("ScrollContainer/VBoxContainer/HelpImages").Init();
		HelpTextBlock = GetNode<HelpTextBlock>(
			"ScrollContainer/VBoxContainer/HelpTextBlock").Init();
		return this;
	}
	public void SetHelpPage(HelpPage helpPage)
	{
		HelpPage = helpPage;
		Refresh();
	}
	public void OnLocalizationChanged()
	{
		Refresh();
	}
	/// <summary>
	/// Passes keys, not finished text, so the title label and text block do the translating.
	/// </summary>
	public void Refresh()
	{
		LabelTitle.SetText(HelpPage.TitleLocId);
		// With no image, the previous image stays set in HelpImages but is hidden by the next
		// line.
		if (HelpPage.Image != null)
			HelpImages.SetImage(HelpPage.Image);
		HelpImages.Visible = HelpPage.Image != null;
		HelpTextBlock.SetTextLocId(HelpPage.TextLocId);
	}
}
