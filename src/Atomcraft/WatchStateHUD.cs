/*
 * Tool-state panel for the tool type named "Watch". Init looks up its labels and two buttons and
 * stores them in static fields shared by every instance, so a later Init overwrites them. It then
 * hooks the buttons to handlers: the left button decreases the hand brush size through
 * InputManager and the right one increases it. Each handler is followed by a Refresh call, which
 * also runs on Init and whenever the panel opens.
 */
using Godot;

namespace Atomcraft;

public partial class WatchStateHUD : Control, IToolStateHUD
{
	private static Label Label_Desc_CurrentSimRate;
	private static Label Label_CurrentSimRate;
	private static Label Label_Desc_SimRateCap;
	private static Label Label_SimRateCap;
	private static Button ButtonLeft;
	private static Button ButtonRight;
	
	public string ToolTypeName => "Watch";

	public bool AppliesToToolTypeName(string toolTypeName) => toolTypeName == ToolTypeName;

	public IToolStateHUD Init()
	{
		Label_Desc_CurrentSimRate = GetNode<Label>("DescCurrentBrushSizeLabel");
		Label_CurrentSimRate = GetNode<Label>("CurrentSimRateLabel");
		Label_Desc_SimRateCap = GetNode<Label>("DescSimRateCapLabel");
		Label_SimRateCap = GetNode<Label>("SimRateCapLabel");
		ButtonLeft = GetNode<Button>("ButtonLeft");
		ButtonRight = GetNode<Button>("ButtonRight");
		ButtonLeft.Pressed += OnButtonLeftPressedInstance;
		ButtonRight.Pressed += OnButtonRightPressedInstance;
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
	
	static void Refresh()
	{
	}
	
	/// <summary>
	/// The Pressed events are wired to this instance wrapper, which forwards to the public static
	/// handler that can also be called without a panel instance.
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
