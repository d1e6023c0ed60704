/*
 * Switches between two looping flame animations, big and small, showing at most one at a time.
 * Init must run first to find and start both sprites.
 */
using Godot;

namespace Atomcraft;

public partial class CookingFlame : Control
{
    public bool IsBig { get; private set; } = false;
    AnimatedSprite2D Big;
    AnimatedSprite2D Small;

    public void Init()
    {
        Big = GetNode<AnimatedSprite2D>("Big");
        Small = GetNode<AnimatedSprite2D>("Small");

        Big.Play();
        Small.Play();
    }

    public void Show(bool isBig)
    {
        IsBig = isBig;
        Big.Visible = isBig;
        Small.Visible = !isBig;
    }

    /// <summary>
    /// Hides both sprites and resets IsBig to false.
    /// </summary>
    public new void Hide()
    {
        IsBig = false;
        Big.Hide();
        Small.Hide();
    }
}
