/*
 * Makes a slime hop toward the nearest player or, with none found, bounce between walls. On every
 * call it presses left or right, presses jump once every 2 seconds, and holds jump otherwise.
 */
namespace Atomcraft;

public class SlimeMovementComponent
{
	private Actor Actor;

	private float HopCooldown;
	private const float HOP_COOLDOWN_TIME = 2.0f;

	private bool IsMovingRight = true;

	public SlimeMovementComponent(Actor actor)
	{
		Actor = actor;
		var target = Avatars.GetClosestPlayer(Actor.GlobalPosition);
		if (target != null)
		{
			if (target.GlobalPosition.X < Actor.GlobalPosition.X)
				IsMovingRight = false;
			else
				IsMovingRight = true;
		}
		else
		{
			IsMovingRight = true;
		}
	}

	public InputFrame Process(float elapsed)
	{
		InputFrame input = new();

		// CHECK COLLISIONS
		var isCollidingToTheRight = Actor.CheckCollision(Actor.GlobalPosition + new Vector2(1.0f, 0) * 8f);
		var isCollidingToTheLeft = Actor.CheckCollision(Actor.GlobalPosition + new Vector2(-1.0f, 0) * 8f);
		if (IsMovingRight && isCollidingToTheRight.IsStaticPixelRight)
		{
			IsMovingRight = false;
		}
		else if (!IsMovingRight && isCollidingToTheLeft.IsStaticPixelLeft)
		{
			IsMovingRight = true;
		}

		// FOLLOW NEARBY PLAYER
		var target = Avatars.GetClosestPlayer(Actor.GlobalPosition, 600f);
		// This runs after the wall check, so a player returned for the 600 limit overrides a wall
		// turn, and the slime keeps pushing toward them.
		if (target != null)
		{
			if (target.GlobalPosition.X < Actor.GlobalPosition.X)
				IsMovingRight = false;
			else
				IsMovingRight = true;
		}

		// HOP
		HopCooldown -= elapsed;
		// HopCooldown starts at zero, so the first Process call jumps.
		if (HopCooldown <= 0f)
		{
			input.JumpJustPressed = true;
			input.JumpHeld = true;
			HopCooldown = HOP_COOLDOWN_TIME;
		}
		else
		{
			input.JumpHeld = true;
		}

		if (IsMovingRight)
		{
			input.Right = true;
		}
		else
		{
			input.Left = true;
		}
		return input;
	}
}
