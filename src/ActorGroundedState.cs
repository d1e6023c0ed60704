/*
 * Whether an actor is grounded, with ground momentum and friction.
 */
using Godot;

public struct ActorGroundedState
{
	public bool IsGrounded;
	public Vector2 GroundMomentum;
	public float Friction;
}
