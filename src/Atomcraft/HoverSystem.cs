namespace Atomcraft;

using Godot;

/// <summary>
/// Keeps the UI control the mouse is over, as reported by the controls' own mouse_entered/mouse_exited
/// handlers. Read by the tooltips, the cursor and InputManager to keep clicks on UI out of the world.
/// </summary>
public static class HoverSystem
{
	/// <summary>
	/// The control the mouse is over, or null when it is over none of the registered controls.
	/// </summary>
	public static Control CurrentHoveredControl { get; private set; }

	public static void SetHoveredControl(Control control)
	{
		CurrentHoveredControl = control;
	}

	/// <summary>
	/// Clears the hovered control only if it is this one, so a late exit of the previous control does not
	/// clear the control entered since.
	/// </summary>
	public static void UnhoverControl(Control control)
	{
		if (CurrentHoveredControl == control)
		{
			CurrentHoveredControl = null;
		}
	}
}
