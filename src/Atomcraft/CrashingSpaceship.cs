/*
 * Poses a crashing spaceship from an outside progress value, where 0 is the start pose and 1 is
 * the target. _Ready records the placed position as the start, and OnStartCrash resets to it
 * before SetCrashProgress steps the pose.
 */
using Godot;

namespace Atomcraft;

public partial class CrashingSpaceship : Control
{
	private AnimatedSprite2D AnimatedSprite2D;

	private Vector2 StartPosition;
	private Vector2 TargetPosition;

	private Vector2 StartScale;
	private Vector2 TargetScale;

	public override void _Ready()
	{
		AnimatedSprite2D = GetNode<AnimatedSprite2D>("AnimatedSprite2D");
		AnimatedSprite2D.Play();

		StartPosition = GlobalPosition;
		TargetPosition = new Vector2(800, 550);

		StartScale = Vector2.One;
		TargetScale = Vector2.One * 0.5f;
	}

	public CrashingSpaceship Init()
	{
		return this;
	}

	public void OnStartCrash()
	{
		GlobalPosition = StartPosition;
		Scale = StartScale;
	}

    public void SetCrashProgress(float progress)
	{
		// spin
		float angle = progress * Mathf.Pi * 2f * 8f;
		// Example: progress 0.5 gives four full turns, no wiggle since sin(4π) is 0, scale 0.75
		// and the midpoint position.
		Rotation = angle;

		// wiggle
		float wiggle = Mathf.Sin(progress * Mathf.Pi * 2f * 4f) * 50f;
		// The 50 pixel sway shrinks linearly to nothing at progress 1, so the ship ends exactly on
		// TargetPosition.
		wiggle *= 1f - progress;

		// lerp scale
		Scale = StartScale.Lerp(TargetScale, progress);

		// lerp position
		GlobalPosition = StartPosition.Lerp(TargetPosition, progress) + new Vector2(wiggle, 0f);
	}
}
