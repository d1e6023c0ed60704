/*
 * Drives a chicken by building an InputFrame on each Process call from a small state machine of
 * idle, eating and walking left or right. The constructor faces the chicken toward the closest
 * player. Process then turns it at walls, rerolls the state on a 4–12 second timer, forces random
 * walking while swimming, and plays the matching animation.
 */
namespace Atomcraft;

public class ChickenMovementComponent
{
    private AI_Chicken Actor;
    private ChickenState CurrentState {get; set;}

    /// <summary>
    /// This starts at zero, so the first Process call rerolls the state at once, and the
    /// constructor's facing lasts only until then.
    /// </summary>
    private double TimeUntilNextDirectionChange;
    private double MIN_TIME_BEFORE_NEXT_DIRECTION_CHANGE = 4.0;
    private double MAX_TIME_BEFORE_NEXT_DIRECTION_CHANGE = 12.0;

    // Hopping mechanics
    private float HopCooldown;
    private const float HOP_COOLDOWN_TIME = 2f;

    public ChickenMovementComponent(AI_Chicken actor)
    {
        Actor = actor;

        var target = Avatars.GetClosestPlayer(Actor.GlobalPosition);
        if (target != null)
		{
			if (target.GlobalPosition.X < Actor.GlobalPosition.X)
				CurrentState = ChickenState.WalkLeft;
			else
				CurrentState = ChickenState.WalkRight;
		}
		else
		{
            CurrentState = ChickenState.WalkRight;
			return;
		}
    }

    private void RollNewDirectionChangeTimer()
	{
		TimeUntilNextDirectionChange = (double)GD.RandRange(
			MIN_TIME_BEFORE_NEXT_DIRECTION_CHANGE,
			MAX_TIME_BEFORE_NEXT_DIRECTION_CHANGE
		);
	}

    /// <summary>
    /// HopCooldown also starts at zero, so the first walking frame jumps. With 0.5-second frames,
    /// the press then fires on frames 1, 5 and 9, once every 2 seconds, and JumpHeld is set on
    /// every walking frame.
    /// </summary>
    private InputFrame ProcessHop(float elapsed, InputFrame inputFrame)
    {
        HopCooldown -= elapsed;
        if (HopCooldown <= 0f)
        {
            inputFrame.JumpJustPressed = true;
            inputFrame.JumpHeld = true;
            HopCooldown = HOP_COOLDOWN_TIME;
        }
        else
        {
            inputFrame.JumpHeld = true;
        }
        return inputFrame;
    }

    public InputFrame Process(float elapsed)
    {
        InputFrame input = new();

		// Flip directions if needed
		var isCollidingToTheRight = Actor.CheckCollision(Actor.GlobalPosition + new Vector2(1, 0) * 8f);
		var isCollidingToTheLeft = Actor.CheckCollision(Actor.GlobalPosition + new Vector2(-1, 0) * 8f);
		// Probes 8 pixels to each side, but only turns when the wall is in the direction of
		// travel.
		if (CurrentState == ChickenState.WalkRight && isCollidingToTheRight.IsStaticPixelRight)
		{
			CurrentState = ChickenState.WalkLeft;
		}
		else if (CurrentState == ChickenState.WalkLeft && isCollidingToTheLeft.IsStaticPixelLeft)
		{
			CurrentState = ChickenState.WalkRight;
		}

		// Update global cooldown to change direction
		// We don't want the chicken to change directions too often while close to terrain
		TimeUntilNextDirectionChange -= elapsed;
		if (TimeUntilNextDirectionChange <= 0)
		{
			// The reroll can pick any state whose numeric value lies between Idle and Eating, so
			// the enum's order decides which states are possible.
			var action = (ChickenState) Utils.RandiRange((int)ChickenState.Idle, (int)ChickenState.Eating);
			CurrentState = action;

			RollNewDirectionChangeTimer();
		}

		if (Actor.IsSwimming)
        {
            input.Up = true;
            HopCooldown = 0; // Do not apply hop accelleration while swimming
            // While swimming, the walk direction is redrawn 50/50 on every frame, overriding the
            // wall check and the timed reroll.
            if (GD.Randi() % 2 == 0)
            {
                CurrentState = ChickenState.WalkRight;
            }
            else
            {
                CurrentState = ChickenState.WalkLeft;
            }
		}

        // Flip sprite appropriately
		if (CurrentState == ChickenState.Idle)
		{
			Actor.AnimatedSprite2D.Play("stand");
		}
		if (CurrentState == ChickenState.Eating)
		{
			Actor.AnimatedSprite2D.Play("eat");
		}
		if (CurrentState == ChickenState.WalkRight)
		{
			// The expression is always false inside the WalkRight branch and true inside WalkLeft,
			// so the sprite faces the way it walks.
			Actor.AnimatedSprite2D.FlipH = CurrentState == ChickenState.WalkLeft;
			input = ProcessHop(elapsed, input);
			input.Right = true;
			// The walk animation plays only on frames where the actor counts as grounded;
			// otherwise the jump animation shows.
			if (Actor.FramesSinceLastGrounded == 0)
			{
				Actor.AnimatedSprite2D.Play("walk");
			}
			else
			{
				Actor.AnimatedSprite2D.Play("jump");
			}
		}
		if (CurrentState == ChickenState.WalkLeft)
		{
			Actor.AnimatedSprite2D.FlipH = CurrentState == ChickenState.WalkLeft;
			input = ProcessHop(elapsed, input);
			input.Left = true;
			if (Actor.FramesSinceLastGrounded == 0)
			{
				Actor.AnimatedSprite2D.Play("walk");
			}
			else
			{
				Actor.AnimatedSprite2D.Play("jump");
			}
		}

        return input;
    }
}
