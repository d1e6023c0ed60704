/*
 * A reusable sparkle sprite. It plays continuously but stays hidden until Appear places it on a
 * tile, then hides itself after a random 0.5 to 1.5 seconds.
 */
using Godot;

namespace Atomcraft;

public partial class SparklingStar : AnimatedSprite2D
{
    const float MIN_DURATION = 0.5f;
    const float MAX_DURATION = 1.5f;
    float RemainingDuration;

    public SparklingStar Init()
    {
        Play();
        Visible = false;
        return this;
    }

    public void Appear(int x, int y)
    {
        GlobalPosition = Utils.TileposToGlobal(x, y);
        RemainingDuration = (float)GD.RandRange(MIN_DURATION, MAX_DURATION);
        Visible = true;
    }

    public void Process(float elapsed)
    {
        if (RemainingDuration > 0)
        {
            RemainingDuration -= elapsed;
            // Setting the timer to zero makes the outer check skip countdown until the next
            // Appear.
            if (RemainingDuration <= 0)
            {
                Visible = false;
                RemainingDuration = 0;
            }
        }
    }
}
