/*
 * Static emitter that, every step, queues a power-1 laser event from its cell to its left
 * neighbour (x - 1), then returns the static base step's result.
 */
using Godot;

namespace Atomcraft;

public class LaserRubyLeftMaterial : StaticMaterial
{
    public LaserRubyLeftMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        // The event is queued unconditionally, before base.Step runs.
        Simulation.AddLaserEvent(new LaserEvent
        {
            StartX = posX,
            StartY = posY,
            EndX = posX - 1,
            EndY = posY,
            Power = 1,
            PlayerId = -1
        });

        return base.Step(posX, posY, field, tick);
    }
}
