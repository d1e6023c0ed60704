/*
 * Start and end points of a hammer's path.
 */
using Godot;

public struct HammerPath {
	public Vector2 Start;
	public Vector2 End;
}
