/*
 * A ground slime that hops toward players by filling in an InputFrame each tick and letting
 * Actor's movement code act on it. Process first checks the heat at its tile and kills the slime
 * at 473 or above. It then turns at walls probed 8 units to each side, and turns again toward any
 * player within 600, so facing the player overrides the wall turn. A cooldown triggers a jump
 * every two seconds and holds jump in between. The input is cleared after base processing. On
 * death the slime plays effects, spreads green slime pixels and frees itself.
 */
using Godot;
namespace Atomcraft;
public partial class AI_BigGreenSlime : Actor
{
	//.NET-side vars
	AnimatedSprite2D Body;
	AnimatedSprite2D Eye;
	string DisplayString;
	short SlimeMaterialTypeId;

	//Custom vars
	bool IsMovingRight = true;
	float HopCooldown;

	const float HOP_COOLDOWN_TIME = 2f;
	const int MAX_TEMPERATURE = 473;

	public override void Init(ActorType type)
	{
		// Get children
		Body = GetNode<AnimatedSprite2D>("Body");
		Eye = GetNode<AnimatedSprite2D>("Eye");

		// Set custom vars
		SlimeMaterialTypeId = Materials.SLIME_GREEN;
		BaseMaterial material = Utils.ToMaterial(SlimeMaterialTypeId);
		Color materialColor = material.Color;
		// Forces full opacity, so the material colour's alpha never makes the body translucent.
		materialColor.A = 1f;
		Body.Modulate = materialColor;

		DisplayString = material.Name;

		// Initial facing points at the closest player within 2000, or right if there is none.
		Avatar targetAvatar = Avatars.GetClosestPlayer(GlobalPosition, 2000);

		if (targetAvatar != null)
		{
			if (targetAvatar.GlobalPosition.X < GlobalPosition.X)
			{
				Turn(LeftOrRight.Left);
			}
			else
			{
				Turn(LeftOrRight.Right);
			}
		}
		else
		{
			Turn(LeftOrRight.Right);
		}

		base.Init(type);
	}

	/// <summary>
	/// Heading and eye animation are always set together, so the eye faces the way the slime walks.
	/// </summary>
	void Turn(LeftOrRight lr)
	{
		switch (lr)
		{
			case LeftOrRight.Left:
				IsMovingRight = false;
				Eye.Play("idle down left", 1f, false);
				break;
			case LeftOrRight.Right:
			default:
				IsMovingRight = true;
				Eye.Play("idle down right", 1f, false);
				break;
		}
	}

	public override void Process(float elapsed)
	{
		if (!IsInstanceValid(this))
		{
			GD.PrintErr("AI_GreenSlime instance is invalid.");
			return;
		}

		// A dead slime still runs base processing, but with no AI input, and its input is reset
		// afterwards.
		if (IsDead)
		{
			base.Process(elapsed);
			InputFrame = new();
			return;
		}

		// Check temperature
		Vector2I tilePos = (Vector2I)Utils.GlobalToTilepos(GlobalPosition);
		if (Simulation.CurrentState.Field.GetHeatmap(tilePos.X, tilePos.Y) >= MAX_TEMPERATURE)
		{
			if (Game.VERBOSE)
			{
				GD.Print($"{Type.Name} is too hot, dying!");
			}

			// Processing continues for the rest of this tick after HP is set to zero.
			SetHP(0, CauseOfHealthChange.Heat);
		}

		//Walk movement
		ActorCollisionResult collisionR = CheckCollision(GlobalPosition + new Vector2(1, 0) * 8f);
		ActorCollisionResult collisionL = CheckCollision(GlobalPosition + new Vector2(-1, 0) * 8f);

		// Only the wall on the side being walked toward causes a turn.
		if (IsMovingRight && collisionR.IsStaticPixelRight)
		{
			Turn(LeftOrRight.Left);
		}
		else if (!IsMovingRight && collisionL.IsStaticPixelLeft)
		{
			Turn(LeftOrRight.Right);
		}

		//Look for an avatar in front of you
		Avatar targetAvatar = Avatars.GetClosestPlayer(GlobalPosition, 600);

		if (targetAvatar != null)
		{
			if (targetAvatar.GlobalPosition.X < GlobalPosition.X)
			{
				Turn(LeftOrRight.Left);
			}
			else
			{
				Turn(LeftOrRight.Right);
			}
		}

		//Hop timer
		HopCooldown -= elapsed;
		// HopCooldown starts at zero, so the first Process hops at once. At elapsed 0.016 per
		// tick, the next hop comes about 125 ticks later.
		if (HopCooldown <= 0f)
		{
			InputFrame.JumpJustPressed = true;
			InputFrame.JumpHeld = true;
			HopCooldown = HOP_COOLDOWN_TIME;
			Audio.Play(AudioCueTypes.SLIME_JUMP, true);
		}
		else
		{
			// Jump stays held between hops, so each hop keeps jump held until the next one.
			InputFrame.JumpHeld = true;
		}

		//Direction to move this frame
		if (IsMovingRight)
		{
			InputFrame.Right = true;
		}
		else
		{
			InputFrame.Left = true;
		}

		base.Process(elapsed);

		//Clear the inputs after base's processing has run so we're not in an infinite hopping loop
		InputFrame = new();
	}

	public override void OnDamaged(DamageEvent damageEvent)
	{
		if (Game.VERBOSE)
		{
			GD.Print($"{Type.Name} has been damaged");
		}

		Audio.Play(AudioCueTypes.SLIME_DAMAGED, true);

		base.OnDamaged(damageEvent);
	}

	public override void OnDeath(CauseOfHealthChange cause, short materialIndex = -1)
	{
		if (Game.VERBOSE)
		{
			GD.Print($"{Type.Name} has died");
		}

		Audio.Play(AudioCueTypes.ALIEN_CALL_5, true);

		ServerMsg_GridFX.SendMessageToAll(new GridFXSettings
		{
			TilePos = Utils.GlobalToTileposI(GlobalPosition),
			ParticleCount = 200,
			MaxLifetime = 1f,
			VelocityMagnitude = 64,
			MinVelocityScale = 0.75f,
			MaxVelocityScale = 1.25f,
			ParticleColor = Colors.Green
		}, AudioCueTypes.PICKAXE_SUCCESS, Simulation.CurrentState.Tick);

		//Deposit a bunch of green slime on death
		Simulation.PutPixels(Simulation.CurrentState.Field, SlimeMaterialTypeId, 88, 128,
			Utils.GlobalToTilepos(GlobalPosition)
		);

		QueueFree();
	}

	public override string GetDisplayString()
	{
		return DisplayString;
	}
}
