/*
 * Holds one log entry: its shown text, a running amount, the seconds left to live, a pulse flag
 * and a tint.
 */
using Godot;

namespace Atomcraft
{
//==========================================================================================================================================
// PickupLogMessageData.
//==========================================================================================================================================

// Pickup log message data.
public class PickupLogMessageData
{
	public string Identity { get; set; }
	public int Amount { get; set; }
	public float Duration { get; set; }
	public bool HasChanged { get; set; } = true;
	public Color Color { get; set; } = Colors.White;

	public string GetFullLocalizedString ()
	{
		// An amount of zero or below shows the identity alone, as for a plain message; otherwise
		// it reads like "name x5".
		if (Amount > 0)
			return $"{Identity} x{Amount}";
		return Identity;
	}
}
}
