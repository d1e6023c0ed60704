/*
 * Each Screenshake produces a random offset that fades linearly over its duration.
 * ScreenshakeManager keeps the active shakes, advances them each frame, drops finished ones and
 * sums their offsets into TotalOffset. Shakes whose settings ask for it also mine randomly chosen
 * cells inside the simulation window every frame. Init must be called before Apply or Process,
 * because the list is created there.
 */
using Atomcraft;
using Godot;
using System.Collections.Generic;

public class Screenshake
{
    private float ElapsedTime;
    public ScreenshakeSettings Settings { get; private set; }
    public Vector2 CurrentFrameOffset { get; private set; }
    public bool IsFinished { get; protected set; }

    public Screenshake(ScreenshakeSettings settings)
    {
        this.Settings = settings;

        this.ElapsedTime = 0f;
    }

    public void Update(float elapsed)
    {
        this.ElapsedTime += elapsed;

        // Once elapsed time reaches the duration, the shake is flagged finished and keeps its last
        // offset.
        if (this.ElapsedTime >= Settings.Duration)
        {
            this.IsFinished = true;
            return;
        }

        float ratio = this.ElapsedTime / this.Settings.Duration;
        // Intensity falls linearly to zero: with Intensity 8 and Duration 2, at 0.5 s the ratio is
        // 0.25 and the intensity is 6.
        float intensity = this.Settings.Intensity * (1.0f - ratio);

        // Randomize the screenshake
        this.CurrentFrameOffset = new Vector2(
            GD.Randf() * intensity * 2.0f - intensity,
            GD.Randf() * intensity * 2.0f - intensity
        );
    }
}

/// <summary>
/// Manages screenshakes on the global scale. Names changed to avoid conflicting with Godot.
/// </summary>
public static class ScreenshakeManager
{
    private static List<Screenshake> Screenshakes;
    public static Vector2 TotalOffset { get; private set; }

    public static void Init()
    {
        Screenshakes = new List<Screenshake>();
    }

    public static void Apply(ScreenshakeSettings settings)
    {
        Screenshake screenshake = new Screenshake(settings);
        Screenshakes.Add(screenshake);
    }
    public static void Process(float elapsed)
    {
        // Iterating backward lets RemoveAt run inside the loop without skipping the next shake.
        for (int i = Screenshakes.Count - 1; i >= 0; i--)
        {
            Screenshake screenshake = Screenshakes[i];
            screenshake.Update(elapsed);
            
            if (screenshake.IsFinished)
            {
                Screenshakes.RemoveAt(i);
            }
        }

        // Finished shakes are removed before summing, so their stale offsets never count.
        TotalOffset = Vector2.Zero;
        foreach (Screenshake screenshake in Screenshakes)
        {
            TotalOffset += screenshake.CurrentFrameOffset;

            if (screenshake.Settings.DislodgeStaticPixels)
            {
                int pixelsToDislodge = (int)GD.RandRange(0, screenshake.Settings.DislodgePixelsPerFrame + 1);

                for (int i = 0; i < pixelsToDislodge; i++)
                {
                    // Coordinates are drawn over the simulation window, from its start offset to
                    // its last cell inclusive.
                    int toX = GD.RandRange(Simulation.WindowStartOffset.X, Simulation.WindowStartOffset.X + Simulation.WindowDimensions.X - 1);
                    int toY = GD.RandRange(Simulation.WindowStartOffset.Y, Simulation.WindowStartOffset.Y + Simulation.WindowDimensions.Y - 1);
                    Simulation.Mine(Simulation.CurrentState.Field, toX, toY, int.MaxValue, false, 0);
                }
            }
        }
    }
}
