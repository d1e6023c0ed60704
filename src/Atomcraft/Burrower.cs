/*
 * Drives a drill vehicle for the local player. Each frame, Process turns the body toward the
 * mouse. While the mine button is held, it pushes the avatar forward, spins up the drill and sends
 * mine requests on a countdown that is shortened when the drill level beats the hardest nearby
 * pixel. ProjectedDrillTarget supplies the point ahead of the avatar to mine, taken from the mouse
 * or the right stick. Init must run before Process, since it looks up the child nodes.
 */
using Godot;


namespace Atomcraft;

public partial class Burrower : Node2D
{
  private AnimatedSprite2D WheelLeft;
  private AnimatedSprite2D WheelRight;
  private AnimatedSprite2D Drill;
  private Sprite2D Body;

  private bool IsDrillSpinning = false;
  /// <summary>
  /// Seconds until the next mine request; it is reset to 0.25 after each request and whenever the
  /// button is released.
  /// </summary>
  private float MiningRemainingDelay = 0.25f;

  private const int MINING_RADIUS = 8;
  private const float DRILL_LERP_RATE = 0.025f;
  private float CurrentDrillSpeed = 0;
  /// <summary>
  /// Doubles with each mining speed level, for example level 2 gives 4, and is read once when the
  /// instance is created.
  /// </summary>
  private float MaxDrillSpeed = 1f * Mathf.Pow(2f, (float)InputManager.MiningSpeedLevel);

  private static readonly Vector2 DRILL_DEFAULT_OFFSET = new(0, -12);
  /// <summary>
  /// Distances from the avatar tile position to the drill target, longer for diagonal directions.
  /// </summary>
  private static float DRILL_FORWARD_PROJECTION_FLAT = 16;
  private static float DRILL_FORWARD_PROJECTION_DIAGONAL = 24;

  public Burrower Init()
  {
    WheelLeft = GetNode<AnimatedSprite2D>("WheelLeft");
    WheelRight = GetNode<AnimatedSprite2D>("WheelRight");
    Body = GetNode<Sprite2D>("Body");
    Drill = Body.GetNode<AnimatedSprite2D>("Drill");

    return this;
  }

  public void Process(float elapsed)
  {
    // Body

    var center = GlobalPosition;
    var mousePosition = GetGlobalMousePosition();
    var lookDirection = (mousePosition - center).Normalized();
    var angleToLook = Mathf.Atan2(lookDirection.Y, lookDirection.X);
    Body.Rotation = angleToLook;

    // Drill

    var avatar = Game.LocalAvatar;
    // The stored level is offset by one, so level 0 still counts as drill level 1.
    var drillLevel = Game.LocalPlayerSaveData.UpgradeLevels[UpgradeComponentType.Drill] + 1;

    if (Input.IsActionPressed("LMB") || Input.IsActionPressed(GamepadInput.ActionRight))
    {
      Drill.Play("8");

      Audio.Stop(AudioCueTypes.DRILL_WIND_DOWN);
      Audio.Play(AudioCueTypes.DRILL_LOOP_1);

      IsDrillSpinning = true;

      var drillTarget = ProjectedDrillTarget;
      // Vector2.Zero means there is no target, which is treated as hardness 0.
      var hardnessOfHardestPixelInArea = drillTarget == Vector2.Zero
        ? 0
        : Simulation.GetHardnessOfHardestPixelInArea(Simulation.CurrentState.Field, MINING_RADIUS, drillTarget);

      // With nothing to drill, the delay drops to 0, so a request is sent this same frame.
      if (hardnessOfHardestPixelInArea == 0)
      {
        // Nothing to do;
        MiningRemainingDelay = 0;
      }
      else if (hardnessOfHardestPixelInArea <= drillLevel)
      {
        // A drill level of 4 against hardness 2 gives a multiplier of 2, so the 0.25 s delay runs
        // out in 0.125 s.
        var mul = drillLevel / (float)hardnessOfHardestPixelInArea;
        MiningRemainingDelay -= elapsed * mul;
      }
      else
      {
        // Material harder than the drill still counts down at the normal rate.
        MiningRemainingDelay -= elapsed;
      }

      if (MiningRemainingDelay <= 0)
      {
        var id = Avatars.LocalPlayerId;
        // Mines at the avatar and, when there is one, the target, so the tunnel the avatar moves
        // into is cleared.
        ClientMsg_Mine.SendMessage(avatar.TilePos, true, MINING_RADIUS, id, false, -1, Game.Tick);
        if (drillTarget != Vector2.Zero)
          ClientMsg_Mine.SendMessage(drillTarget, true, MINING_RADIUS, id, false, -1, Game.Tick);
        MiningRemainingDelay = 0.25f;
      }

      // Each frame closes 2.5% of the gap to the target speed.
      CurrentDrillSpeed = Mathf.Lerp(CurrentDrillSpeed, MaxDrillSpeed, DRILL_LERP_RATE);
      Drill.SpeedScale = CurrentDrillSpeed;

      // Moves the avatar 160 units per second toward the mouse, whether or not anything was mined.
      var thrust = 160f;
      var launchVector = new Vector2(Mathf.Cos(angleToLook), Mathf.Sin(angleToLook));
      avatar.GlobalPosition += launchVector * thrust * elapsed;
    }
    else
    {
      // Releasing the button resets the timer, so the next press waits the full 0.25 s.
      MiningRemainingDelay = 0.25f;

      avatar.DrillAnim.Position = DRILL_DEFAULT_OFFSET;
      avatar.DrillAnim.Play(Strings.GetNumberString(drillLevel));

      CurrentDrillSpeed = Mathf.Lerp(CurrentDrillSpeed, 0, DRILL_LERP_RATE);
      avatar.DrillAnim.SpeedScale = CurrentDrillSpeed;
    }
  }

  /// <summary>
  /// Returns Vector2.Zero when there is no local avatar or no stick direction, and callers read
  /// that as "no target". Precision mode snaps to eight directions, projecting 24 on diagonals and
  /// 16 otherwise.
  /// </summary>
  public static Vector2 ProjectedDrillTarget
  {
    get
    {
      if (Avatars.LocalAvatar == null)
        return Vector2.Zero;

      var toMouse = Game.World.GetGlobalMousePosition() - Avatars.LocalAvatar.GlobalPosition;
      if (InputManager.Device == InputDevice.MouseAndKeyboard)
      {
        if (InputManager.Precision)
        {
          var eightWayDirection = Utils.GetEightWayDirection(toMouse);
          var direction = Utils.ToNormalizedVector2(eightWayDirection);
          var projectionMagnitude = Utils.IsDiagonal(eightWayDirection)
            ? DRILL_FORWARD_PROJECTION_DIAGONAL
            : DRILL_FORWARD_PROJECTION_FLAT;
          return Avatars.LocalAvatar.TilePos + direction * projectionMagnitude;
        }
        else
        {
          var normalized = toMouse.Normalized();
          return Avatars.LocalAvatar.TilePos + normalized * DRILL_FORWARD_PROJECTION_FLAT;
        }
      }
      else if (InputManager.Device == InputDevice.Gamepad)
      {
        var x = Input.GetAxis(GamepadInput.JoypadRightXNegative, GamepadInput.JoypadRightXPositive);
        var y = Input.GetAxis(GamepadInput.JoypadRightYNegative, GamepadInput.JoypadRightYPositive);

        // Applies a 0.1 dead zone to each axis separately.
        if (Mathf.Abs(x) < 0.1f)
          x = 0;

        if (Mathf.Abs(y) < 0.1f)
          y = 0;

        // With both axes inside the dead zone, control falls through to Vector2.Zero.
        if (x != 0 || y != 0)
        {
          var dir = new Vector2(x, -y);
          var normalized = dir.Normalized();
          return Avatars.LocalAvatar.TilePos + normalized * DRILL_FORWARD_PROJECTION_FLAT;
        }

      }

      return Vector2.Zero;
    }
  }
}
