/*
 * Drives a blue slime actor. Init caches the body and eye sprites, builds the movement component,
 * and takes the tint and display name from the blue slime material. Each frame, Process gets an
 * InputFrame from the movement component, turns the eye and plays a jump sound, then hands off to
 * the base actor. On death it sends a blue particle burst to all clients, writes slime material
 * into the field at its tile and frees the node.
 */
using Godot;

namespace Atomcraft;

public partial class AI_BlueSlime : Actor
{
	private AnimatedSprite2D Body;
	private AnimatedSprite2D Eye;

	private SlimeMovementComponent MovementComponent;

	private string DisplayString;

	private short SlimeMaterialTypeId;

	public override void Init(ActorType type)
	{
		Body = GetNode<AnimatedSprite2D>("Body");
		Eye = GetNode<AnimatedSprite2D>("Eye");

		SlimeMaterialTypeId = Materials.SLIME_BLUE;

		var slimeMaterial = SlimeMaterialTypeId.ToMaterial();

		MovementComponent = new SlimeMovementComponent(this);

		var bodyColor = slimeMaterial.Color;
		// The material colour's alpha is forced to 1 so the body sprite is fully opaque whatever
		// the material's transparency.
		bodyColor.A = 1;
		Body.Modulate = bodyColor;

		DisplayString = slimeMaterial.Name;

		base.Init(type);
	}

	void SetEyeDirection(InputFrame inputFrame)
	{
		// Only left or right changes the eye animation, and with neither the current one keeps
		// playing. If both are set, the right animation wins because it is played second.
		if (inputFrame.Left)
			Eye.Play("idle down left");
		if (inputFrame.Right)
			Eye.Play("idle down right");
	}

	public override void Process(float elapsed)
	{
		if (!IsAliveAndValid())
			return;

		InputFrame = MovementComponent.Process(elapsed);

		SetEyeDirection(InputFrame);

		if (InputFrame.JumpJustPressed)
			PlayPositionalSound(AudioCueTypes.SLIME_JUMP);

		base.Process(elapsed);
	}

	public override void OnDamaged(DamageEvent damageEvent)
	{
		if (Game.VERBOSE)
			GD.Print($"Slime has been damaged");

		PlayPositionalSound(AudioCueTypes.SLIME_DAMAGED);

		base.OnDamaged(damageEvent);
	}
	public override void OnDeath(CauseOfHealthChange cause, short materialIndex = -1)
	{
		if (Game.VERBOSE)
			GD.Print($"Slime has died");

		PlayPositionalSound(AudioCueTypes.ALIEN_CALL_5);

		ServerMsg_GridFX.SendMessageToAll(new GridFXSettings()
		{
			TilePos = GlobalPosition.GlobalToTileposI(),
			ParticleCount = 200,
			MaxLifetime = 1f,
			VelocityMagnitude = 64f,
			MinVelocityScale = 0.75f,
			MaxVelocityScale = 1.25f,
			ParticleColor = Colors.Blue
		}, AudioCueTypes.PICKAXE_SUCCESS, Simulation.CurrentState.Tick);

		Simulation.PutPixels(Simulation.CurrentState.Field, SlimeMaterialTypeId, 44, 128, GlobalPosition.GlobalToTilepos());

		QueueFree();
	}

	public override string GetDisplayString()
		=> DisplayString;
}
