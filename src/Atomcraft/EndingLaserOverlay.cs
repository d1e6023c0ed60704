/*
 * Holds a list of timed lasers and draws each one as a 20-pixel line between the global positions
 * of its two controls. Each Process call counts the timers down, drops expired lasers and queues a
 * redraw. Init must run before anything else, because it creates the list.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft;
public partial class EndingLaserOverlay : Control
{
    private float LaserTimeRemaining;
    private bool IsLaserActive;
    private List<LaserInfo> ActiveLasers;

    public EndingLaserOverlay Init()
    {
        ActiveLasers = new List<LaserInfo>();
        return this;
    }

    public void ActivateLaser(LaserInfo laserInfo)
    {
        ActiveLasers.Add(laserInfo);
    }

    public override void _Draw()
    {
        if (ActiveLasers.Count == 0)
        {
            return;
        }

        foreach (LaserInfo laserInfo in ActiveLasers)
        {
            // A laser with a missing end is skipped and logged on every draw until its timer
            // expires.
            if (laserInfo.SourceControl == null) {
                GD.PrintErr("Laser source control is null, skipping laser drawing");
                continue;
            }

            if (laserInfo.TargetControl == null) {
                GD.PrintErr("Laser target control is null, skipping laser drawing");
                continue;
            }

            DrawLine(laserInfo.SourceControl.GlobalPosition, laserInfo.TargetControl.GlobalPosition, laserInfo.Color, 20f);
        }
    }

    public void Process(float delta)
    {
        QueueRedraw();

        // Go through highest to lowest index to avoid index manipulation errors
        for (int i = ActiveLasers.Count - 1; i >= 0; i--)
        {
            LaserInfo laserInfo = ActiveLasers[i];
            laserInfo.TimeRemaining -= delta;
            // Storing the element back into the list is what keeps the decrement.
            ActiveLasers[i] = laserInfo;
        }

        // A timer that reaches exactly zero counts as expired. A laser given 0.5 and ticked with a
        // delta of 0.25 is kept after one call and removed on the second.
        ActiveLasers.RemoveAll(laser => laser.TimeRemaining <= 0);
        ActiveLasers.TrimExcess();
    }
}
