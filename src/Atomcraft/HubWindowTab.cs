/*
 * A single hub tab that records which HubTab it stands for and its localization key. Init must run
 * before Process, since it resolves the child icon node. Process then shows a translated tooltip
 * near the cursor while the visible tab is under the mouse.
 */
using Godot;

namespace Atomcraft;

public partial class HubWindowTab : TextureRect
{
	// ──────────────────────────────────────────────────────────────
	public HubTab Tab { get; private set; }


	string LocId;


	TextureRect TextureRect;

	/// <summary>
	/// Tests the mouse against this control's global rectangle, so it is evaluated fresh on every
	/// call.
	/// </summary>
	bool IsHovered => GetGlobalRect().HasPoint(GetGlobalMousePosition());

	// ──────────────────────────────────────────────────────────────
	// ╭──────────────────────────────────────────────────╮
	// │ Public Methods                                   │
	// ╰──────────────────────────────────────────────────╯
	public float GetIconXPosition() => TextureRect.GlobalPosition.X;


	// ╭──────────────────────────────────────────────────╮
	public HubWindowTab Init(HubTab tab, string locId)
	{
		Tab = tab;
		LocId = locId;
		TextureRect = GetNode<TextureRect>("TextureRect");

		return this;
	}


	// ╭──────────────────────────────────────────────────╮
	public void Process(float delta)
	{
		if (IsHovered && Visible)
		{
			Gameplay.Tooltip.Show(Tr(LocId), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
		}
	}
}
