/*
 * Records one avatar tick: its elapsed time, its world position and the input read on that tick,
 * keyed by Tick.
 */
using Godot;

namespace Atomcraft;

public class AvatarState(int tick, float deltaTime, Vector2 globalPosition, InputFrame inputFrame) : IHasTick
{
    public int Tick { get; set; } = tick;
    public float DeltaTime { get; set; } = deltaTime;
    public Vector2 GlobalPosition = globalPosition;
    public InputFrame InputFrame = inputFrame;
}
