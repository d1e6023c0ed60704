/*
 * Drives a floating ghost actor. Init tints its body with the ectoplasm material colour. Each
 * Process step moves it by the velocity from its GhostMovementComponent, then turns its eyes
 * toward the closest player, or shows shades when none is returned. It never calls base.Process,
 * so it moves itself and counts down its own invulnerability, damage-flash and healing-flash
 * timers. On death it broadcasts a cyan particle burst, puts ectoplasm into the simulation field
 * at its tile and frees itself.
 */
using Godot;

namespace Atomcraft;

public partial class AI_Ghost : Actor
{
    private AnimatedSprite2D Body;
    private AnimatedSprite2D Eyes;
    private GhostMovementComponent MovementComponent;
    private string DisplayString;
    /// <summary>
    /// Material id used both for the body tint and for the pixels left behind on death.
    /// </summary>
    private short SlimeMaterialTypeId;

    public override void Init(ActorType type)
    {
        Body = GetNode<AnimatedSprite2D>("Body");
        Eyes = GetNode<AnimatedSprite2D>("Eyes");

        SlimeMaterialTypeId = Materials.ECTOPLASM;
        BaseMaterial mat = Utils.ToMaterial(SlimeMaterialTypeId);
        MovementComponent = new (this);

        Color c = mat.Color;
        // Alpha is forced to 1 so the body stays fully opaque whatever alpha the material colour
        // carries.
        c.A = 1f;
        Body.Modulate = c;

        Body.Play("default");

        DisplayString = mat.Name;
        base.Init(type);
    }

    /// <summary>
    /// Plays the animation named after the given eye state; only the branch matching that value
    /// runs.
    /// </summary>
    private void SetEyeDirection(GhostEyeState inputFrame)
    {
        if (inputFrame == GhostEyeState.Left)
        {
            Eyes.Play("left");
        }

        if (inputFrame == GhostEyeState.Right)
        {
            Eyes.Play("right");
        }

        if (inputFrame == GhostEyeState.Up)
        {
            Eyes.Play("up");
        }

        if (inputFrame == GhostEyeState.Down)
        {
            Eyes.Play("down");
        }

        if (inputFrame == GhostEyeState.Shades)
        {
            Eyes.Play("shades");
        }
    }

    public override void Process(float elapsed)
    {
        if (!IsAliveAndValid()) { return; }
        var movementFrame = MovementComponent.Process(elapsed);

        // Displacement is direction times speed times elapsed: direction (1,0), speed 50 and
        // elapsed 0.1 move the ghost 5 units right.
        GlobalPosition += movementFrame.Direction * movementFrame.Speed * elapsed;

        var player = Avatars.GetClosestPlayer(GlobalPosition, 2000);

        if (player != null)
        {
            Vector2 lookAtPos = player.GlobalPosition - GlobalPosition;
            Vector2 dir = lookAtPos.Normalized();
            var lookDirection = Utils.GetCardinalDirection(dir);

            // A null direction leaves the eyes on the last animation played.
            if (lookDirection != null) { 
                if (lookDirection == CardinalDirection.Up) { SetEyeDirection(GhostEyeState.Up); }
                if (lookDirection == CardinalDirection.Down) { SetEyeDirection(GhostEyeState.Down); }
                if (lookDirection == CardinalDirection.Left) { SetEyeDirection(GhostEyeState.Left); }
                if (lookDirection == CardinalDirection.Right) { SetEyeDirection(GhostEyeState.Right); }
            }
        }
        else
        {
            SetEyeDirection(GhostEyeState.Shades);
        }

        // These timers are decremented here because base.Process is not called, and nothing here
        // stops them going below zero.
        InvulnerabilityTimeRemaining -= elapsed;
        DamageFlashTimeRemaining -= elapsed;
        HealingFlashTimeRemaining -= elapsed;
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

    /// <summary>
    /// Does not call base.OnDeath, so the sound, the broadcast effect, the pixels and QueueFree
    /// make up all of its death handling.
    /// </summary>
    public override void OnDeath(CauseOfHealthChange cause, short materialIndex = -1)
    {
        if (Game.VERBOSE)
        {
            GD.Print($"{Name} has died");
        }

        PlayPositionalSound(AudioCueTypes.ALIEN_CALL_5);
        GridFXSettings settings = new ()
        {
            TilePos = Utils.GlobalToTileposI(GlobalPosition),
            ParticleCount = 200,
            MaxLifetime = 1f,
            VelocityMagnitude = 64,
            MinVelocityScale = 0.75f,
            MaxVelocityScale = 1.25f,
            ParticleColor = Colors.Cyan
        };

        ServerMsg_GridFX.SendMessageToAll(settings, AudioCueTypes.PICKAXE_SUCCESS, Simulation.CurrentState.Tick);
        // Ghost death passes 22 here where the slimes pass 44.
        Simulation.PutPixels(Simulation.CurrentState.Field, SlimeMaterialTypeId, 22, 128, Utils.GlobalToTilepos(GlobalPosition));

        QueueFree();
    }

    public override string GetDisplayString()
    {
        return DisplayString;
    }
}
