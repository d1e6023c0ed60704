/*
 * Moves and spins one shard of a broken ending asteroid; EndingAsteroid sets its trajectory once
 * and then calls Process each frame.
 */
using Godot;

namespace Atomcraft;

public partial class EndingAsteroidPiece : Sprite2D
{
    private int PieceIndex;
    private Vector2 MovementDirection;
    private float RotationSpeed;
    private float MovementSpeed;

    public EndingAsteroidPiece Init(int pieceIndex)
    {
        this.PieceIndex = pieceIndex;

        return this;
    }

    public void SetTrajectory(float baseRotation, float movementSpeed)
    {
        // Indices 1 to 4 add quarter turns, so the four pieces fly off in directions 90 degrees
        // apart.
        float angle = baseRotation + Mathf.Pi / 2 * PieceIndex;

        RotationSpeed = (float)GD.RandRange(-1, 1);
        MovementDirection = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)).Normalized();
        MovementSpeed = movementSpeed;
    }

    public void Process(float delta)
    {
        Position += MovementDirection * MovementSpeed * delta;
        Rotation += RotationSpeed * delta;
    }
}
