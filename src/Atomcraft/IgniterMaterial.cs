/*
 * Fires once per activation. The igniter calls TryIgnite on each non-empty neighbour among the
 * eight, switches itself to IGNITER_OFF and sprays three yellow spark particles, then runs the
 * StaticMaterial step.
 */
using System;
using System.Runtime.CompilerServices;
using MessagePack;
using Godot;

namespace Atomcraft;

public class IgniterMaterial : StaticMaterial
{
    public IgniterMaterial(short materialIndex, MaterialType materialType)
        : base(materialIndex, materialType)
    {
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        Span<Vector2I> adjacent = stackalloc Vector2I[8];
        Utils.GetAdjacent(posX, posY, adjacent);

        foreach (Vector2I adjacentPos in adjacent)
        {
            // The neighbour's flat index is computed once and passed to TryIgnite along with its
            // coordinates. Neighbours whose material maps to no BaseMaterial are skipped by the
            // null-conditional call.
            int targetPos = field.Index(adjacentPos.X, adjacentPos.Y);
            short material = field.Get(targetPos);

            if (material == Materials.VOID)
            {
                continue;
            }

            BaseMaterial? targetMaterial = Utils.ToMaterial(material);
            targetMaterial?.TryIgnite(
                targetPos, adjacentPos.X, adjacentPos.Y, field, tick
            );
        }

        field.Set(posX, posY, Materials.IGNITER_OFF);

        // Spray some yellow spark particles
        for (int i = 0; i < 3; i++)
        {
            // Each spark gets a random unit direction, scaled by a random speed from 0 to 50, with
            // no gravity and a maximum lifetime of 0.5. These use GD.RandRange, not the tick-based
            // RNG.
            Vector2 randVelocity = new Vector2(
                (float)GD.RandRange(-1.0, 1.0), (float)GD.RandRange(-1.0, 1.0)
            ).Normalized();

            float speed = 50f;
            randVelocity *= (float)GD.RandRange(0, speed);

            float randScale = 0.5f;

            Color color = Colors.Yellow;

            GridFX.AddParticle(
                position: new Vector2I(posX, posY),
                velocity: randVelocity,
                gravity: Vector2.Zero,
                color: color,
                maxLifetime: randScale
            );
        }

        return base.Step(posX, posY, field, tick);
    }
}
