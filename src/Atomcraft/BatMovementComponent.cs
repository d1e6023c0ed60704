/*
 * Computes a bat's movement each tick as a direction and a speed. A timer advances the bat through
 * three states: the first stage lasts 3 seconds and later ones take a length drawn from
 * ChargeCooldownRange. Swooping aims at the closest player, returning heads straight up and
 * hovering gives no direction. Speed rises along an acceleration curve and decays at a fixed rate.
 */
using Godot;
using System;

namespace Atomcraft;

public class BatMovementComponent
{
    const int BAT_STATE_COUNT = 3;
    const float CHARGE_ACCELERATION = 800;
    const float CHARGE_DECELERATION = 64;

    Actor Actor;

    RangeF ChargeCooldownRange = new(5, 7);

    Vector2 Direction = Vector2.Zero;

    BatState CurrentState = BatState.Hovering;

    float CurrentStageTimeRemaining = 3;
    float CurrentStageDuration;

    float CurrentChargeSpeed;

    public BatMovementComponent(Actor actor)
    {
        Actor = actor;

        // Aims at the nearest player within 2000 on creation; with none found, the direction stays
        // zero.
        Avatar client = Avatars.GetClosestPlayer(Actor.GlobalPosition, 2000);
        if(client != null)
        {
            Direction = (client.GlobalPosition - Actor.GlobalPosition).Normalized();
        }
    }

    public BatMovementFrame Process(float elapsed)
    {
        // Decelerate
        CurrentChargeSpeed -= (CHARGE_DECELERATION * elapsed);
        // Deceleration is applied before this tick's acceleration, and the speed is floored at 0.
        if(CurrentChargeSpeed < 0)
        {
            CurrentChargeSpeed = 0;
        }

        if(CurrentStageTimeRemaining > 0)
        {
            CurrentStageTimeRemaining -= elapsed;

            if(CurrentStageTimeRemaining <= 0)
            {
                // Moves to the next BatState value, wrapping after the third, and restarts the
                // charge from zero speed.
                CurrentState = (BatState)(((int)CurrentState + 1) % BAT_STATE_COUNT);
                CurrentChargeSpeed = 0;

                CurrentStageDuration = ChargeCooldownRange.Random();
                CurrentStageTimeRemaining = CurrentStageDuration;
            }
        }

        if(CurrentState == BatState.Swooping)
        {
            Avatar client = Avatars.GetClosestPlayer(Actor.GlobalPosition, 2000);
            // With no player in range, the previous direction is kept.
            if(client != null)
            {
                Direction = (client.GlobalPosition - Actor.GlobalPosition).Normalized();
            }
        }
        else if(CurrentState == BatState.Returning)
        {
            Direction = Vector2.Up;
        }
        else if(CurrentState == BatState.Hovering)
        {
            Direction = Vector2.Zero;
        }

        // The curve is sampled at the fraction of the stage still left, which falls from 1 toward
        // 0 as the stage runs.
        float normalizedAcceleration = Curves.BatAcceleration.Sample(CurrentStageTimeRemaining / CurrentStageDuration);

        if (normalizedAcceleration < 0)
        {
            normalizedAcceleration = 0;
        }

        // For example, a curve value of 0.5 gives an acceleration of 400. A 0.016 s tick then adds
        // 6.4 to the speed, after 1.024 was already taken off by deceleration.
        float acceleration = (float)(normalizedAcceleration * CHARGE_ACCELERATION);

        CurrentChargeSpeed += acceleration * elapsed;

        return new()
        {
            Direction = Direction,
            Speed = CurrentChargeSpeed,
        };
    }
}
