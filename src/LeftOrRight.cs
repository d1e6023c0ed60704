/// <summary>
/// Two-way horizontal choice between left and right.
/// </summary>
public enum LeftOrRight
{
	Left,
	Right,
}
