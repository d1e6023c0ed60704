namespace Atomcraft;

using Godot;

/// <summary>
/// Base of the entities fired by a player (Rocket, Nuke, WaterBalloon): each moves by Direction * Speed in its
/// own Process and reacts to hits in OnCollideWithEntity.
/// </summary>
public abstract partial class Projectile : Entity {
	/// <summary>
	/// Normalized heading of the flight.
	/// </summary>
	public Vector2 Direction { get; set; }
	/// <summary>
	/// Pixels per second along Direction.
	/// </summary>
	public float Speed { get; set; }
	/// <summary>
	/// The entity that fired the projectile; a projectile does not hit its owner.
	/// Hides Node.Owner, which is the scene owner, not the shooter.
	/// </summary>
	public new Entity Owner { get; set; }
}
