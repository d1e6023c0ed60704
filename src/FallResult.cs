/// <summary>
/// Direction a falling cell moved, or None if it did not move.
/// </summary>
public enum FallResult
{
	None,
	Down,
	DiagonalDown,
	LeftRight,
	Up,
}
