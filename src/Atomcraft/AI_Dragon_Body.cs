/*
 * A dragon body segment, tinted with the ectoplasm material's colour, that trails a leader. The
 * leader is the segment ahead of it, or the head for the first segment. Process expects
 * LinkToHeadOfDragon to have set that leader, which the head does right after spawning each
 * segment. Damage is handed to the head, and death only logs.
 */
namespace Atomcraft;

using Godot;

public partial class AI_Dragon_Body : Actor
{
	private AnimatedSprite2D AnimatedSprite2D;
	private AI_Dragon_Head LinkedHead;
	private AI_Dragon_Body PreviousBodySegment;
	private Actor LinkedToSegment;
	private string DisplayString;
	private short SlimeMaterialTypeId;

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

		base.Init(type);
	}

	public void LinkToHeadOfDragon(AI_Dragon_Head head, AI_Dragon_Body previousBodySegment)
	{
		LinkedHead = head;
		PreviousBodySegment = previousBodySegment;
		// The first segment gets null for previousBodySegment, so it follows the head directly.
		LinkedToSegment = previousBodySegment ?? (Actor)head;
		if (LinkedToSegment == null)
		{
			GD.PrintErr("Failed to link body segment to head of dragon because linked segment was null");
		}
	}

	public void SetBodySegmentSize(DragonBodySegmentSize size)
	{
		switch (size)
		{
			case DragonBodySegmentSize.SMALL:
				AnimatedSprite2D.Play("small");
				break;
			case DragonBodySegmentSize.MEDIUM:
				AnimatedSprite2D.Play("medium");
				break;
			case DragonBodySegmentSize.LARGE:
				AnimatedSprite2D.Play("large");
				break;
		}
	}

	public override void Process(float elapsed)
	{
		if (!IsAliveAndValid())
		{
			return;
		}

		// we try to stay near the segment ahead of us
		var delta = LinkedToSegment.GlobalPosition - GlobalPosition;
		// The gap is capped at 24 * 4 = 96; e.g. a leader 150 units right is pulled to 96 units,
		// moving along the line between them. Closer segments stay put.
		if (delta.Length() > 24 * 4)
		{
			var direction = delta.Normalized();
			GlobalPosition = LinkedToSegment.GlobalPosition - direction * 24 * 4;
		}

		// reset timers
		InvulnerabilityTimeRemaining -= elapsed;
		DamageFlashTimeRemaining -= elapsed;
		HealingFlashTimeRemaining -= elapsed;
	}

	public override void OnDamaged(DamageEvent damageEvent)
	{
		if (Game.VERBOSE) GD.Print($"{Name} has been damaged");
		if (LinkedHead != null)
		{
			// The base damage handling is not run for a segment; the event goes to the head.
			LinkedHead.OnDamaged(damageEvent);
		}
	}

	public override void OnDeath(CauseOfHealthChange cause, short materialIndex = -1)
	{
		if (Game.VERBOSE) GD.Print($"{Name} has died");
	}

	public override string GetDisplayString()
	{
		return DisplayString;
	}
}
