/*
 * Drives a cow actor that can be milked through the actor interaction delegates and emits methane
 * on a 45-second timer, day and night. Init wires CanMilk and Milk as the interaction check and
 * action. Process counts down the gas timer first. At night it then only plays the sleep
 * animation, while by day it moves and counts down the milk timer. On death it writes raw
 * hamburger material at its tile and frees the node.
 */
using Godot;
using static Godot.AnimatedSprite2D;

namespace Atomcraft;

public partial class AI_Cow : Actor
{
	public AnimatedSprite2D AnimatedSprite2D { get; private set; }

	private CowMovementComponent MovementComponent;

	private const float READY_TO_BE_MILKED_TIME = 60;
	private float ReadyToBeMilkedTimer = READY_TO_BE_MILKED_TIME;
	public bool ReadyToBeMilked
		=> ReadyToBeMilkedTimer <= 0;

	private const float READY_TO_EMIT_GAS_TIME = 45;
	private float ReadyToEmitGasTimer = READY_TO_EMIT_GAS_TIME;
	private string DisplayString;

	/// <summary>
	/// The player argument is ignored. Milking is allowed once the 60-second timer has reached
	/// zero, and Milk resets it.
	/// </summary>
	public bool CanMilk(Player player)
		=> ReadyToBeMilked;
	public void Milk(Player player)
	{
		Simulation.PutPixels(Simulation.CurrentState.Field, Materials.MILK, 128, 128, GlobalPosition.GlobalToTilepos());

		ReadyToBeMilkedTimer = READY_TO_BE_MILKED_TIME;
	}

	private void EmitGas()
	{
		Simulation.PutPixels(Simulation.CurrentState.Field, Materials.METHANE, 4, 64, GlobalPosition.GlobalToTilepos());

		ReadyToEmitGasTimer = READY_TO_EMIT_GAS_TIME;
	}

	public override void Init(ActorType type)
	{
		AnimatedSprite2D = GetNode<AnimatedSprite2D>("AnimatedSprite2D");


		MovementComponent = new CowMovementComponent(this);
		DisplayString = "Cow";

		IsInteractableDelegate = CanMilk;
		OnInteracted = Milk;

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

		// The gas timer runs before the night check, so unlike milk readiness it keeps advancing
		// while the cow sleeps.
		if (ReadyToEmitGasTimer > 0)
			ReadyToEmitGasTimer -= elapsed;
		else
			EmitGas();

		if (!Simulation.IsDayTime)
		{
			AnimatedSprite2D.Play("sleep");
			base.Process(elapsed);
			return;
		}

		InputFrame = MovementComponent.Process(elapsed);

		if (ReadyToBeMilkedTimer > 0)
			ReadyToBeMilkedTimer -= elapsed;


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

		Simulation.PutPixels(Simulation.CurrentState.Field, Materials.HAMBURGER_RAW, 28, 128, GlobalPosition.GlobalToTilepos());
		QueueFree();
	}

	public override string GetDisplayString()
		=> DisplayString;
}
