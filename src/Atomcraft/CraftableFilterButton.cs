/*
 * Drives a Godot button for a crafting category filter: it swaps between on and off textures, runs
 * an optional animation while active, and turns grey while locked. Call Init before SetActive,
 * because it looks up the child nodes that UpdateVisuals reads.
 */
using Godot;

namespace Atomcraft;

public partial class CraftableFilterButton : Button
{
    public string LocIdCraftableCategory { get; private set; }
    public bool IsUnlocked { get; private set; } = false;

    private TextureRect TextureRectOn;
    private TextureRect TextureRectOff;
    private AnimatedSprite2D AnimatedSprite2D;

    private bool IsActive;

    public CraftableFilterButton Init(string locIdCraftableCategory)
    {
        LocIdCraftableCategory = locIdCraftableCategory;
        TextureRectOn = GetNode<TextureRect>("TextureRectOn");
        TextureRectOff = GetNode<TextureRect>("TextureRectOff");
        // This child is optional and may stay null; UpdateVisuals checks for that.
        AnimatedSprite2D = GetNodeOrNull<AnimatedSprite2D>("AnimatedSprite2D");
        UpdateVisuals();
        return this;
    }

    public void SetActive(bool active)
    {
        IsActive = active;
        UpdateVisuals();
    }

    public void SetUnlocked(bool unlocked)
    {
        IsUnlocked = unlocked;
        // Locking only changes the tint; it neither disables the button nor changes IsActive.
        Modulate = IsUnlocked ? Colors.White : Colors.Gray;
    }

    private void UpdateVisuals()
    {
        TextureRectOn.Visible = IsActive;
        TextureRectOff.Visible = !IsActive;
        if (AnimatedSprite2D != null)
        {
            if (IsActive)
                AnimatedSprite2D.Play("default");
            else
                AnimatedSprite2D.Stop();
        }
    }
}
