/*
 * Animates one asteroid in the game's ending. Init caches its child nodes, SetTrajectory resets it
 * and gives it a drift, and the owner's per-frame Process call moves, spins and grows it.
 * SetLaserTimer and SetDestructionTimer schedule one-shot timers that later start a laser and
 * reddening, drain the shared ending electricity HUD, and split the asteroid into four pieces. The
 * State field decides which sprites are shown and how Process moves things, and BreakAsteroid and
 * its vanish timer advance it from Intact to Broken to Vanished.
 */
using System.Collections.Generic;
using System.Linq;
using Godot;
using static Atomcraft.InterplanetaryTravel;

namespace Atomcraft;

public partial class EndingAsteroid : Control
{
    private Sprite2D Intact;
    private Control Broken;
    private List<EndingAsteroidPiece> BrokenPieces;
    /// <summary>
    /// Filled in Init in the same order as BrokenPieces, so Reset can put each piece back by index.
    /// </summary>
    private List<Vector2> PieceStartingPositions;
    private List<float> PieceStartingRotations;

    // Movement Vars
    private Vector2 MovementDirection;
    private float RotationSpeed;
    private float MovementSpeed;
    private float ScaleSpeed;
    private Vector2 StartingPosition;

    // Redden Vars
    private float ReddenDuration = 0f;
    /// <summary>
    /// ReddenTimer counts up toward ReddenDuration; while both are zero, Process skips reddening,
    /// which also avoids dividing by zero.
    /// </summary>
    private float ReddenTimer = 0f;

    private EndingAsteroidState State = EndingAsteroidState.Intact;
    public void SetState(EndingAsteroidState newState)
    {
        State = newState;
        switch (State)
        {
            case EndingAsteroidState.Intact:
                Intact.Show();
                Broken.Hide();
                break;
            case EndingAsteroidState.Broken:
                Intact.Hide();
                Broken.Show();
                break;
            case EndingAsteroidState.Vanished:
                Intact.Hide();
                Broken.Hide();
                break;
        }
    }

    /// <summary>
    /// Must run before any other member, since they all use the cached nodes and lists; the
    /// asteroid starts hidden and returns itself for chaining.
    /// </summary>
    public EndingAsteroid Init()
    {
        Intact = GetNode<Sprite2D>("Intact");
        Broken = GetNode<Control>("Broken");

        BrokenPieces = new List<EndingAsteroidPiece>();
        PieceStartingPositions = new List<Vector2>();
        PieceStartingRotations = new List<float>();
        // Pieces are named Sprite2D1 to Sprite2D4 and get indices 1 to 4, which
        // EndingAsteroidPiece uses to spread their directions.
        for (int i = 1; i <= 4; i++)
        {
            EndingAsteroidPiece piece = Broken.GetNode<EndingAsteroidPiece>("Sprite2D" + i);
            BrokenPieces.Add(piece.Init(i));
            PieceStartingPositions.Add(piece.Position);
            PieceStartingRotations.Add(piece.Rotation);
        }

        StartingPosition = Position;

        Hide();
        return this;
    }

    public void Reset()
    {
        // Object is shared betweeen runs of the Ending, reset it to original state
        Position = StartingPosition;
        Rotation = 0;
        Scale = Vector2.One;
        Modulate = Colors.White;
        for (int i = 0; i < BrokenPieces.Count; i++)
        {
            BrokenPieces[i].Position = PieceStartingPositions[i];
            BrokenPieces[i].Rotation = PieceStartingRotations[i];
        }
        SetState(EndingAsteroidState.Intact);
    }

    public void SetTrajectory(Vector2 movementDirection, float movementSpeed, float scaleSpeed)
    {
        // Clears the position, scale, tint, pieces and state left from an earlier run before the
        // new motion is set.
        Reset();

        RotationSpeed = (float)GD.RandRange(-1, 1);
        MovementDirection = movementDirection.Normalized();
        MovementSpeed = movementSpeed;
        ScaleSpeed = scaleSpeed;
    }

    public void SetLaserTimer(float laserStartTime, float laserEndTime, bool isFinalAsteroid)
    {
        Timer laserTimer = new Timer
        {
            WaitTime = laserStartTime,
            OneShot = true
        };
        AddChild(laserTimer);
        laserTimer.Start();

        laserTimer.Timeout += () =>
        {
            TurnRedOverTime(laserEndTime - laserStartTime);

            // Each laser takes 0.2 off the electricity bar, floored at 0; for example 0.3 becomes
            // 0.1, which meets the 0.1 threshold and shows the lightning bolt.
            float newFraction = Mathf.Max(0f, InterplanetaryTravel.EndingElectricityHUD.Fraction - 0.2f);
            InterplanetaryTravel.EndingElectricityHUD.SetFraction(newFraction);
            if (newFraction <= 0.1f)
            {
                GD.Print("Lightning bolt should start blinking now");
                InterplanetaryTravel.EndingElectricityHUD.SetLightningBoltVisible(true);
            }


            // Only the final asteroid, and only when EndingType is not its default value, is hit
            // by every friendly ship's laser in that ship's colour; otherwise the player's
            // spaceship fires one red laser.
            if (isFinalAsteroid && InterplanetaryTravel.EndingType != default)
            {
                int[] shipIndices = Game.SaveData_World.GetIndicesOfFriendlyShips();
                GD.Print("Activating lasers from friendly ships with indices: " + string.Join(", ", shipIndices));
                foreach (int index in shipIndices)
                    InterplanetaryTravel.EndingLaserOverlay.ActivateLaser(new LaserInfo
                    {
                        SourceControl = FriendlyShips.Ships[index].LaserSource,
                        TargetControl = this,
                        Color = Game.SaveData_World.GetShipLaserColor(index),
                        TimeRemaining = laserEndTime - laserStartTime
                    });
            }
            else
            {
                InterplanetaryTravel.EndingLaserOverlay.ActivateLaser(new LaserInfo
                {
                    SourceControl = InterplanetaryTravel.Spaceship.LaserSource,
                    TargetControl = this,
                    Color = Colors.Red,
                    TimeRemaining = laserEndTime - laserStartTime
                });
            }

        };
    }

    public void SetDestructionTimer(float timeBeforeDestroyed)
    {
        Timer destructionTimer = new Timer
        {
            WaitTime = timeBeforeDestroyed,
            OneShot = true
        };
        AddChild(destructionTimer);
        destructionTimer.Start();

        destructionTimer.Timeout += () =>
        {
            BreakAsteroid();
        };
    }

    public void BreakAsteroid()
    {
        SetState(EndingAsteroidState.Broken);

        // The intact asteroid stops moving
        RotationSpeed = 0;

        // The pieces each get a trajectory to move away from the center
        for (int i = 0; i < BrokenPieces.Count; i++)
        {
            // The asteroid's current rotation is the base angle, so the pieces fly out relative to
            // how the asteroid was turned when it broke, at four times its speed.
            BrokenPieces[i].SetTrajectory(Rotation, MovementSpeed * 4);
        }

        // After a few seconds they disappear
        Timer vanishTimer = new Timer
        {
            WaitTime = 6,
            OneShot = true
        };
        AddChild(vanishTimer);
        vanishTimer.Start();

        vanishTimer.Timeout += () =>
        {
            SetState(EndingAsteroidState.Vanished);
        };
    }


    public void TurnRedOverTime(float duration)
    {
        ReddenDuration = duration;
        ReddenTimer = 0f;
    }

    /// <summary>
    /// The owner calls this each frame instead of Godot's _Process, so nothing moves unless the
    /// owner drives it.
    /// </summary>
    public void Process(float delta)
    {
        // Redden the asteroid
        QueueRedraw();
        if (ReddenTimer < ReddenDuration)
        {
            ReddenTimer += delta;
            // Example: with a duration of 2 s and 1 s elapsed, progress is 0.5 and the tint is (1,
            // 0.5, 0.5), halfway from white to red.
            float reddenProgress = Mathf.Clamp(ReddenTimer / ReddenDuration, 0f, 1f);
            Modulate = new Color(1f, 1f - reddenProgress, 1f - reddenProgress, 1f);
            // When the full duration has passed, the tint snaps back to white and the outer check
            // stops further updates.
            if (reddenProgress >= 1f)
                Modulate = Colors.White;
        }

        if (State == EndingAsteroidState.Intact)
        {
            // Move and rotate
            Position += MovementDirection * MovementSpeed * delta;
            Rotation += RotationSpeed * delta;
            // Scale grows by ScaleSpeed per second on both axes, starting from 1 after Reset.
            Scale += new Vector2(ScaleSpeed, ScaleSpeed) * delta;
        }
        else if (State == EndingAsteroidState.Broken)
        {
            // Move each piece with its own trajectory
            foreach (var piece in BrokenPieces)
            {
                piece.Process(delta);
            }
        }
    }
}
