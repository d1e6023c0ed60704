using Atomcraft;
using Godot;

namespace Atomcraft;

/*
 * EndingAvatar class, handles jumping the Avatar around randomly.
 */
public partial class EndingAvatar : Node2D
{
	
	public Avatar Avatar { get; private set; }

	private const float MAX_X_DEVIATION = 20f; // Maximum horizontal deviation of the avatar
	private Vector2 StartingPosition; // Avatar's Position after Init(), stored for the jump anchor target
	private Vector2 CurrentJumpTarget; // The official position the avatar is leaping toward
	
	private const float MIN_JUMP_SPEED = 2f; // How quickly the avatar jumps anywhere between MIN and MAX speeds
	private const float MAX_JUMP_SPEED = 4f;
	private float CurrentJumpSpeed;

	private const float MIN_JUMP_HEIGHT = 10f; // The distance from jump anchor to lowest point of jump
	private const float MAX_JUMP_HEIGHT = 20f;
	private float CurrentJumpHeight;

	private float TimeSinceLastJump;


	// Gets reference to Avatar node and initialises it.
	public EndingAvatar Init(string actorTypeName, CharacterTypeIndex characterTypeIndex)
	{
		Avatar = GetNode<Avatar>("Avatar");
		Avatar.Init(Data.ActorTypes.Get(actorTypeName));

		var npcType = Data.NPCTypes[characterTypeIndex];
		Avatar.UpdateSettings(npcType.AvatarSettings);

		StartingPosition = Position;
		CurrentJumpTarget = StartingPosition;

		return this;
	}

	// Randomises jump speed, height, and direction and initialises timer.
	public void StartJumpingToNewTarget()
	{
		// RandRange on ints includes both ends, so 0 gives left and 1 or 2 give right, making
		// right twice as likely.
		int direction = GD.RandRange(0, 2) == 0 ? -1 : 1; // left (-1) or right (1)
		Vector2 horizontalShift = new Vector2(direction, 0);

		float deviation = (float)GD.RandRange(0, MAX_X_DEVIATION);
		CurrentJumpTarget = StartingPosition + horizontalShift * deviation;

		// Randomise jump speed
		CurrentJumpSpeed = (float)GD.RandRange(MIN_JUMP_SPEED, MAX_JUMP_SPEED);

		// Randomise jump height
		CurrentJumpHeight = (float)GD.RandRange(MIN_JUMP_HEIGHT, MAX_JUMP_HEIGHT);

		TimeSinceLastJump = 0f;
	}

	// Jumps the Avatar around randomly.
	public void Process(float delta)
	{
		TimeSinceLastJump += delta;

		// t runs from 0 to 1 over one jump; at speed 2 a jump takes 0.5 seconds, at speed 4 it
		// takes 0.25.
		float t = TimeSinceLastJump * CurrentJumpSpeed;
		// Lerps from the current position rather than the jump start, so x eases toward the target
		// instead of moving linearly.
		float xPos = Mathf.Lerp(Position.X, CurrentJumpTarget.X, t);
		// Half a sine wave: y is at the anchor when t is 0 and 1 and peaks at CurrentJumpHeight
		// when t is 0.5; negative because y grows downward.
		float yPos = StartingPosition.Y - Mathf.Sin(t * Mathf.Pi) * CurrentJumpHeight;
		
		Position = new Vector2(xPos, yPos);

		// t can overshoot 1 on a long frame; the next jump restarts from whatever x was reached.
		if (t >= 1f)
		{
			StartJumpingToNewTarget();
		}
	}
}
