/*
 * Reports mouse entry and exit to HoverSystem so that it tracks this icon as hovered; Init must be
 * called to hook up the signals.
 */
using Godot;

namespace Atomcraft;

public partial class UIElectrolysisIcon : TextureRect
{
	public UIElectrolysisIcon Init()
	{
		MouseEntered += OnMouseEntered;
		MouseExited += OnMouseExited;

		return this;
	}

	private void OnMouseEntered()
	{
		HoverSystem.SetHoveredControl(this);
	}

	private void OnMouseExited()
	{
		HoverSystem.UnhoverControl(this);
	}
}
