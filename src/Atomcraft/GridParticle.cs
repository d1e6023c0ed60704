/*
 * Models one grid particle that integrates gravity and velocity in floating point and snaps to the
 * integer tile it lies on. It ends when its lifetime runs out or, after a grace period, when it
 * reaches a tile whose material Materials.IsStatic reports. If it has a target colour, its colour
 * blends toward that colour over its life.
 */
using Godot;

namespace Atomcraft;

public class GridParticle
{
    public const float MIN_LIFETIME = 1f;
    public Vector2I TilePos { get; set; }
    public Vector2 SubpixelPosition;
    public Vector2 Velocity { get; set; }
    public Vector2 Gravity { get; set; }
    public float Lifetime { get; set; }
    public float LifetimeCanBeFinished { get; set; }
    private float MaxLifetime;
    public bool IsFinished { get; private set; }

    public Color Color { get; private set; }
    public Color? TargetColor { get; private set; }

    public GridParticle(int x, int y, Vector2 velocity, Vector2 gravity, Color color, float maxLifetime, Color? targetColor)
    {
        TilePos = new Vector2I(x, y);
        SubpixelPosition = new Vector2(x, y);
        Velocity = velocity;
        Gravity = gravity;
        Color = color;
        TargetColor = targetColor;

        Lifetime = maxLifetime;
        MaxLifetime = maxLifetime;
        // Collision is checked only once Lifetime drops to this value. With maxLifetime 5 that
        // happens after 1 s. At a maxLifetime of 1 or less the threshold is 0 or below, so age
        // ends the particle first.
        LifetimeCanBeFinished = maxLifetime - MIN_LIFETIME;
    }

    public void Update(float deltaTime)
    {
        // Expiry is checked before moving, so IsFinished becomes true one Update after Lifetime
        // reaches zero. A maxLifetime of 0 ends here, before the division below.
        if (Lifetime <= 0)
        {
            IsFinished = true;
            return;
        }

        // Apply gravity
        Velocity += Gravity * deltaTime;
        SubpixelPosition += Velocity * deltaTime;
        // Casting truncates toward zero, so -0.5 lands in tile 0 just as 0.5 does.
        TilePos = new Vector2I((int)SubpixelPosition.X, (int)SubpixelPosition.Y);

        // Is the particle colliding with anything?
        // First let the particle live for a minimum amount of time
        if (Lifetime <= LifetimeCanBeFinished)
        {
            // Check collision
            var currentState = Simulation.CurrentState;
            short materialId = currentState.Field.Get(TilePos);

            // An id of -1 is skipped without looking up a material.
            if (materialId != -1)
            {
                if (Materials.IsStatic(materialId))
                {
                    IsFinished = true;
                }
            }
        }

        if (TargetColor != null)
        {
            // Age as a fraction of the full life: MaxLifetime 5 and Lifetime 4 give 0.2. Color is
            // overwritten each step, so each blend starts from the previous frame's colour rather
            // than the original one.
            float currentLifetimeNormalized = (MaxLifetime - Lifetime) / MaxLifetime;
            float lerpT = Curves.FireColorInterpolation.Sample(currentLifetimeNormalized);
            Color = Utils.GetInterpolatedColor(Color, TargetColor.Value, lerpT);
        }

        Lifetime -= deltaTime;
    }
}
