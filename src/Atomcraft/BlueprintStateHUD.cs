/*
 * Shows the blueprint tool's state panel and keeps one orientation per blueprint bar slot, so each
 * of the five slots remembers its own rotation and flip. Init must run before anything else,
 * because it binds the labels that Refresh writes and creates the slot orientations that
 * CurrentOrientation indexes. Rotate, FlipX and FlipY act on the selected slot's orientation and
 * then call Refresh. Refresh also switches between the filled and empty instructions depending on
 * whether a blueprint is selected.
 */
using Godot;
using System;

namespace Atomcraft;

public partial class BlueprintStateHUD : Control, IToolStateHUD
{
	public string ToolTypeName => "Blueprint";
	public bool AppliesToToolTypeName(string toolTypeName) => toolTypeName == "Blueprint";

	static LocalizedLabel Label_Instructions_Filled;
	static LocalizedLabel Label_Instructions_Empty;
	static LocalizedLabel Label_Rotation;
	public static MaterialLabel MaterialLabel;

	static OrientationState[] SlotOrientations;
	/// <summary>
	/// Before Init, or while no blueprint bar exists, this returns a fresh default orientation.
	/// Otherwise it indexes by the bar's current slot, which must lie in 0..4 to fit the five
	/// slots.
	/// </summary>
	public static OrientationState CurrentOrientation => SlotOrientations == null ? new OrientationState() : Inventory.BlueprintBarHUD == null ? new OrientationState() : SlotOrientations[Inventory.BlueprintBarHUD.CurrentSlotIndex];
	public static void Rotate()
	{
		if (CurrentOrientation.Flipped)
		{
			CurrentOrientation.RotateNeg90();
		}
		else
		{
			CurrentOrientation.Rotate90();
		}
		Refresh();
	}

	public static void FlipX()
	{
		// When Rotation is 1 or 3, a horizontal flip is applied as FlipY instead. FlipY below
		// mirrors this swap, so the flip follows the blueprint as it is currently turned.
		if (CurrentOrientation.Rotation == 1 || CurrentOrientation.Rotation == 3)
		{
			CurrentOrientation.FlipY();
		}
		else
		{
			CurrentOrientation.FlipX();
		}
		Refresh();
	}
	public static void FlipY()
	{
		if (CurrentOrientation.Rotation == 1 || CurrentOrientation.Rotation == 3)
		{
			CurrentOrientation.FlipX();
		}
		else
		{
			CurrentOrientation.FlipY();
		}
		Refresh();
	}

	static LocalizedLabel CurrentRotationLabel;
	public IToolStateHUD Init()
	{
		MaterialLabel = GetNode<MaterialLabel>("MaterialLabel").Init();
		Label_Instructions_Filled = GetNode<LocalizedLabel>("Label_Instructions_Filled").Init("TOOL_STATE_BLUEPRINT_INSTRUCTIONS_FILLED");
		Label_Instructions_Empty = GetNode<LocalizedLabel>("Label_Instructions_Empty").Init("TOOL_STATE_BLUEPRINT_INSTRUCTIONS_EMPTY");
		Label_Rotation = GetNode<LocalizedLabel>("Label_Rotation").Init("TOOL_STATE_BLUEPRINT_ROTATION");
		CurrentRotationLabel = GetNode<LocalizedLabel>("CurrentRotationLabel").Init("");

		// Initialize slot orientations
		SlotOrientations = new OrientationState[5];
		// Every slot gets its own orientation object, so once Init has run, CurrentOrientation
		// never hands back a null entry.
		for (int i = 0; i < SlotOrientations.Length; i++)
		{
			SlotOrientations[i] = new OrientationState();
		}

		return this;
	}
	public void OnLocalizationChanged()
	{
		MaterialLabel.OnLocalizationChanged();
		Label_Instructions_Filled.OnLocalizationChanged();
		Label_Instructions_Empty.OnLocalizationChanged();
		Label_Rotation.OnLocalizationChanged();
		CurrentRotationLabel.OnLocalizationChanged();
		Refresh();
	}
	public void OnOpen() => Refresh();
	public static void OnChangedSelectedBlueprintSlot() => Refresh();
	/// <summary>
	/// Re-reads every translated string and rebuilds the direction key as "DIRECTION_" plus the
	/// upper-cased direction name; for example, a direction named Up looks up "DIRECTION_UP". It
	/// then shows exactly one of the two instruction labels.
	/// </summary>
	static void Refresh()
	{
		Label_Instructions_Filled.Text = Game.Instance.Tr("TOOL_STATE_BLUEPRINT_INSTRUCTIONS_FILLED");
		Label_Instructions_Empty.Text = Game.Instance.Tr("TOOL_STATE_BLUEPRINT_INSTRUCTIONS_EMPTY");
		Label_Rotation.Text = Game.Instance.Tr("TOOL_STATE_BLUEPRINT_ROTATION");
		CurrentRotationLabel.Text = Game.Instance.Tr("DIRECTION_" + CurrentOrientation.GetDirection().ToString().ToUpper());

		bool blueprintSlotHasBlueprint = Inventory.IsBlueprintSelected;
		Label_Instructions_Filled.Visible = blueprintSlotHasBlueprint;
		Label_Instructions_Empty.Visible = !blueprintSlotHasBlueprint;
	}
	/// <summary>
	/// Does nothing per frame; this panel changes only through the event methods above.
	/// </summary>
	public void Process(float elapsed)
	{
	}
}
