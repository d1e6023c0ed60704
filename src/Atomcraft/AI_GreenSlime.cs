/*
 * Runs a green slime actor. Init tints its body with the green slime material colour. Each Process
 * step takes an InputFrame from SlimeMovementComponent, stores it on the actor, updates the eye
 * and plays a sound on a fresh jump, then calls base.Process. On death it broadcasts a green
 * particle burst, puts green slime into the simulation field at its tile and frees the node.
 */
using Godot;

namespace Atomcraft;
public partial class AI_GreenSlime : Actor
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

        SlimeMaterialTypeId = Materials.SLIME_GREEN;
        BaseMaterial mat = Utils.ToMaterial(SlimeMaterialTypeId);
        MovementComponent = new(this);

        Color c = mat.Color;
        c.A = 1f;
        Body.Modulate = c;

        DisplayString = mat.Name;
        base.Init(type);
    }

    /// <summary>
    /// Only left and right change the eye. With neither set, the eye keeps its last animation. With
    /// both set, right wins because it plays last.
    /// </summary>
    private void SetEyeDirection(InputFrame inputFrame)
    {
        if (inputFrame.Left) { Eye.Play("idle down left"); }
        if (inputFrame.Right) { Eye.Play("idle down right"); }
    }

    public override void Process(float elapsed)
    {
        if(!IsAliveAndValid()) { return; }

        // Stored on the actor's InputFrame before base.Process is called with the same elapsed
        // time.
        InputFrame = MovementComponent.Process(elapsed);
        SetEyeDirection(InputFrame);
        // JumpJustPressed, not a held jump, so the sound plays once per jump.
        if (InputFrame.JumpJustPressed) {
            PlayPositionalSound(AudioCueTypes.SLIME_JUMP);
        }

        base.Process(elapsed);
    }

    public override void OnDamaged(DamageEvent damageEvent)
    {
        if (Game.VERBOSE)
        {
            GD.Print("Slime has been damaged");
        }

        PlayPositionalSound(AudioCueTypes.SLIME_DAMAGED);
        base.OnDamaged(damageEvent);
    }

    /// <summary>
    /// Skips base.OnDeath. The sound, the broadcast, the pixels and QueueFree are all of its death
    /// handling.
    /// </summary>
    public override void OnDeath(CauseOfHealthChange cause, short materialIndex = -1 )
    {
        if (Game.VERBOSE)
        {
            GD.Print("Slime has died");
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
            ParticleColor = Colors.Green
        };

        ServerMsg_GridFX.SendMessageToAll(settings, AudioCueTypes.PICKAXE_SUCCESS, Simulation.CurrentState.Tick);
        Simulation.PutPixels(Simulation.CurrentState.Field, SlimeMaterialTypeId, 44, 128, Utils.GlobalToTilepos(GlobalPosition));

        QueueFree();
    }

    public override string GetDisplayString()
    {
        return DisplayString;
    }
}
