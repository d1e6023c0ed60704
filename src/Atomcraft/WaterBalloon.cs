/*
 * Water-balloon projectile. Spawn converts a SimInput's start and target tile positions to global
 * coordinates, builds the balloon through Init and adds it to the world's projectiles. Each
 * Process step moves it along its direction, adds a constant downward drift, re-aims direction and
 * rotation along the real movement, and emits gray particles. When a tile in the circular mask
 * around it holds a liquid or static material, it broadcasts a green particle effect, puts its
 * carried material into the field and frees itself. Hitting an Actor other than its owner damages
 * that actor and frees the balloon; only the local host also requests an explosion.
 */
using SizeF = System.Drawing.SizeF;
using Godot;

namespace Atomcraft;

public partial class WaterBalloon : Projectile
{
	public static readonly float DEFAULT_SPEED = 1200;
	private static readonly Vector2 GRAVITY = new(0, 9.8f);
	
	public int PlayerId { get; private set; }
	private Sprite2D Sprite2D;
	private short MaterialTypeId;
	private int Amount;
	private Vector2 GlobalPositionLastFrame;
	
	const int EXPLOSION_RADIUS = 16;
	
	/// <summary>
	/// Sprite scale grows linearly with the carried amount: 100 units gives scale 1, and 250 gives
	/// 2.5.
	/// </summary>
	public static float GetSpriteSizeBasedOnAmount(int amount)
	{
		return amount / 100f;
	}
	
	public static void Spawn(SimInput simInput)
	{
		var playerID = simInput.PlayerID;
		var owner = Avatars.GetAvatar(playerID);
		var positionTilePos = new Vector2I(simInput.X, simInput.Y);
		var targetTilePos = new Vector2I(simInput.Target_X, simInput.Target_Y);
		var position = Utils.TileposToGlobal(positionTilePos);
		var target = Utils.TileposToGlobal(targetTilePos);
		var balloon_scene = Prefabs.WaterBalloon.Instantiate<WaterBalloon>();
		var balloon = balloon_scene.Init(position, target - position, DEFAULT_SPEED, simInput.MaterialTypeId, simInput.BulkSize, simInput.PlayerID, owner);
		balloon.Rotation = Mathf.Atan2(target.Y - position.Y, target.X - position.X);
		Game.World.Entities.AddProjectile(balloon);
		Audio.Play(AudioCueTypes.TAKEOFF, true);
	}
	
	public WaterBalloon Init(Vector2 position, Vector2 direction, float speed, short materialTypeId, int amount, int playerId, Entity owner)
	{
		Name = nameof(WaterBalloon);
		GlobalPosition = position;
		GlobalPositionLastFrame = position;
		Direction = direction.Normalized();
		Speed = speed;
		PlayerId = playerId;
		Owner = owner;
		Sprite2D = GetNode<Sprite2D>(nameof(Sprite2D));
		Sprite2D.FlipV = Direction.X < 0;
		MaterialTypeId = materialTypeId;
		Amount = amount;
		// Tints the sprite with the material's color when the index returns one, else with
		// half-transparent white.
		if (MaterialColorIndex.TryGetColor(materialTypeId, 0, 0, 0, out var color))
		{
			Sprite2D.Modulate = color;
		}
		else
		{
			Sprite2D.Modulate = new Color(1, 1, 1, 0.5f);
		}
		var size = GetSpriteSizeBasedOnAmount(Amount);
		Sprite2D.Scale = Vector2.One * size;
		// Size comes from the unscaled texture dimensions, not multiplied by the amount-based
		// sprite scale.
		Size = new SizeF(Sprite2D.Texture.GetWidth(), Sprite2D.Texture.GetHeight());
		return this;
	}
	
	static Color GetRandomParticleColor()
	{
		var grayscale = (float) GD.RandRange(0.75, 1);
		return new Color(grayscale, grayscale, grayscale, 0.5f);
	}

	public override void OnCollideWithEntity(Entity other)
	{
		if (other == Owner)
			return;
		if (other is not Actor)
			return;
		var other_ = other as Actor;
		// Only the local host feeds the explosion into the simulation; the damage and QueueFree
		// below run regardless.
		if (Game.IsLocalHost)
		{
			Simulation.ReceiveSimInput(new SimInput {
				Command = SimCommand.Explode,
				X = other_.TilePos.X,
				Y = other_.TilePos.Y,
				BulkSize = EXPLOSION_RADIUS,
				PlayerID = PlayerId,
				Tick = Simulation.CurrentState.Tick
			});
		}
		other_.OnDamaged(new DamageEvent(CauseOfHealthChange.Heat, 1000));
		QueueFree();
	}

	public override void Process(float elapsed)
	{
		GlobalPosition += Direction * Speed * elapsed;
		// Gravity is added as a fixed displacement per second rather than accumulated into
		// velocity, so the drop rate stays 9.8 units per second throughout the flight.
		GlobalPosition += GRAVITY * elapsed;

		// Direction is rebuilt from the actual displacement, so the gravity drift bends the path
		// over successive frames.
		var velocity = GlobalPosition - GlobalPositionLastFrame;
		var radians = Mathf.Atan2(velocity.Y, velocity.X);
		Rotation = radians;
		Direction = new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
		Visible = true;
		GlobalPositionLastFrame = GlobalPosition;

		// The radius-2 mask has one span per row, and the rows start at y = -2 relative to the
		// center tile.
		var mask = CircularMasks.GetMask(2);
		var spans = mask.Length;
		var startY = -2;
		var centerTilepos = Utils.GlobalToTileposI(GlobalPosition);
		if (Simulation.OutOfBounds(centerTilepos))
		{
			QueueFree();
			return;
		}
		Audio.Play(AudioCueTypes.GAS_ESCAPE, true);
		for (var i = 0; i < 8; i++)
		{
			var r = new Vector2((float) GD.RandRange(-1, 1), (float) GD.RandRange(-1, 1)).Normalized();
			float velocityRadius = 20;
			r *= (float) GD.RandRange(0, velocityRadius);
			float lifetime = 1.5f;
			var color = GetRandomParticleColor();
			GridFX.AddParticle(centerTilepos, r, -GridFX.GRAVITY, color, lifetime);
		}
		for (var i = 0; i < spans; i++)
		{
			var y = startY + i;
			var span = mask[i];
			for (var x = span.StartX; x <= span.EndX; x++)
			{
				var tilePos = centerTilepos + new Vector2I(x, y);
				var raw = Simulation.CurrentState.Field.Get(tilePos);
				if (raw is < 0 and >= -2)
					continue;
				var material = Utils.ToMaterial(raw);
				if (material == null)
					continue;
				if (material.State is MaterialState.Liquid or MaterialState.Static)
				{
					ServerMsg_GridFX.SendMessageToAll(new GridFXSettings()
					{
						TilePos = Utils.GlobalToTileposI(GlobalPosition),
						ParticleCount = 200,
						MaxLifetime = 1,
						VelocityMagnitude = 64,
						MinVelocityScale = 0.75f,
						MaxVelocityScale = 1.25f,
						ParticleColor = Colors.Green,
					}, AudioCueTypes.PICKAXE_SUCCESS, Simulation.CurrentState.Tick);
					Simulation.PutPixels(Simulation.CurrentState.Field, MaterialTypeId, Amount, int.MaxValue, Utils.GlobalToTilepos(GlobalPosition));
					QueueFree();
					return;
				}
			}
		}
	}
}
