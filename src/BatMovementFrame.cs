using Godot;

public struct BatMovementFrame {
	public Vector2 Direction; // unit vector, sets the orientation.
	/// <summary>
	/// Direction holds no speed of its own; the velocity is Direction times Speed.
	/// </summary>
	public float Speed; // pixels per second
}
