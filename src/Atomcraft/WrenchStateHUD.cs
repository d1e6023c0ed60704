/*
 * HUD panel for the wrench tool, reached through IToolStateHUD. Init stores child nodes in static
 * fields and wires three check buttons so that each toggle writes directly into the local player's
 * save data. OnOpen does the reverse and copies the saved values into the buttons. It also shows
 * the cursor-mode icon only while the toolbar's current tool is named "Wrench". The rotation count
 * is static, so it is shared across instances.
 */
using Godot;
using static Atomcraft.Game;
using static CursorManager;
using static InputHelpers;

namespace Atomcraft;

public partial class WrenchStateHUD : Control, IToolStateHUD
{
	public string ToolTypeName => "Wrench";
	public bool AppliesToToolTypeName(string toolTypeName) => toolTypeName == "Wrench";

	/// <summary>
	/// These fields are static, so every Init call overwrites them and the last initialized
	/// instance's nodes win.
	/// </summary>
	public static MaterialLabel MaterialLabel;
	static CheckButton CheckButtonStyle;
	static CheckButton CheckButtonShape;
	static CheckButton CheckButtonFilled;
	static TextureRect CursorMode_Wrench;

	public static int Rotations { get; private set; }
	public static void Rotate()
	{
		// The increment runs before the modulo, so the count cycles 0, 1, 2, 3, 0; from 3, ++
		// gives 4 and 4 % 4 is 0.
		Rotations = ++Rotations % 4;
	}

	public static void ResetRotation()
	{
		Rotations = 0;
	}

	public IToolStateHUD Init()
	{
		MaterialLabel = GetNode<MaterialLabel>("MaterialLabel").Init();

		CheckButtonStyle = GetNode<CheckButton>("Style/CheckButton");
		CheckButtonStyle.Toggled += delegate (bool pressed) { Game.LocalPlayerSaveData.WrenchStyle = pressed; };

		CheckButtonShape = GetNode<CheckButton>("Shape/CheckButton");
		CheckButtonShape.Toggled += delegate (bool pressed) { Game.LocalPlayerSaveData.WrenchShape = pressed; };

		CheckButtonFilled = GetNode<CheckButton>("Filled/CheckButton");
		CheckButtonFilled.Toggled += delegate (bool pressed) { Game.LocalPlayerSaveData.WrenchFilled = pressed; };
		CursorMode_Wrench = GetNode<TextureRect>("Icon_CursorMode_Wrench");

		return this;
	}

	public void OnLocalizationChanged()
	{
		MaterialLabel.OnLocalizationChanged();
	}

	public void OnOpen() {
		CursorMode_Wrench.Visible = ToolbarHUD.CurrentToolType.Name == "Wrench";

		CheckButtonStyle.ButtonPressed = Game.LocalPlayerSaveData.WrenchStyle;
		CheckButtonShape.ButtonPressed = Game.LocalPlayerSaveData.WrenchShape;
		CheckButtonFilled.ButtonPressed = Game.LocalPlayerSaveData.WrenchFilled;
	}

	/// <summary>
	/// Explicit interface members forward straight to Control's own Show and Hide.
	/// </summary>
	void IToolStateHUD.Show() => base.Show();
	void IToolStateHUD.Hide() => base.Hide();
	public void Process(float elapsed) {}
}
