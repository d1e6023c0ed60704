/*
 * Flies a ship sprite in a straight line from a start point to a target at constant speed, with a
 * random hover wobble on top. Init records the pose that Reset restores, SetTrajectory places and
 * shows the ship, and the owner calls Process each frame. BasePosition is the wobble-free point on
 * the path.
 */
using Godot;

namespace Atomcraft;

public partial class EndingShip : AnimatedSprite2D
{
	public Node2D LaserSource { get; private set; }

	private Vector2 StartPosition;
	private Vector2 TargetPosition;
	private float TimeToReachTarget = 3.0f;

	private Vector2 BasePosition;

	private float CustomRotation;

	private float RandomTimeOffset;
	/// <summary>
	/// The sine argument is seconds divided by the period, so an X period of 0.5 to 1.0 gives one
	/// full sway every 3.1 to 6.3 seconds.
	/// </summary>
	private readonly float Hover_X_Period = 0.5f + (GD.Randf() * 0.5f);
	private readonly float Hover_Y_Period = 0.25f + (GD.Randf() * 0.25f);

	Vector2 StartingPosition;
	bool StartVisible;

	public void Init(float customRotation = 0.0f)
	{
		LaserSource = GetNode<Node2D>("LaserSource");
		RandomTimeOffset = GD.Randf() * 1000.0f;
		// Hide runs before Visible is captured, so StartVisible is false and Reset hides the ship
		// again.
		Hide();
		Play("fly");

		StartingPosition = Position;
		StartVisible = Visible;
		BasePosition = Position;
	}

	public void Reset()
	{
		Position = StartingPosition;
		BasePosition = StartingPosition;
		Visible = StartVisible;
	}

	public void SetTrajectory(Vector2 startPosition, Vector2 targetPosition, float timeToReachTarget)
	{
		GD.Print($"Setting trajectory for friendly ship from {startPosition} to {targetPosition}");
		StartPosition = startPosition;
		TargetPosition = targetPosition;
		TimeToReachTarget = timeToReachTarget;
		Position = startPosition;
		BasePosition = startPosition;
		Show();
	}

	public void Process(float delta)
	{
		var X_Offset = 30.0f * Mathf.Sin((Time.GetTicksMsec() + RandomTimeOffset) / 1000.0f / Hover_X_Period);
		var Y_Offset = 5.0f * Mathf.Sin((Time.GetTicksMsec() + RandomTimeOffset) / 1000.0f / Hover_Y_Period);
		var hoverOffset = new Vector2(X_Offset, Y_Offset);

		// At the target only the hover applies, which also skips the speed math when start and
		// target coincide.
		if (BasePosition.DistanceTo(TargetPosition) > 0.0f)
		{
			var progressToTargetPercent = BasePosition.DistanceTo(TargetPosition) / StartPosition.DistanceTo(TargetPosition);

			// From (0,0) to (300,0) over 3 s gives 100 units/s; MoveToward stops exactly at the
			// target.
			var targetSpeed = StartPosition.DistanceTo(TargetPosition) / TimeToReachTarget;

			BasePosition = BasePosition.MoveToward(TargetPosition, targetSpeed * delta);
			Position = BasePosition + hoverOffset;
		}
		else
		{
			Position = BasePosition + hoverOffset;
		}
	}
}
