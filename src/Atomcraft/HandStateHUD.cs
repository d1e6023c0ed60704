/*
 * Shows the hand tool's state: translated instruction and rate text, the brush size, and arrow
 * buttons that change it. Init stores child nodes in static fields, leaves the overwrite toggle
 * disabled and fills the labels. The static button handlers resize the brush through InputManager
 * and then refresh the labels, so Init must have run first.
 */
using Godot;

namespace Atomcraft;

public partial class HandStateHUD : Control, IToolStateHUD
{
	public string ToolTypeName => "Hand";
	public bool AppliesToToolTypeName(string toolTypeName) => toolTypeName == ToolTypeName;

	public static EditorToolOverwriteToggle OverwriteToggle { get; private set; }

	private static LocalizedLabel Label_Instructions, Label_Rate;

	public static MaterialLabel MaterialLabel;

	private static LocalizedLabel Label_CurrentBrushSize;
	private static Button ButtonLeft, ButtonRight;

	public IToolStateHUD Init()
	{
		MaterialLabel = GetNode<MaterialLabel>("MaterialLabel").Init();
		Label_Instructions = GetNode<LocalizedLabel>("Label_Instructions").Init("TOOL_STATE_HAND_INSTRUCTIONS");
		Label_Rate = GetNode<LocalizedLabel>("Label_Rate").Init("TOOL_STATE_HAND_RATE");
		Label_CurrentBrushSize = GetNode<LocalizedLabel>("CurrentBrushSizeLabel").Init("");
		ButtonLeft = GetNode<Button>("ButtonLeft");
		ButtonRight = GetNode<Button>("ButtonRight");
		ButtonLeft.Pressed += OnButtonLeftPressedInstance;
		ButtonRight.Pressed += OnButtonRightPressedInstance;
		OverwriteToggle = GetNode<EditorToolOverwriteToggle>("ButtonOverwrite").Init();
		OverwriteToggle.SetEnabled(false);
		Refresh();
		return this;
	}

	public void OnLocalizationChanged()
	{
		MaterialLabel.OnLocalizationChanged();
		Label_Instructions.OnLocalizationChanged();
		Label_Rate.OnLocalizationChanged();
		Label_CurrentBrushSize.OnLocalizationChanged();
		Refresh();
	}

	public void OnOpen()
	{
		Refresh();
	}

	private static void Refresh()
	{
		// Skips the refresh until player save data exists, leaving the labels as they were.
		if (Game.LocalPlayerSaveData == null) return;
		Label_Instructions.Text = Game.Instance.Tr("TOOL_STATE_HAND_INSTRUCTIONS");
		Label_Rate.Text = Game.Instance.Tr("TOOL_STATE_HAND_RATE");
		// Displays the stored size plus one, so a stored 0 shows as 1.
		Label_CurrentBrushSize.Text = (Game.LocalPlayerSaveData.HandBrushSize + 1).ToString();
	}

	/// <summary>
	/// Instance wrapper that connects the button's Pressed event to the public static handler.
	/// </summary>
	private void OnButtonLeftPressedInstance() => OnButtonLeftPressed();

	public static void OnButtonLeftPressed()
	{
		InputManager.DecreaseHandBrushSize();
		Refresh();
	}

	private void OnButtonRightPressedInstance() => OnButtonRightPressed();

	public static void OnButtonRightPressed()
	{
		InputManager.IncreaseHandBrushSize();
		Refresh();
	}

	public void Process(float elapsed)
	{
	}
}
