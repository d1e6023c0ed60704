/*
 * Static laser emitter. Every step it queues a one-cell laser event from its own cell toward the
 * neighbour in its Direction, carrying the power set at construction, and then returns the static
 * base step's result.
 */
using Godot;

namespace Atomcraft;

public class LaserMaterial : StaticMaterial
{
    /// <summary>
    /// Copied into the Power of every event this emitter queues.
    /// </summary>
    int PowerLevel = 1;

    public LaserMaterial(short materialIndex, MaterialType materialType, int powerLevel) : base(materialIndex, materialType)
    {
        PowerLevel = powerLevel;
    }

    /// <summary>
    /// Only the four orthogonal directions are mapped. Diagonals and any other value fall back to
    /// right, (1, 0).
    /// </summary>
    private Godot.Vector2I GetOffsetForDirection(EightWayDirection direction)
    {
        switch (direction)
        {
            case EightWayDirection.Up: return new Godot.Vector2I(0, -1);
            case EightWayDirection.Down: return new Godot.Vector2I(0, 1);
            case EightWayDirection.Left: return new Godot.Vector2I(-1, 0);
            case EightWayDirection.Right: return new Godot.Vector2I(1, 0);
            default: return new Godot.Vector2I(1, 0);
        }
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        Vector2I offset = GetOffsetForDirection(Direction);

        // The end point is the adjacent cell, so each event spans exactly one step of the beam.
        Simulation.AddLaserEvent(new LaserEvent
        {
            StartX = posX,
            StartY = posY,
            EndX = posX + offset.X,
            EndY = posY + offset.Y,
            Power = PowerLevel,
            PlayerId = -1
        });

        return base.Step(posX, posY, field, tick);
    }
}
