/*
 * A flying bat enemy whose motion comes from a BatMovementComponent. Init sets up the sprite, the
 * display name (from the purple slime material) and the component. Each Process call then asks the
 * component for a direction and speed, moves the node, ticks the timers, and hands off to Actor's
 * shared processing. Damage and death add sounds, and death also broadcasts purple particles to
 * all clients before freeing the node. GetValidSpawnPositions proposes hidden spawn tiles around
 * every player's view.
 */
using System.Collections.Generic;
using Godot;
namespace Atomcraft;
public partial class AI_Bat : Actor
{
	//.NET-side vars
	AnimatedSprite2D Body;
	BatMovementComponent MovementComponent;
	string DisplayString;

	//Custom vars
	short SlimeMaterialTypeId;

	public override void Init(ActorType type)
	{
		// Get children
		Body = GetNode<AnimatedSprite2D>("Body");

		// Set custom vars
		SlimeMaterialTypeId = Materials.SLIME_PURPLE;
		BaseMaterial material = Utils.ToMaterial(SlimeMaterialTypeId);

		MovementComponent = new(this);

		Body.Play("default", 1f, false);

		DisplayString = material.Name;
		// Custom setup runs first, so the bat's fields are already set when the base Init runs.
		base.Init(type);
	}

	public override void Process(float elapsed)
	{

		// Invalid or dead bats skip movement and base processing entirely.
		if (!IsAliveAndValid())
		{
			return;
		}

		BatMovementFrame frame = MovementComponent.Process(elapsed);

		// Displacement is scaled by elapsed; e.g. direction (1,0), speed 40 and elapsed 0.5 move
		// the bat 20 units right.
		GlobalPosition += frame.Direction * frame.Speed * elapsed;

		//Tick down temporal counters
		InvulnerabilityTimeRemaining -= elapsed;
		DamageFlashTimeRemaining -= elapsed;
		HealingFlashTimeRemaining -= elapsed;


		//Do the actual processing in the base class
		base.Process(elapsed);
	}

	public override void OnDamaged(DamageEvent damageEvent)
	{
		if (Game.VERBOSE)
		{
			GD.Print($"{Name} has been damaged");
		}

		PlayPositionalSound(AudioCueTypes.SLIME_DAMAGED);

		base.OnDamaged(damageEvent);
	}

	public override void OnDeath(CauseOfHealthChange cause, short materialIndex = -1)
	{
		if (Game.VERBOSE)
		{
			GD.Print($"{Name} has died");
		}

		PlayPositionalSound(AudioCueTypes.ALIEN_CALL_5);

		ServerMsg_GridFX.SendMessageToAll(new GridFXSettings
		{
			TilePos = Utils.GlobalToTileposI(GlobalPosition),
			ParticleCount = 200,
			MaxLifetime = 1f,
			VelocityMagnitude = 64,
			MinVelocityScale = 0.75f,
			MaxVelocityScale = 1.25f,
			ParticleColor = Colors.Purple
		}, AudioCueTypes.PICKAXE_SUCCESS, Simulation.CurrentState.Tick);

		QueueFree();
	}

	public override string GetDisplayString()
	{
		return DisplayString;
	}

	/// <summary>
	/// Worked example: window min (100,50), max (160,90) gives left 95, width 60, top 30. The three
	/// candidates are then (115,30), (125,30) and (140,30).
	/// </summary>
	public static List<Vector2I> GetValidSpawnPositions()
	{
		List<Vector2I> positions = [];

		foreach (KeyValuePair<int, Avatar> avatar in Avatars.Roster)
		{
			RectInt window = Utils.GetWindowRect(avatar.Value.TilePos, false);
			int left = window.min.X - 5;   // 5 pixels behind left edge
			int right = window.max.X;     // right edge
			int windowWidth = window.max.X - window.min.X;    // width of window
			int spawnDepth = 20;
			int top = window.min.Y - spawnDepth;  // 20 pixels above top edge

			// 3 spawn positions for each avatar
			positions.Add(new(left + windowWidth / 3, top));
			positions.Add(new(left + windowWidth / 2, top));
			positions.Add(new(right - windowWidth / 3, top));
		}

		// remove positions in walls
		positions.RemoveAll(pos => !Utils.IsValidSpawnPosition(pos.X, pos.Y, Simulation.CurrentState.Field, 4));

		// remove positions seen by players
		positions.RemoveAll(pos => Utils.IsTilePosSeen(new(pos.X, pos.Y)));

		return positions;
	}
}
