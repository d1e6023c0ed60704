/*
 * Steers a ghost by returning a direction and a speed on each Process call. The direction is aimed
 * at the closest player at construction and again after each charge. The speed decays linearly and
 * is pushed up by an acceleration curve sampled over the charge.
 */
namespace Atomcraft;

public class GhostMovementComponent
{
    Actor Actor;
    RangeF ChargeCooldownRange = new(3, 5);
    /// <summary>
    /// The direction stays zero if no player exists when it is aimed, so the ghost can gain speed
    /// with no heading until a later charge finds a player.
    /// </summary>
    private Vector2 Direction = Vector2.Zero;
    private Vector2 ChargeDirection = Vector2.Zero;
    private float ChargeCooldown;
    private float CurrentChargeSpeed;
    private float CurrentChargeTimeRemaining = 3f;
    private float CurrentChargeDuration = 3f;
    private const float CHARGE_ACCELERATION = 800f;
    private const float CHARGE_DECELERATION = 128f;

    public GhostMovementComponent(Actor actor)
    {
        Actor = actor;
        var target = Avatars.GetClosestPlayer(Actor.GlobalPosition);
        if (target != null)
        {
            Direction = (target.GlobalPosition - Actor.GlobalPosition).Normalized();
        }
    }

    public GhostMovementFrame Process(float elapsed)
    {
        // Decay runs first and is clamped at zero. From a speed of 100, with elapsed 0.1 and a
        // curve factor of 0.5: 100 − 12.8 + 0.5 × 800 × 0.1 = 127.2.
        CurrentChargeSpeed -= CHARGE_DECELERATION * elapsed;
        if (CurrentChargeSpeed < 0)
            CurrentChargeSpeed = 0;

        if (CurrentChargeTimeRemaining > 0)
        {
            CurrentChargeTimeRemaining -= elapsed;
            if (CurrentChargeTimeRemaining <= 0)
            {
                // The same value becomes both the duration and the remaining time, so the sampled
                // fraction restarts at 1 for each charge.
                CurrentChargeDuration = ChargeCooldownRange.Random();
                CurrentChargeTimeRemaining = CurrentChargeDuration;

                // Change direction after charge
                var target = Avatars.GetClosestPlayer(Actor.GlobalPosition);
                if (target != null)
                {
                    Direction = (target.GlobalPosition - Actor.GlobalPosition).Normalized();
                }
            }
        }

        // Samples the curve at the remaining fraction of the charge, running from 1 down to 0.
        // Before the first charge ends, CurrentChargeDuration holds the first charge's 3 seconds.
        var factor = Curves.GhostAcceleration.Sample(CurrentChargeTimeRemaining / CurrentChargeDuration);
        // A negative curve value is clamped, so the curve never slows the ghost; only the fixed
        // decay does.
        if (factor < 0)
            factor = 0;
        var accel = factor * CHARGE_ACCELERATION;
        CurrentChargeSpeed += accel * elapsed;

        return new GhostMovementFrame {
            Direction = Direction,
            Speed = CurrentChargeSpeed
        };
    }
}
