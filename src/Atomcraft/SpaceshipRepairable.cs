/*
 * Drives one clickable ship system: while it is broken it sparks at random intervals, and a press
 * repairs it if the player can pay. Once it is fixed, a press opens its page and hovering lights
 * it up. Init must run before Process or any press, because it stores the settings and finds the
 * child nodes the other members use.
 */
using System.Linq;
using Godot;

namespace Atomcraft;

public partial class SpaceshipRepairable : Control
{
    public Vector2 TooltipPosition => Button.GlobalPosition + Settings.RepairMsgOffset;
    public SpaceshipSystemSettings Settings { get; private set; }

    Button Button;
    AnimatedSprite2D AnimatedSprite;
    CpuParticles2D CPUParticles2D;

    /// <summary>
    /// Bounds in seconds for the random wait between sparks, counted down by the frame delta in
    /// Process.
    /// </summary>
    const float SPARK_DELAY_MAX = 5.0f;
    const float SPARK_DELAY_MIN = 1.0f;

    /// <summary>
    /// Starts at zero, so the first Process on a broken system sparks at once.
    /// </summary>
    float DelayUntilNextSpark;

    public void Init(SpaceshipSystemSettings settings)
    {
        Settings = settings;

        Button = GetNode<Button>("Button");
        AnimatedSprite = GetNode<AnimatedSprite2D>("AnimatedSprite2D");
        CPUParticles2D = GetNode<CpuParticles2D>("CPUParticles2D");

        Button.Connect("pressed", new Callable(this, nameof(OnButtonPressed)));
    }

    /// <summary>
    /// A broken system is repaired when the player holds its costs; a fixed one opens its page.
    /// </summary>
    public void OnButtonPressed()
    {
        if (IsFixed)
        {
            Game.UI.SetUIPage(Settings.TargetPage);
        }
        else if (CanAffordRepair)
        {
            PayRepairCost();
        }
    }

    /// <summary>
    /// Every cost must be met, so an empty cost table makes the repair free.
    /// </summary>
    bool CanAffordRepair => Settings.RepairCosts.All(cost => Game.LocalPlayerSnapshot.GetAmountOfMaterial(cost.Key) >= cost.Value);

    /// <summary>
    /// Takes the costs from the local player and marks the system functional in the ship's state,
    /// which is saved with the world.
    /// </summary>
    private void PayRepairCost()
    {
        // Only reached after CanAffordRepair has passed.
        foreach (var cost in Settings.RepairCosts)
        {
            Game.LocalPlayerSnapshot.Remove(cost.Key, cost.Value);
        }
        switch (Settings.SystemName)
        {
            case "Engine": Game.LocalSpaceship.SystemsState.IsEngineFunctional = true; break;
            case "Navigation": Game.LocalSpaceship.SystemsState.IsNavigationFunctional = true; break;
            case "MaterialsScience": Spaceship.RepairCraftingSystem(); break;
        }
    }

    public bool IsHovered { get; private set; }
    public bool IsJustHovered { get; private set; }
    /// <summary>
    /// Any name other than Engine or Navigation reads the crafting flag.
    /// </summary>
    public bool IsFixed => Settings.SystemName switch
    {
        "Engine" => Game.LocalSpaceship.SystemsState.IsEngineFunctional,
        "Navigation" => Game.LocalSpaceship.SystemsState.IsNavigationFunctional,
        _ => Game.LocalSpaceship.SystemsState.IsCraftingFunctional,
    };

    public void Process(float delta)
    {
        // Cleared every frame, so IsJustHovered is true only on the frame the hover begins.
        IsJustHovered = false;

        // Leaving the button sets IsHovered to false without raising IsJustHovered.
        if (Button.IsHovered() != IsHovered)
        {
            IsHovered = Button.IsHovered();
            if (IsHovered)
            {
                IsJustHovered = true;
            }
        }

        if (IsFixed)
        {
            if (IsJustHovered)
            {
                Audio.Play(AudioCueTypes.DISPLAY_LIGHT_UP);
            }

            if (IsHovered)
            {
                AnimatedSprite.Play("hovered");
            }
            else
            {
                AnimatedSprite.Play("default");
            }
        }
        else
        {
            DelayUntilNextSpark -= delta;
            // For example, a delay of 0.3 with a delta of 0.5 gives -0.2, which sparks and draws a
            // new 1–5 s wait, dropping the extra 0.2.
            if (DelayUntilNextSpark <= 0)
            {
                DelayUntilNextSpark = (float)GD.RandRange(SPARK_DELAY_MIN, SPARK_DELAY_MAX);
                // Rewinding to frame 0 restarts the spark even if the last one is still playing.
                AnimatedSprite.Frame = 0;
                AnimatedSprite.Play("spark");
                CPUParticles2D.Emitting = true;
            }
        }
    }
}
