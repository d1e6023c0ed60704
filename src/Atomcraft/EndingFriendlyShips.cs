/*
 * Collects eight ship nodes, resets and ticks them together, and flies a chosen subset up from
 * below into fixed formation slots. Init must run first, because Ships stays null until then and
 * Reset, Summon and Process all walk it.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft;

public partial class EndingFriendlyShips : Control
{
    /// <summary>
    /// Formation slots in mirrored left/right pairs. Summon picks a slot by an entry's position in
    /// its argument, not by the ship's index.
    /// </summary>
    private Vector2[] Friendly_Ship_Coordinates = new Vector2[]
    {
        new Vector2(-180, 100),
        new Vector2(180, 100),
        new Vector2(-310, 165),
        new Vector2(310, 165),
        new Vector2(-450, 100),
        new Vector2(450, 100),
        new Vector2(-600, 165),
        new Vector2(600, 165)
    };
    private float[] Friend_Ship_Rotations = new float[] {115.9f, -90, 0, 0, 0, -90, 0, 0};
    public List<EndingShip> Ships {get; private set;}

    public void Init()
    {
        Ships = new List<EndingShip>();

        // Get ships Spaceship_2 through Spaceship_9
        for (int i = 2; i <= 9; i++)
        {
            // List index 0 holds Spaceship_2, so list index n holds Spaceship_{n+2}.
            EndingShip ship = GetNode<EndingShip>($"Spaceship_{i}");
            ship.Init(0.0f);
            Ships.Add(ship);
        }
    }

    public void Reset()
    {
        foreach (EndingShip ship in Ships)
        {
            ship.Reset();
        }
    }

    public void Summon(int[] shipIndices)
    {
        GD.Print("Summoning friendly ships with indices: " + string.Join(", ", shipIndices));
        for (int i = 0; i < shipIndices.Length; i++)
        {
            int shipIndex = shipIndices[i];
            // Out-of-range ship indices are skipped, but the slot they would have used stays
            // empty, because i still advances.
            if (shipIndex >= Ships.Count)
            {
                continue;
            }

            EndingShip ship = Ships[shipIndex];
            // For example, Summon(new[]{5, 0}) sends Spaceship_7 to (-180, 100) and Spaceship_2 to
            // (180, 100).
            Vector2 targetCoordinates = Friendly_Ship_Coordinates[i];
            Vector2 startingCoordinates = new Vector2(targetCoordinates.X, 500);
            // The stagger grows by 0.25 per entry: the first ship gets 1.0, the second 1.25 and
            // the third 1.5.
            float stagger = 1.0f + i * 0.25f;

            ship.SetTrajectory(startingCoordinates, targetCoordinates, stagger);
        }
    }

    public void Process(float delta)
    {
        foreach (EndingShip ship in Ships)
        {
            ship.Process(delta);
        }
    }

}
