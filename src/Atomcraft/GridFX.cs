/*
 * Spawns and advances short-lived visual particles on the tile grid. The Add methods work out
 * velocity, gravity, colour and lifetime for each particle and put it on the shared static
 * GridParticles list, mostly through AddParticle. Update then removes finished particles and steps
 * the rest. Init must run before any Add or Update call, because the list is null until then.
 * AddContactSparks, AddEffect and AddSensorPulse set IsEmitting, and Update clears it when removal
 * empties the list.
 */
using System;
using System.Collections.Generic;
using Godot;

namespace Atomcraft;

public static class GridFX
{
    public static void Init()
    {
        GridParticles = new();
    }

    public static List<GridParticle> GridParticles { get; private set; }
    /// <summary>
    /// Shared downward pull of (0, 156.96) per second squared. Positive Y points down in Godot's 2D
    /// space, so particles fall.
    /// </summary>
    public static readonly Vector2 GRAVITY = new Vector2(0, 9.81f) * 16;

    private static bool IsEmitting = false;

    public static void TEST(Vector2I position)
    {
        // Fixed preset: a full ring of 256 white particles at 96 to 160 units per second, each
        // living up to 5 s.
        AddEffect
        (
            new GridFXSettings()
            {
                TilePos = position,
                ParticleCount = 256,
                MaxLifetime = 5f,
                VelocityMagnitude = 128,
                MinVelocityScale = 0.75f,
                MaxVelocityScale = 1.25f,
                ParticleColor = Colors.White,
            }
        );
    }

    /// <summary>
    /// Emits radius particles from one tile, all with the same given velocity plus GRAVITY. A
    /// radius of 0 or less emits none.
    /// </summary>
    public static void AddContactSparks(Vector2I position, int radius, Vector2 velocity)
    {
        int particleCount = radius;

        var settings = new GridFXSettings()
        {
            TilePos = position,

            ParticleCount = particleCount,

            MaxLifetime = 0.385f,
            VelocityMagnitude = velocity.Length(),
            ParticleColor = Colors.White,
        };

        for (int i = 0; i < settings.ParticleCount; i++)
        {
            AddParticle(settings.TilePos, velocity, GRAVITY, settings.ParticleColor, settings.MaxLifetime);
        }
        IsEmitting = true;
    }

    public static void AddEffect(GridFXSettings settings)
    {
        for (int i = 0; i < settings.ParticleCount; i++)
        {
            // Spreads particles evenly round a full circle. With 256 particles, i = 64 gives π/2,
            // which is a straight-down launch.
            var angle = (float)(i * 2 * Math.PI / settings.ParticleCount);
            // Picks a random scale between Min and Max. With 0.75 and 1.25, a Randf of 0.5 gives
            // 1.0, so the speed equals VelocityMagnitude.
            var velocityScale = settings.MinVelocityScale + GD.Randf() * (settings.MaxVelocityScale - settings.MinVelocityScale);
            var velocityMagnitude = settings.VelocityMagnitude * velocityScale;
            var velocity = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * velocityMagnitude;
            var gravity = new Vector2(0, 9.81f) * 16;
            AddParticle(settings.TilePos, velocity, gravity, settings.ParticleColor, settings.MaxLifetime);
        }
        IsEmitting = true;
    }

    

    /// <summary>
    /// About one call in five spawns a particle. It rises at 64 units per second with a horizontal
    /// drift between -16 and 16, has no gravity, lives 0.3 to 0.6 s, and blends its colour from
    /// color_a toward color_b.
    /// </summary>
    public static void AddFireParticle(int x, int y, Color color_a, Color color_b)
    {
        // 80% chance to not spawn
        if (GD.Randf() < 0.8f)
            return;

        Vector2 velocity = new Vector2(0, -1) * 64;
        float randomHorizontal = GD.Randf() * (0.5f) - 0.25f;
        velocity.X += randomHorizontal * 64f;

        float lifetime = 6f * (0.05f + GD.Randf() * 0.05f);

        var particle = new GridParticle(x, y, velocity, Vector2.Zero, color_a, lifetime, color_b);
        GridParticles.Add(
            particle
        );
    }

    /// <summary>
    /// Works like AddEffect but with a fixed speed and no gravity. The settings' TargetColor is
    /// passed on so the particle colours blend toward it.
    /// </summary>
    public static void AddSensorPulse(GridFXSettings settings)
    {
        for (int i = 0; i < settings.ParticleCount; i++)
        {
            var angle = (float)(i * 2 * Math.PI / settings.ParticleCount);
            var velocityMagnitude = settings.VelocityMagnitude;
            var velocity = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * velocityMagnitude;
            var gravity = Vector2.Zero; // No gravity
            AddParticle(settings.TilePos, velocity, gravity, settings.ParticleColor, settings.MaxLifetime, settings.TargetColor);
        }
        IsEmitting = true;
    }

    /// <summary>
    /// A null targetColor becomes Colors.Transparent, so every particle made here carries a target
    /// colour and blends toward it during its Update.
    /// </summary>
    public static void AddParticle
    (
        Vector2I position, Vector2 velocity, Vector2 gravity,
        Color color, float maxLifetime, Color? targetColor = null
    )
    {
        var particle = new GridParticle
        (
            position.X, position.Y,
            velocity, gravity,
            color, maxLifetime,
            targetColor ?? Colors.Transparent
        );
        GridParticles.Add(
            particle
        );
    }

    public static void Update(float elapsed)
    {
        // Removing from back to front keeps the indices still to be visited valid. Removal runs
        // before stepping, so a particle that finishes during this step is removed on the next
        // Update.
        for (int i = GridParticles.Count - 1; i >= 0; i--)
        {
            if (GridParticles[i].IsFinished)
            {
                GridParticles.RemoveAt(i);
                if (GridParticles.Count == 0)
                {
                    IsEmitting = false;
                }
            }
        }

        for (int i = 0; i < GridParticles.Count; i++)
        {
            GridParticles[i].Update(elapsed);
        }
    }
}
