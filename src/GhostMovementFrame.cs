using Godot;

/// <summary>
/// The same layout as BatMovementFrame: Direction is a unit vector and Speed is in pixels per
/// second.
/// </summary>
public struct GhostMovementFrame {
	public Vector2 Direction; // unit vector, sets the orientation.
	public float Speed; // pixels per second
}
