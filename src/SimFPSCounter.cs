/*
 * A label that shows two simulation rates. Each rate is the number of frames divided by the time
 * accumulated over a window of at least one second, once for capped deltas and once for uncapped
 * deltas. The caller must call Update once per step.
 */
using Godot;

public partial class SimFPSCounter : Label
{
    private int FrameCountCapped = 0;
    private int FrameCountUncapped = 0;
    private double ElapsedTimeCapped = 0.0;
    private double ElapsedTimeUncapped = 0.0;
    private double FPSCapped = 0.0;
    private double FPSUncapped = 0.0;

    public void Update(double deltaTimeSecondsCapped, double deltaTimeSecondsUncapped)
    {
        FrameCountCapped++;
        FrameCountUncapped++;

        ElapsedTimeCapped += deltaTimeSecondsCapped;
        ElapsedTimeUncapped += deltaTimeSecondsUncapped;

        // For example, 62 frames that reach 1.02 s give 60.8, which is shown as 61. The count and
        // the time then reset.
        if (ElapsedTimeCapped >= 1.0)
        {
            FPSCapped = FrameCountCapped / ElapsedTimeCapped;
            FrameCountCapped = 0;
            ElapsedTimeCapped = 0.0;
        }

        if (ElapsedTimeUncapped >= 1.0)
        {
            FPSUncapped = FrameCountUncapped / ElapsedTimeUncapped;
            FrameCountUncapped = 0;
            ElapsedTimeUncapped = 0.0;
        }

        // Between windows the last rates stay on screen. Before the first window completes, both
        // read 0.
        this.Text = $"SIM FPS {FPSCapped.ToString("F0")} [{FPSUncapped.ToString("F0")}]";
    }
}
