/*
 * Button for one help topic: SetPage looks the name up in HelpPages.Pages and keeps that page, and
 * a press passes it to HelpWindow.SetHelpPage.
 */
using Godot;

namespace Atomcraft;

public partial class HelpTopicButton : Control
{
	Button Button;
	LocalizedLabel LabelTitle;

	HelpPage HelpPage;

	public HelpTopicButton Init()
	{
		Button = GetNode<Button>("Button");
		LabelTitle = GetNode<LocalizedLabel>("LabelTitle");

		Button.Pressed += OnButtonPressed;

		return this;
	}

	void OnButtonPressed()
	{
		HelpWindow.SetHelpPage(HelpPage);
	}

	public void OnLocalizationChanged()
	{
		LabelTitle.SetText(HelpPage.TitleLocId);
	}

	public void SetPage(string pageName)
	{
		if (!HelpPages.Pages.TryGetValue(pageName, out var helpPage))
		{
			GD.PrintErr($"HelpTopicButton: Help page '{pageName}' not found.");
			// An unknown name leaves the previous page and title in place.
			return;
		}

		HelpPage = helpPage;
		LabelTitle.SetText(helpPage.TitleLocId);
	}

}
