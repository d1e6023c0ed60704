/*
 * Shows one localized instruction line for the "TeleportationBelt" tool. Init must run before
 * OnOpen, because it binds the label that Refresh writes.
 */
using Godot;

namespace Atomcraft;

public partial class TeleportationBeltStateHUD : Control, IToolStateHUD
{
	/// <summary>
	/// Static, so every instance shares one label, and the last instance to run Init owns it.
	/// </summary>
	private static Label Label_Instructions;

	public string ToolTypeName => "TeleportationBelt";

	public bool AppliesToToolTypeName(string toolTypeName)
	{
		return toolTypeName == ToolTypeName;
	}

	public IToolStateHUD Init()
	{
		Label_Instructions = GetNode<Label>("Label_Instructions");
		Refresh();
		return this;
	}

	public void OnLocalizationChanged()
	{
	}

	public void OnOpen()
	{
		Refresh();
	}

	private static void Refresh()
	{
		Label_Instructions.Text = Game.Instance.Tr("TOOL_STATE_TELEPORTATION_BELT_INSTRUCTIONS");
	}

	public void Process(float elapsed)
	{
	}
}
