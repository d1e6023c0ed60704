/*
 * Drives a cow with the same timed state machine as ChickenMovementComponent. It faces the closest
 * player at construction, turns at walls, rerolls among idle, eating and walking every 4–12
 * seconds, walks randomly while swimming, and hops every 2 seconds while walking. Unlike the
 * chicken, a walking cow always plays the walk animation, whether it is grounded or not.
 */
namespace Atomcraft;

public class CowMovementComponent
{
    private AI_Cow Actor;
    private CowState CurrentState {get; set;}

    /// <summary>
    /// This is zero at construction, so the first Process call already replaces the state chosen in
    /// the constructor.
    /// </summary>
    private double TimeUntilNextDirectionChange;
    private double MIN_TIME_BEFORE_NEXT_DIRECTION_CHANGE = 4.0;
    private double MAX_TIME_BEFORE_NEXT_DIRECTION_CHANGE = 12.0;

    // Hopping mechanics
    private float HopCooldown;
    private const float HOP_COOLDOWN_TIME = 2f;

    public CowMovementComponent(AI_Cow actor)
    {
        Actor = actor;

        var target = Avatars.GetClosestPlayer(Actor.GlobalPosition);
        if (target != null)
		{
			if (target.GlobalPosition.X < Actor.GlobalPosition.X)
				CurrentState = CowState.WalkLeft;
			else
				CurrentState = CowState.WalkRight;
		}
		else
		{
            CurrentState = CowState.WalkRight;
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
    /// The cooldown counts down only on walking frames. At zero it emits a jump press and rearms
    /// for 2 seconds, so with 0.25-second frames the presses land on frames 1, 9 and 17.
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
		// Looks 8 pixels ahead on each side, and turns only when the blocked side is the one being
		// walked toward.
		if (CurrentState == CowState.WalkRight && isCollidingToTheRight.IsStaticPixelRight)
		{
			CurrentState = CowState.WalkLeft;
		}
		else if (CurrentState == CowState.WalkLeft && isCollidingToTheLeft.IsStaticPixelLeft)
		{
			CurrentState = CowState.WalkRight;
		}

		// Update global cooldown to change direction
		// We don't want the Cow to change directions too often while close to terrain
		TimeUntilNextDirectionChange -= elapsed;
		if (TimeUntilNextDirectionChange <= 0)
		{
			// The cast picks any state numbered between Idle and Eating, so which states occur
			// depends on the enum's order.
			var action = (CowState) Utils.RandiRange((int)CowState.Idle, (int)CowState.Eating);
			CurrentState = action;

			RollNewDirectionChangeTimer();
		}

		if (Actor.IsSwimming)
        {
            input.Up = true;
            HopCooldown = 0; // Do not apply hop accelleration while swimming
            // Swimming redraws the direction 50/50 on every frame it lasts.
            if (GD.Randi() % 2 == 0)
            {
                CurrentState = CowState.WalkRight;
            }
            else
            {
                CurrentState = CowState.WalkLeft;
            }
		}

        // Flip sprite appropriately
		if (CurrentState == CowState.Idle)
		{
			Actor.AnimatedSprite2D.Play("stand");
		}
		if (CurrentState == CowState.Eating)
		{
			Actor.AnimatedSprite2D.Play("eat");
		}
		if (CurrentState == CowState.WalkRight)
		{
			Actor.AnimatedSprite2D.Play("walk");
			// The expression is false in this branch and true in the WalkLeft branch below, which
			// matches facing to movement.
			Actor.AnimatedSprite2D.FlipH = CurrentState == CowState.WalkLeft;
			input = ProcessHop(elapsed, input);
			input.Right = true;
		}
		if (CurrentState == CowState.WalkLeft)
		{
			Actor.AnimatedSprite2D.Play("walk");
			Actor.AnimatedSprite2D.FlipH = CurrentState == CowState.WalkLeft;
			input = ProcessHop(elapsed, input);
			input.Left = true;
		}

        return input;
    }
}
