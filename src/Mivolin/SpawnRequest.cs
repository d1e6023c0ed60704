using Godot;

namespace Atomcraft;

public struct SpawnRequest
{
    public Vector2 GlobalPosition; // Requested spawn position in global pixel coordinates.
    public string ActorTypeName; // Name of the Actor type to be spawned.
    public bool PreserveExistence; // If true, the actor will not be despawned when off screen.

    /// <summary>
    /// PreserveExistence defaults to false, so actors from this constructor may be despawned off
    /// screen.
    /// </summary>
    public SpawnRequest(Vector2 globalPosition, string actorTypeName, bool preserveExistence = false)
    {
        GlobalPosition = globalPosition;
        ActorTypeName = actorTypeName;
        PreserveExistence = preserveExistence;
    }

    public override string ToString()
    {
        // Dividing by 8 shows the position in tile units, assuming 8-pixel tiles; a position of
        // (80, 16) prints as (10, 2).
        return $"SpawnRequest: {ActorTypeName} at {GlobalPosition / 8f}, PreserveExistence: {PreserveExistence}";
    }
}
