/*
 * HUD for the tool named "Electrolyzer". Init stores its MaterialLabel child in a static field
 * shared by all instances, and localization changes are forwarded to that label; OnOpen and
 * Process do nothing.
 */
using Godot;

namespace Atomcraft;

public partial class ElectrolyzerStateHUD : Control, IToolStateHUD
{
	public static MaterialLabel MaterialLabel;

	public string ToolTypeName => "Electrolyzer";

	public bool AppliesToToolTypeName(string toolTypeName)
	{
		return toolTypeName == "Electrolyzer";
	}

	public IToolStateHUD Init()
	{
		MaterialLabel = GetNode<MaterialLabel>("MaterialLabel").Init();
		return this;
	}

	public void OnLocalizationChanged()
	{
		MaterialLabel.OnLocalizationChanged();
	}

	public void OnOpen()
	{
	}

	public void Process(float elapsed)
	{
	}

	void IToolStateHUD.Show()
	{
		base.Show();
	}

	void IToolStateHUD.Hide()
	{
		base.Hide();
	}
}
