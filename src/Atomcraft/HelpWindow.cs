/*
 * Help tab window that keeps its page and search panels in static fields, so the static
 * SetHelpPage can reach them from topic buttons.
 */
using Godot;

namespace Atomcraft;

public partial class HelpWindow : Control, IHubTabWindow
{
	public static HelpWindow Instance {get; private set;}

	static HelpPagePanel HelpPagePanel;
	static HelpSearchPanel HelpSearchPanel;

	public HelpWindow Init()
	{
		// Init must run before SetHelpPage; until then the static panel fields are null.
		Instance = this;
		HelpPagePanel = GetNode<HelpPagePanel>("HelpPagePanel").Init();
		HelpSearchPanel = GetNode<HelpSearchPanel>("HelpSearchPanel").Init();
		return this;
	}

	public void OnOpen()
	{
		OnLocalizationChanged();
	}

	public void OnLocalizationChanged()
	{
		HelpPagePanel.OnLocalizationChanged();
		HelpSearchPanel.OnLocalizationChanged();
	}

	public static void SetHelpPage(HelpPage helpPage)
	{
		HelpPagePanel.SetHelpPage(helpPage);
	}

	public void Process(float delta)
	{
	} 
}
