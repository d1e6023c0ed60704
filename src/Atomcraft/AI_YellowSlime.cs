/*
 * Runs a yellow slime actor. Init caches the Body and Eye sprites, tints the body with the yellow
 * slime material's colour at full opacity and stores the material name for GetDisplayString.
 * Process gets an InputFrame from the movement component each tick and uses it for eye direction
 * and the jump sound before the base update. Death sends a yellow particle burst to all clients,
 * puts yellow slime material into the field and frees the node.
 */
using Godot;
using Godot.Collections;

namespace Atomcraft;

public partial class AI_YellowSlime : Actor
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

        SlimeMaterialTypeId = Materials.SLIME_YELLOW;

        BaseMaterial slimeMaterial = SlimeMaterialTypeId.ToMaterial();

        MovementComponent = new(this);

        Color color = slimeMaterial.Color;
        // Opacity is pinned to 1 so the tint never makes the body see-through.
        color.A = 1;
        Body.Modulate = color;

        DisplayString = slimeMaterial.Name;

        base.Init(type);
    }

    /// <summary>
    /// The Right check runs second and so overrides Left when both are held. With no horizontal
    /// input the eye keeps whatever animation it had.
    /// </summary>
    private void SetEyeDirection(InputFrame inputFrame)
    {
        if (inputFrame.Left)
        {
            Eye.Play("idle down left");
        }

        if (inputFrame.Right)
        {
            Eye.Play("idle down right");
        }
    }

    public override void Process(float elapsed)
    {
        if (!IsAliveAndValid())
        {
            return;
        }

        // The movement component decides the slime's input, and its frame is kept on the actor for
        // base.Process.
        InputFrame = MovementComponent.Process(elapsed);

        SetEyeDirection(InputFrame);

        if (InputFrame.JumpJustPressed)
        {
            PlayPositionalSound(AudioCueTypes.SLIME_JUMP);
        }

        base.Process(elapsed);
    }

    public override void OnDamaged(DamageEvent damageEvent)
    {
        if(Game.VERBOSE)
        {
            GD.Print("Slime has been damaged");
        }
        PlayPositionalSound(AudioCueTypes.SLIME_DAMAGED);
        base.OnDamaged(damageEvent);
    }

    public override void OnDeath(CauseOfHealthChange cause, short materialIndex = -1)
    {
        if(Game.VERBOSE)
        {
            GD.Print("Slime has died");
        }

        PlayPositionalSound(AudioCueTypes.ALIEN_CALL_5);
        ServerMsg_GridFX.SendMessageToAll(new GridFXSettings()
        {
            TilePos = this.GlobalPosition.GlobalToTileposI(),
            ParticleCount = 200,
            MaxLifetime = 1,
            VelocityMagnitude = 64,
            MinVelocityScale = 0.75f,
            MaxVelocityScale = 1.25f,
            ParticleColor = Colors.Yellow,
        }, AudioCueTypes.PICKAXE_SUCCESS, Simulation.CurrentState.Tick);

        // Leaves yellow slime material in the field where the slime died, so its body becomes
        // simulated pixels.
        Simulation.PutPixels(Simulation.CurrentState.Field, SlimeMaterialTypeId, 44, 128, this.GlobalPosition.GlobalToTilepos());

        QueueFree();
    }

    public override string GetDisplayString()
    {
        return DisplayString;
    }
}
