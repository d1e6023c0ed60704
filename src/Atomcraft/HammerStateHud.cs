/*
 * Shows and edits the hammer settings shared by the Hammer and Morph Hammer tool types. Init
 * stores the child nodes in static fields and wires the button events. Each handler writes the new
 * setting into Game.LocalPlayerSaveData and then calls Refresh, which rebuilds the icons and
 * spacing controls from that saved data. Init must run before OnOpen or any handler, since they
 * all read those static fields.
 */
using Godot;
using MessagePack;
using System;
using Atomcraft;

namespace Atomcraft;

public partial class HammerStateHUD : Control, IToolStateHUD
{
	public string ToolTypeName => "Hammer";
	public bool AppliesToToolTypeName(string toolTypeName) => toolTypeName == ToolTypeName || toolTypeName == "Morph Hammer";

	/// <summary>
	/// These node references are static, so every instance shares the nodes set by the most recent
	/// Init call.
	/// </summary>
	public static MaterialLabel MaterialLabel;
	private static TextureRect CursorMode_Hammer, CursorMode_MorphHammer;
	private static Button ButtonStyle, ButtonShape;
	private static TextureRect IconStyle, IconShape;
	private static Control Spacing;
	private static Button ButtonLeftSpacing, ButtonRightSpacing;
	private static LocalizedLabel LabelSpacing;

	public static int Rotations { get; private set; } = 0;

	public static void Rotate()
	{
		// Cycles through 0 to 3 quarter turns: from 3, (3 + 1) % 4 wraps back to 0.
		Rotations = (Rotations + 1) % 4;
	}

	public static void ResetRotation()
	{
		Rotations = 0;
	}

	const int MAX_DOT_SPACING = 4;

	public IToolStateHUD Init()
	{
		MaterialLabel = GetNode<MaterialLabel>("MaterialLabel").Init();
		ButtonStyle = GetNode<Button>("ButtonStyle");
		ButtonShape = GetNode<Button>("ButtonShape");
		// Lets right clicks press this button too, so OnButtonShapeGuiInput receives them and can
		// step the shape backwards.
		ButtonShape.ButtonMask = MouseButtonMask.Left | MouseButtonMask.Right;
		IconStyle = GetNode<TextureRect>("ButtonStyle/Icon");
		IconShape = GetNode<TextureRect>("ButtonShape/Icon");
		Spacing = GetNode<Control>("Spacing");
		ButtonLeftSpacing = GetNode<Button>("Spacing/ButtonLeft");
		ButtonRightSpacing = GetNode<Button>("Spacing/ButtonRight");
		LabelSpacing = GetNode<LocalizedLabel>("Spacing/Label");
		CursorMode_Hammer = GetNode<TextureRect>("Icon_CursorMode_Hammer");
		CursorMode_MorphHammer = GetNode<TextureRect>("Icon_CursorMode_MorphHammer");
		ButtonStyle.Pressed += OnButtonStylePressed;
		ButtonShape.GuiInput += OnButtonShapeGuiInput;
		ButtonLeftSpacing.Pressed += OnButtonSpacingLeftPressed;
		ButtonRightSpacing.Pressed += OnButtonSpacingRightPressed;
		return this;
	}

	private void OnButtonStylePressed()
	{
		Game.LocalPlayerSaveData.HammerStyle = !Game.LocalPlayerSaveData.HammerStyle;
		Refresh();
	}

	private void OnButtonShapeGuiInput(InputEvent @event)
	{
		switch (@event)
		{
			// Only mouse presses are acted on; releases, other buttons and non-mouse events fall
			// through without being marked handled.
			case InputEventMouseButton { Pressed: true } mouseInput:
				switch (mouseInput.ButtonIndex)
				{
					default:
						return;
					case MouseButton.Left:
						OnButtonShapePressed_LMB();
						GetViewport().SetInputAsHandled();
						return;
					case MouseButton.Right:
						OnButtonShapePressed_RMB();
						GetViewport().SetInputAsHandled();
						return;
				}
		}
	}

	private void OnButtonShapePressed_LMB()
	{
		int currentShapeIndex = (int)Game.LocalPlayerSaveData.HammerShape;
		// Steps forward by enum position and wraps; with five shapes, index 4 becomes (4 + 1) % 5
		// = 0. The enum values must run from 0 to count minus 1.
		int newShapeIndex = (currentShapeIndex + 1) % Enum.GetValues(typeof(HammerShape)).Length;
		ChangeShapeTo((HammerShape)newShapeIndex);
		Refresh();
	}

	private void OnButtonShapePressed_RMB()
	{
		int shapesCount = Enum.GetValues(typeof(HammerShape)).Length;
		int currentShapeIndex = (int)Game.LocalPlayerSaveData.HammerShape;
		// Adding shapesCount before the modulo keeps the index non-negative, because C# % keeps
		// the dividend's sign: with five shapes, index 0 gives (0 - 1 + 5) % 5 = 4.
		int newShapeIndex = ((currentShapeIndex - 1) + shapesCount) % shapesCount;
		ChangeShapeTo((HammerShape)newShapeIndex);
		Refresh();
	}

	/// <summary>
	/// Stores the shape and keeps HammerFilled matched to the filled or unfilled variant; Line
	/// leaves HammerFilled as it was, and an unlisted value changes nothing.
	/// </summary>
	private void ChangeShapeTo(HammerShape hammerShape)
	{
		switch (hammerShape)
		{
			default: break;
			case HammerShape.Line: Game.LocalPlayerSaveData.HammerShape = HammerShape.Line; break;
			case HammerShape.UnfilledSquare:
				Game.LocalPlayerSaveData.HammerShape = HammerShape.UnfilledSquare;
				Game.LocalPlayerSaveData.HammerFilled = false;
				break;
			case HammerShape.FilledSquare:
				Game.LocalPlayerSaveData.HammerShape = HammerShape.FilledSquare;
				Game.LocalPlayerSaveData.HammerFilled = true;
				break;
			case HammerShape.UnfilledOval:
				Game.LocalPlayerSaveData.HammerShape = HammerShape.UnfilledOval;
				Game.LocalPlayerSaveData.HammerFilled = false;
				break;
			case HammerShape.FilledOval:
				Game.LocalPlayerSaveData.HammerShape = HammerShape.FilledOval;
				Game.LocalPlayerSaveData.HammerFilled = true;
				break;
		}
	}

	private void OnButtonFillPressed()
	{
		Game.LocalPlayerSaveData.HammerFilled = !Game.LocalPlayerSaveData.HammerFilled;
		Refresh();
	}

	private void OnButtonSpacingLeftPressed()
	{
		// Keeps spacing at least 1: from 1, Max(1, 0) stays 1.
		Game.LocalPlayerSaveData.HammerDotSpacing = Mathf.Max(1, Game.LocalPlayerSaveData.HammerDotSpacing - 1);
		Refresh();
	}

	private void OnButtonSpacingRightPressed()
	{
		// Keeps spacing at most MAX_DOT_SPACING: from 4, Min(4, 5) stays 4.
		Game.LocalPlayerSaveData.HammerDotSpacing = Mathf.Min(MAX_DOT_SPACING, Game.LocalPlayerSaveData.HammerDotSpacing + 1);
		Refresh();
	}

	public void OnLocalizationChanged()
	{
		MaterialLabel.OnLocalizationChanged();
	}

	public void OnOpen()
	{
		Refresh();
	}

	private void Refresh()
	{
		// Shows the cursor-mode icon for whichever hammer tool type is selected; neither icon
		// shows for any other tool name.
		CursorMode_Hammer.Visible = ToolbarHUD.CurrentToolType.Name == "Hammer";
		CursorMode_MorphHammer.Visible = ToolbarHUD.CurrentToolType.Name == "Morph Hammer";
		// True means dotted; only then is the spacing control shown and its label filled from the
		// saved dot spacing.
		if (Game.LocalPlayerSaveData.HammerStyle == true)
		{
			IconStyle.Texture = Textures.HammerStyleDotted;
			Spacing.Visible = true;
			LabelSpacing.Text = Game.LocalPlayerSaveData.HammerDotSpacing.ToString();
		}
		else
		{
			IconStyle.Texture = Textures.HammerStyleSolid;
			Spacing.Visible = false;
		}

		// Picks the shape icon from the saved shape; an unlisted value keeps the previous texture.
		switch (Game.LocalPlayerSaveData.HammerShape)
		{
			default: break;
			case HammerShape.Line: IconShape.Texture = Textures.HammerShapeLine; break;
			case HammerShape.UnfilledSquare: IconShape.Texture = Textures.HammerUnfilled; break;
			case HammerShape.FilledSquare: IconShape.Texture = Textures.HammerFilled; break;
			case HammerShape.UnfilledOval: IconShape.Texture = Textures.HammerShapeCircleUnfilled; break;
			case HammerShape.FilledOval: IconShape.Texture = Textures.HammerShapeCircleFilled; break;

		}
	}

	public void Process(float elapsed)
	{
	}
}
