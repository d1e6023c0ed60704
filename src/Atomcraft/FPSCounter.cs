/*
 * Label that shows the engine's frames-per-second figure, set once when ready and refreshed every
 * processed frame.
 */
using Godot;

namespace Atomcraft
{
    public partial class FPSCounter : Label
    {
        public override void _Ready()
        {
            Text = "FPS: " + Engine.GetFramesPerSecond().ToString();
        }

        public override void _Process(double delta)
        {
            Text = "FPS: " + Engine.GetFramesPerSecond().ToString();
        }
    }
}
