/*
 * A dragon head that spawns a chain of eight body segments at its own position, then chases the
 * closest player. Each segment trails the one spawned before it, and sizes and draw order shrink
 * toward the tail. Movement adds a momentum vector whose thrust swings sinusoidally over an
 * 8-second cycle and whose speed is capped at 1000. On death it frees live segments, plays a
 * sound, broadcasts particles and places ectoplasm pixels in the simulation field before freeing
 * itself.
 */
namespace Atomcraft;

using Godot;
using System.Collections.Generic;

public partial class AI_Dragon_Head : Actor
{
	private AnimatedSprite2D AnimatedSprite2D;
	private List<AI_Dragon_Body> BodySegments;
	private string DisplayString;
	private short SlimeMaterialTypeId;
	private Vector2 Momentum;
	private bool IsCharging;

	public override void Init(ActorType type)
	{
		AnimatedSprite2D = GetNode<AnimatedSprite2D>("AnimatedSprite2D");

		SlimeMaterialTypeId = Materials.ECTOPLASM;
		BaseMaterial slimeMaterial = Utils.ToMaterial(SlimeMaterialTypeId);
		Color color = slimeMaterial.Color;
		color.A = 1;
		AnimatedSprite2D.Modulate = color;
		AnimatedSprite2D.Play("default");

		DisplayString = slimeMaterial.Name;

		// spawn the body segments
		const int bodySegmentCount = 8; // default dragon size
		BodySegments = new();
		for (int i = 0; i < bodySegmentCount; i++)
		{
			// A failed spawn is skipped, so the dragon can end up shorter. The next segment then
			// links to the last successful one, because it reads BodySegments[^1] rather than
			// using i.
			AI_Dragon_Body bodySegment = SpawnManager.Spawn(new SpawnRequest(GlobalPosition, "Dragon Body")) as AI_Dragon_Body;
			if (bodySegment == null)
			{
				GD.PrintErr("Failed to spawn body segment for dragon");
				continue;
			}

			bodySegment.LinkToHeadOfDragon(this, BodySegments.Count > 0 ? BodySegments[^1] : null);
			// Indices 0–1 are large, 2–4 medium and 5–7 small.
			if (i < 2)
			{
				bodySegment.SetBodySegmentSize(DragonBodySegmentSize.LARGE);
			}
			else if (i < 5)
			{
				bodySegment.SetBodySegmentSize(DragonBodySegmentSize.MEDIUM);
			}
			else
			{
				bodySegment.SetBodySegmentSize(DragonBodySegmentSize.SMALL);
			}

			// Z order runs from 8 for the first segment down to 1 for the last, so parts nearer
			// the head draw on top. A failed spawn still uses up its index.
			bodySegment.ZIndex = 8 - i;
			BodySegments.Add(bodySegment);
		}

		// At 9 the head draws above every segment.
		ZIndex = bodySegmentCount + 1;

		base.Init(type);
	}

	private void SetDirection(CardinalDirection direction)
	{
		if (direction == CardinalDirection.Left)
		{
			AnimatedSprite2D.Play("left");
		}

		if (direction == CardinalDirection.Right)
		{
			AnimatedSprite2D.Play("right");
		}

		if (direction == CardinalDirection.Up)
		{
			AnimatedSprite2D.Play("up");
		}

		if (direction == CardinalDirection.Down)
		{
			AnimatedSprite2D.Play("down");
		}
	}

	public override void Process(float elapsed)
	{
		if (!IsAliveAndValid())
		{
			return;
		}

		// This frame's move uses last frame's momentum. With no player found, momentum is left
		// unchanged, so the head keeps drifting.
		GlobalPosition += Momentum * elapsed;

		// find closest player
		Avatar closestPlayer = Avatars.GetClosestPlayer(GlobalPosition);
		Vector2 desiredDirection = new();
		if (closestPlayer != null)
		{
			desiredDirection = (closestPlayer.GlobalPosition - GlobalPosition).Normalized();
			var cardinalDirection = Utils.GetCardinalDirection(desiredDirection);
			// When no cardinal direction is returned, the current animation is kept.
			if (cardinalDirection.HasValue)
			{
				SetDirection(cardinalDirection.Value);
			}

			const float speedSeconds = 8;
			const float minForce = 300 * 4;
			const float maxForce = 300 * 16;
			// Worked values: at Game.Time 0, t is 0.5 and the force is 3000. At 2, t is 1 and the
			// force is 4800. At 6, t is 0 and the force is 1200.
			float t = (Mathf.Sin(Game.Time * Mathf.Pi * 2 / speedSeconds) + 1) / 2; // Oscillate between 0 and 1
			float forceThisFrame = Mathf.Lerp(minForce, maxForce, t);
			Momentum += desiredDirection * forceThisFrame * elapsed;

			float maxSpeed = 1000;
			// Clamping keeps the direction; e.g. momentum (1200, 1600), length 2000, becomes (600,
			// 800).
			if (Momentum.Length() > maxSpeed)
			{
				Momentum = Momentum.Normalized() * maxSpeed;
			}
		}

		// reset timers
		InvulnerabilityTimeRemaining -= elapsed;
		DamageFlashTimeRemaining -= elapsed;
		HealingFlashTimeRemaining -= elapsed;
	}

	public override void OnDamaged(DamageEvent damageEvent)
	{
		if (Game.VERBOSE) GD.Print($"{Name} has been damaged");
		// Unlike a segment, the head runs the base damage handling, so the damage a segment
		// forwards is applied here.
		base.OnDamaged(damageEvent);
	}

	public override void OnDeath(CauseOfHealthChange cause, short materialIndex = -1)
	{
		if (Game.VERBOSE) GD.Print($"{Name} has died");

		// destroy body segments
		foreach (AI_Dragon_Body bodySegment in BodySegments)
		{
			// Only segments still alive and valid are freed.
			if (bodySegment.IsAliveAndValid())
			{
				bodySegment.QueueFree();
			}
		}

		// play sound
		this.PlayPositionalSound(AudioCueTypes.ALIEN_CALL_5);

		const int numParticles = 200;
		const float maxLifetime = 1.0f;
		const float velocityMagnitude = 64; // in px/s
		const float minVelocityScale = 0.75f;
		const float maxVelocityScale = 1.25f;

		ServerMsg_GridFX.SendMessageToAll(new GridFXSettings()
		{
			TilePos = Utils.GlobalToTileposI(GlobalPosition),
			ParticleCount = numParticles,
			MaxLifetime = maxLifetime,
			VelocityMagnitude = velocityMagnitude,
			MinVelocityScale = minVelocityScale,
			MaxVelocityScale = maxVelocityScale,
			ParticleColor = Colors.Cyan
		}, AudioCueTypes.PICKAXE_SUCCESS, Simulation.CurrentState.Tick);

		Vector2I centerTile = Utils.GlobalToTilepos(GlobalPosition);
		// The ectoplasm pixels are centred on the tile where the head died.
		Simulation.PutPixels(Simulation.CurrentState.Field, SlimeMaterialTypeId, 22, 128, centerTile);

		QueueFree();
	}

	public override string GetDisplayString()
	{
		return DisplayString;
	}
}
