/*
 * Drives a chicken actor that sleeps at night. By day it moves through its movement component and
 * lays an egg into the simulation field each time a 60-second timer runs out. On death it writes
 * raw chicken material at its tile and frees the node.
 */
using Godot;
using static Godot.AnimatedSprite2D;

namespace Atomcraft;

public partial class AI_Chicken : Actor
{
	public AnimatedSprite2D AnimatedSprite2D { get; private set; }

	private ChickenMovementComponent MovementComponent;

	private const float READY_TO_LAY_EGGS_TIME = 60;
	private float ReadyToLayEggsTimer = READY_TO_LAY_EGGS_TIME;

	private string DisplayString;

	public void LayEggs()
	{
		Simulation.PutPixels(Simulation.CurrentState.Field, Materials.CHICKEN_EGG, 1, 128, GlobalPosition.GlobalToTilepos());

		ReadyToLayEggsTimer = READY_TO_LAY_EGGS_TIME;
	}

	public override void Init(ActorType type)
	{
		AnimatedSprite2D = GetNode<AnimatedSprite2D>("AnimatedSprite2D");


		MovementComponent = new ChickenMovementComponent(this);
		DisplayString = "Chicken";

		base.Init(type);
	}

	public override void OnPaused()
	{
		AnimatedSprite2D.Pause();
	}
	public override void OnUnpaused()
	{
		AnimatedSprite2D.Play();
	}

	public override void Process(float elapsed)
	{
		if (!IsAliveAndValid())
			return;

		// At night, movement and the egg timer are skipped, so the timer is frozen, but
		// base.Process still runs.
		if (!Simulation.IsDayTime)
		{
			AnimatedSprite2D.Play("sleep");
			base.Process(elapsed);
			return;
		}

		InputFrame = MovementComponent.Process(elapsed);

		// The timer only lays once it is at or below zero. With 0.5 s left and a 1 s frame it
		// drops to -0.5, and the egg comes on the next daytime frame.
		if (ReadyToLayEggsTimer > 0)
			ReadyToLayEggsTimer -= elapsed;
		else
			LayEggs();


		base.Process(elapsed);
	}

	public override void OnDamaged(DamageEvent damageEvent)
	{
		if (Game.VERBOSE)
			GD.Print($"{Name} has been damaged");

		PlayPositionalSound(AudioCueTypes.SLIME_DAMAGED);

		base.OnDamaged(damageEvent);
	}
	public override void OnDeath(CauseOfHealthChange cause, short materialIndex = -1)
	{
		if (Game.VERBOSE)
			GD.Print($"{Name} has died");

		Simulation.PutPixels(Simulation.CurrentState.Field, Materials.CHICKEN_RAW, 10, 128, GlobalPosition.GlobalToTilepos());
		QueueFree();
	}

	public override string GetDisplayString()
		=> DisplayString;
}
