/*
 * Fires a projectile from a player's avatar toward a target tile and flies it each frame, trailing
 * smoke particles. Spawn reads tile coordinates from a SimInput, builds the nuke through Init and
 * registers it with the world's entities. Process moves it, re-aims it along its actual path and
 * scans nearby cells. It ends on leaving the grid, touching a solid or static cell, or hitting
 * another actor.
 */
using Godot;

namespace Atomcraft;

public partial class Nuke : Projectile
{
    private Sprite2D Sprite2D;
    /// <summary>
    /// Position at the end of the previous Process call, used to get the real heading after gravity
    /// drift.
    /// </summary>
    private Vector2 GlobalPositionLastFrame;

    public static readonly float DEFAULT_SPEED = 1200f;
    /// <summary>
    /// Added straight to the position rather than to a velocity, so it drifts the nuke down 9.8
    /// units per second without accelerating it.
    /// </summary>
    private static readonly Vector2 GRAVITY = new(0, 9.8f);

    private const int EXPLOSION_RADIUS = 16;

    public int PlayerId { get; private set; }
    
    public static void Spawn(SimInput simInput)
    {
        var avatar = Avatars.GetAvatar(simInput.PlayerID);
        if (avatar is null)
        {
            GD.PrintErr($"World->SpawnNuke: player avatar with ID {simInput.PlayerID} not found!");
            return;
        }
        
        var spawner = avatar as Entity;
        // X and Y give the launch tile; both points are converted from tile to global coordinates
        // before use.
        var size = new Vector2I(simInput.X, simInput.Y);
        var target = new Vector2I(simInput.Target_X, simInput.Target_Y);
        var tileSize = Utils.TileposToGlobal(size);
        var tileTarget = Utils.TileposToGlobal(target);

        var nuke = Prefabs.Nuke.Instantiate<Nuke>().Init(
            tileSize,
            tileTarget - tileSize, 
            DEFAULT_SPEED, 
            simInput.PlayerID, 
            spawner
        );

        nuke.Rotation = Mathf.Atan2(tileTarget.Y - tileSize.Y, tileTarget.X - tileSize.X);
        Game.World.Entities.AddProjectile(nuke);

        Audio.Play(AudioCueTypes.TAKEOFF);
    }

    public Nuke Init(Vector2 position, Vector2 direction, float speed, int playerId, Entity owner)
    {
        Name = "Nuke";
        GlobalPosition = position;
        // Seeding this with the start point makes the first Process displacement one frame of
        // movement.
        GlobalPositionLastFrame = position;
        Direction = direction.Normalized();
        Speed = speed;

        PlayerId = playerId;
        Owner = owner;

        Sprite2D = GetNode<Sprite2D>("Sprite2D");
        // Flipping vertically for leftward shots keeps the sprite upright once it is rotated past
        // 90 degrees.
        Sprite2D.FlipV = Direction.X < 0;
        Size = new System.Drawing.SizeF(Sprite2D.Texture.GetWidth(), Sprite2D.Texture.GetHeight());
        return this;
    }

    // Provide some random in terms of particles
    private static Color GetRandomParticleColor()
    {
        var brightness = GD.RandRange(0.75, 1f);
        return new Color((float)brightness, (float)brightness, (float)brightness, 0.5f);
    }

    public override void OnCollideWithEntity(Entity other)
    {
        if (other == Owner) return;

        if (other is not Actor) return;

        var actor = other as Actor;

        // Only the local host feeds the blast into the simulation; every peer still applies the
        // damage and frees the node.
        if (Game.IsLocalHost)
        {
            Simulation.TriggerNuke(actor.TilePos);
        }

        actor.OnDamaged(new DamageEvent(CauseOfHealthChange.Heat, 1000));
        QueueFree();
    }

    public override void Process(float elapsed)
    {
        GlobalPosition += Direction * Speed * elapsed;
        GlobalPosition += GRAVITY * elapsed;

        var vector = GlobalPosition - GlobalPositionLastFrame;
        var angle = Mathf.Atan2(vector.Y, vector.X);
        Rotation = angle;
        // Direction is rebuilt from the actual displacement, so the gravity drift slowly bends the
        // flight path.
        Direction = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
        Visible = true;

        GlobalPositionLastFrame = GlobalPosition;

        RowSpan[] mask = CircularMasks.GetMask(1 * 2);
        Vector2I pos = Utils.GlobalToTileposI(GlobalPosition);

        if (Simulation.OutOfBounds(pos))
        {
            QueueFree();
            return;
        }

        Audio.Play(AudioCueTypes.GAS_ESCAPE);

        // Add random particles AROUND the nuke
        for (var i = 0; i < 8; i++)
        {
            Vector2 pv = new Vector2((float)GD.RandRange(-1d, 1d), (float)GD.RandRange(-1d, 1d)).Normalized();
            float particle_vel = 20;
            pv *= (float)GD.RandRange(0, particle_vel);
            float lifetime = 1.5f;

            var finalColor = GetRandomParticleColor();
            // Gravity is negated so the smoke rises; each particle gets a random direction and a
            // speed from 0 to 20.
            GridFX.AddParticle(pos, pv, -GridFX.GRAVITY, finalColor, lifetime);
        }

        // scan what's in front of the nuke
        for (int i = 0; i < mask.Length; i++)
        {
            // Row i is placed i - 2 tiles from the nuke's row, so the first mask row sits two
            // tiles above it.
            int offset = i - 1 * 2;
            RowSpan rowSpan = mask[i];

            for (int mx = rowSpan.StartX; mx <= rowSpan.EndX; ++mx)
            {
                var p = pos + new Vector2I(mx, offset);
                var matValue = Simulation.CurrentState.Field.Get(p);
                // Cells reading -1 or -2 are skipped and never stop the nuke.
                if (matValue == -1 || matValue == -2) continue;

                var material = Utils.ToMaterial(matValue);
                if (material is not null && (material.State == MaterialState.Solid || material.State == MaterialState.Static))
                {
                    if (Game.IsLocalHost)
                    {
                        Simulation.TriggerNuke(pos);
                    }
                    QueueFree();
                    return;
                }
            }
        }

    }

}
