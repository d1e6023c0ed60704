/*
 * Settings panel for both crowbar tools. Its three check buttons write crowbar options straight
 * into the local player's save data. OnOpen copies the saved values back into the buttons and
 * shows the cursor icon for whichever crowbar is current.
 */
using Godot;

namespace Atomcraft;

public partial class CrowbarStateHUD : Control, IToolStateHUD
{
	/// <summary>
	/// These controls are static, so every instance shares them, and the last Init call decides
	/// which nodes they point to.
	/// </summary>
	public static MaterialLabel MaterialLabel;

	private static CheckButton CheckButtonStyle;
	private static CheckButton CheckButtonShape;
	private static CheckButton CheckButtonFilled;

	private static TextureRect CursorMode_Crowbar;
	private static TextureRect CursorMode_MegaCrowbar;

	public string ToolTypeName => "Crowbar";

	public bool AppliesToToolTypeName(string toolTypeName)
	{
		return toolTypeName == "Crowbar" || toolTypeName == "Mega Crowbar";
	}

	public IToolStateHUD Init()
	{
		MaterialLabel = GetNode<MaterialLabel>("MaterialLabel").Init();

		CheckButtonStyle = GetNode<CheckButton>("Style/CheckButton");
        // Each toggle stores its value immediately. OnOpen is the only place where the buttons are
        // synced back from the saved data.
        CheckButtonStyle.Toggled += (pressed) => Game.LocalPlayerSaveData.CrowbarStyle = pressed;

        CheckButtonShape = GetNode<CheckButton>("Shape/CheckButton");
        CheckButtonShape.Toggled += (pressed) => Game.LocalPlayerSaveData.CrowbarShape = pressed;

        CheckButtonFilled = GetNode<CheckButton>("Filled/CheckButton");
        CheckButtonFilled.Toggled += (pressed) => Game.LocalPlayerSaveData.CrowbarFilled = pressed;

		CursorMode_Crowbar = GetNode<TextureRect>("Icon_CursorMode_Crowbar");
		CursorMode_MegaCrowbar = GetNode<TextureRect>("Icon_CursorMode_MegaCrowbar");

		return this;
	}

	public void OnLocalizationChanged()
	{
		MaterialLabel.OnLocalizationChanged();
	}

	public void OnOpen()
	{
		CheckButtonStyle.ButtonPressed = Game.LocalPlayerSaveData.CrowbarStyle;
		CheckButtonShape.ButtonPressed = Game.LocalPlayerSaveData.CrowbarShape;
		CheckButtonFilled.ButtonPressed = Game.LocalPlayerSaveData.CrowbarFilled;

		// When the current tool is either crowbar, exactly one icon is visible. A name that
		// matches neither crowbar hides both icons.
		CursorMode_Crowbar.Visible = ToolbarHUD.CurrentToolType.Name == "Crowbar";
		CursorMode_MegaCrowbar.Visible = ToolbarHUD.CurrentToolType.Name == "Mega Crowbar";
	}

	public void Process(float elapsed)
	{

    }

    void IToolStateHUD.Show()
    {
        Show();
    }

    void IToolStateHUD.Hide()
    {
        Hide();
    }
}
