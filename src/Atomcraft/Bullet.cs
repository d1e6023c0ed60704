/*
 * Flies a projectile under gravity set by its material until its next step would land in an
 * occupied cell or leave the boundaries. It then turns back into a simulation element at its
 * current tile and removes itself. Init must run before the first frame, because it fetches the
 * sprite and sets the gravity.
 */
using Godot;


namespace Atomcraft;

public partial class Bullet : Node2D
{
  private Sprite2D Sprite2D;

  private Vector2 SpawnGlobalPosition;
  private Vector2 Velocity;
  private short MaterialTypeId;
  private Vector2 Gravity;

  /// <summary>
  /// Lightens dark material colors by 0.3 so the sprite stays visible.
  /// </summary>
  public void Init(Vector2 globalPosition, Vector2 velocity, short materialTypeId)
  {
    Sprite2D = GetNode<Sprite2D>("Sprite2D");

    GlobalPosition = globalPosition;
    SpawnGlobalPosition = globalPosition;
    Velocity = velocity;
    MaterialTypeId = materialTypeId;

    var material = Utils.ToMaterial(materialTypeId);
    var color = material.Color;
    Gravity = new Vector2(0, material.BulletGravity);

    if (Utils.IsDark(color))
    {
      color = Utils.Lighten(color, 0.3f);
    }

    Sprite2D.Modulate = color;
  }

  /// <summary>
  /// Only the host submits the Add command, stamped with the current tick, while every instance
  /// frees its own node.
  /// </summary>
  void ReenterSimulation(Vector2I tilePos)
  {
    // If we are the host, then we will broacast addition to all clients
    if (Game.IsLocalHost)
    {
      Simulation.ReceiveSimInput(new SimInput { Command = SimCommand.Add, X = tilePos.X, Y = tilePos.Y, MaterialTypeId = MaterialTypeId, Tick = Game.Tick });
    }

    QueueFree();
  }

  public override void _Process(double delta)
  {
    float elapsed = (float)delta;
    // Checks one step ahead, so the bullet settles in the last free tile instead of entering a
    // filled one.
    var predictedTilePos = Utils.GlobalToTileposI(GlobalPosition + Velocity * elapsed);

    var predictedSimElement = Simulation.CurrentState.Field.Get(predictedTilePos.X, predictedTilePos.Y);

    var isOutOfBounds = Boundaries.IsOutOfBounds(predictedTilePos);
    // A value other than -1 is treated as an occupied cell.
    if (predictedSimElement != -1 || isOutOfBounds)
    {
      var currentTilePos = Utils.GlobalToTileposI(GlobalPosition);
      ReenterSimulation(currentTilePos);
    }
    else
    {
      Position += Velocity * elapsed;
      // Gravity is applied after moving, so the first frame travels at the initial velocity.
      Velocity += Gravity * elapsed;
    }
  }
}
