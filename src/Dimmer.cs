/*
 * Fades this rect's opacity between opaque and transparent over a set time. FadeIn or FadeOut sets
 * the endpoints and resets the timer, and Process must be called each frame to advance the fade.
 */
using Godot;

public partial class Dimmer : TextureRect
{
    private float TargetAlpha;
    private float StartAlpha;
    private float FadeDuration = 3f;
    private float FadeTimer = 0f;
    
    public Dimmer Init()
    {
        return this;
    }
    
    public void FadeIn(float duration)
    {
        GD.Print($"Dimmer: Starting fade in with duration {duration}");
        StartAlpha = 1f;
        TargetAlpha = 0f;
        FadeDuration = duration;
        FadeTimer = 0f;
    }

    public void FadeOut(float duration)
    {
        StartAlpha = 0f;
        TargetAlpha = 1f;
        FadeDuration = duration;
        FadeTimer = 0f;
    }

    public void Process(float delta)
    {
        if (StartAlpha != TargetAlpha)
        {
            FadeTimer += delta;
            float t = FadeTimer / FadeDuration;
            // A fade in over 2 seconds with a delta of 0.5 gives t of 0.25 and an alpha of 0.75.
            float alpha = Mathf.Lerp(StartAlpha, TargetAlpha, t);
            Modulate = new Color(1, 1, 1, alpha);
            if (FadeTimer >= FadeDuration)
            {
                // Equal start and target alpha end the fade, and the next line snaps an
                // overshooting final t to the exact target.
                StartAlpha = TargetAlpha;
                Modulate = new Color(1, 1, 1, TargetAlpha);
            }
        }
    }
}
