/*
 * Switches a hub tab between a blueprint list and a blueprint edit panel. Both panels sit in
 * static fields, so other code can swap panels or refresh the list through the static methods once
 * Init has run.
 */
using Godot;

namespace Atomcraft;

public partial class BlueprintWindow : Control, IHubTabWindow
{
	private static BlueprintsPanel BlueprintsPanel;
	private static EditBlueprintPanel EditBlueprintPanel;
	
	public BlueprintWindow Init()
	{
		BlueprintsPanel = GetNode<BlueprintsPanel>("BlueprintsPanel").Init();
		EditBlueprintPanel = GetNode<EditBlueprintPanel>("EditBlueprintPanel").Init();

		return this;
	}

	public void OnOpen()
	{
		OpenBlueprintsPanel();
	}

	public static void RefreshBlueprintsList()
	{
		BlueprintsPanel.OnOpen();
	}

	public void OnLocalizationChanged()
	{
		BlueprintsPanel.OnLocalizationChanged();
		EditBlueprintPanel.OnLocalizationChanged();
	}

	public static void OpenEditPanel(Blueprint blueprint)
	{
		// The blueprint is loaded before the edit panel is made visible, so the panel never shows
		// with old content.
		EditBlueprintPanel.OnOpen(blueprint);
		BlueprintsPanel.Visible = false;
		EditBlueprintPanel.Visible = true;
	}

	public static void OpenBlueprintsPanel()
	{
		BlueprintsPanel.OnOpen();
		BlueprintsPanel.Visible = true;
		EditBlueprintPanel.Visible = false;
	}

	public void Process(float delta)
	{
		// Skips the update when Process runs before Init has assigned the panel.
		if (BlueprintsPanel is not null)
		{
			BlueprintsPanel.Process(delta);
		}
	}
}
