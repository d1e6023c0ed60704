/*
 * Turns each frame's Godot input actions into local state changes and network messages for the
 * local player. Process is the per-frame entry point. It stops early during cinematics, control
 * rebinding, open file dialogs, non-gameplay pages, death, editor mode and spaceship flight, and
 * otherwise handles UI shortcuts, cursor tracking through UpdateCursorPosition, toolbar and
 * inventory scrolling, and a long dispatch on the current tool's name that sends mining, building,
 * prying, firing and programming messages. The Hammer, Crowbar, Wrench and Blueprint branches
 * share the LineStartPos/LineEndPos drag state, and SuppressUntilMouseReleased keeps one held
 * button from issuing a second command. The paired IsActionPressed helpers switch Device as a side
 * effect, and Process compares Device with its value at the start of the frame to fire
 * OnInputDeviceChanged.
 */
namespace Atomcraft;

using Godot;

using System;
using System.Collections.Generic;
using System.Linq;

public static class InputManager
{
    /// <summary>
    /// Fraction of the remaining gap that Mathf.Lerp closes on each call for the drill, teledrill
    /// and blender gun animation speeds. For example, ramping from 0 toward a maximum of 2 gives
    /// 0.05 after the first frame and about 0.0988 after the second. The ramp runs once per frame
    /// and does not use elapsed, so its real-time length depends on the frame rate.
    /// </summary>
    private const float DRILL_LERP_RATE = 0.025f;
    private const float DURATION_TO_SCALE_UP_MATERIAL_DROP_RATE = 1.0f;
    /// <summary>
    /// Brush sizes are clamped to 0..MAX_BRUSH_SIZE-1, which is 0..7. Laser width instead uses
    /// 1..MAX_LASER_WIDTH, which is 1..8.
    /// </summary>
    private const int MAX_BRUSH_SIZE = 8;
    private const int MAX_LASER_WIDTH = 8;
    /// <summary>
    /// Seconds between drill mine messages at mining speed level 1. MiningDelay divides it by the
    /// level, so level 2 gives 0.125 s and level 4 gives 0.0625 s.
    /// </summary>
    public const float BASE_MINING_DELAY = 0.25f;
    /// <summary>
    /// Input-map action names for the precision and specific-material modifiers.
    /// UpdateCursorPosition reads them into Precision and Specific each frame, and Process reads
    /// them again directly.
    /// </summary>
    private const string PRECISION = "KB_Precision";
    private const string SPECIFIC = "KB_Specific";
    /// <summary>
    /// Each right-stick axis whose absolute value is below this is zeroed separately, both for
    /// gamepad cursor movement and for the projected drill target. An input of (0.05, 0.6)
    /// therefore becomes (0, 0.6).
    /// </summary>
    public const float GAMEPAD_DEADZONE = 0.1f;
    /// <summary>
    /// Seconds of continuous stick deflection that map to sample position 1 on the cursor velocity
    /// curve. Past this time the sample position keeps growing above 1.
    /// </summary>
    private const float GAMEPAD_CURSOR_FULL_ACCELERATION_TIME = 1.0f;

    /// <summary>
    /// The most recently opened file dialog. Process returns right after its hot-reload and
    /// mouse-release handling while this is non-null, so input stays blocked until whatever handles
    /// the dialog closing sets it back to null.
    /// </summary>
    public static FileDialog CurrentDialog;

    /// <summary>
    /// Returns -1 when the local player has no simulation snapshot. Otherwise it returns the raw
    /// field value at the mouse tile, and callers elsewhere also treat -1 and -2 as values with no
    /// material.
    /// </summary>
    public static short HoveredMaterialTypeId
    {
        get
        {
            if (!Simulation.CurrentState.GetPlayerSnapshot(Avatars.LocalPlayerId, out var snap))
            {
                return -1;
            }

            var tilePos = Utils.GetTileMousePosition();
            return Simulation.CurrentState.Field.Get(tilePos);
        }
    }

    /// <summary>
    /// Material latched on the frame KB_Specific is first pressed, and reset to -1 on every frame
    /// the action is not held. Hand and drill grabs and mines pass it along when the specific
    /// modifier is active.
    /// </summary>
    public static short SpecificMaterialTypeId
    {
        get;
        private set;
    }

    /// <summary>
    /// Recomputed in UpdateCursorPosition: true only while KB_Specific and the Alt key are both
    /// held. The Hand tool passes it to grab messages.
    /// </summary>
    public static bool InvertSpecificMaterialTypeId
    {
        get;
        private set;
    }

    public static void IncreaseHandBrushSize()
    {
        // Steps the hand brush up by one and stops at 7 (MAX_BRUSH_SIZE - 1), so a size already at
        // 7 stays 7.
        Game.LocalPlayerSaveData.HandBrushSize = Math.Min(MAX_BRUSH_SIZE - 1, Game.LocalPlayerSaveData.HandBrushSize + 1);
    }

    public static void DecreaseHandBrushSize()
    {
        // Steps the hand brush down by one and stops at 0.
        Game.LocalPlayerSaveData.HandBrushSize = Math.Max(0, Game.LocalPlayerSaveData.HandBrushSize - 1);
    }

    public static void IncreaseBlenderBrushSize()
    {
        // Same clamping as the hand brush: the blender brush size stays within 0..7.
        Game.LocalPlayerSaveData.BlenderBrushSize = Math.Min(MAX_BRUSH_SIZE - 1, Game.LocalPlayerSaveData.BlenderBrushSize + 1);
    }

    public static void DecreaseBlenderBrushSize()
    {
        Game.LocalPlayerSaveData.BlenderBrushSize = Math.Max(0, Game.LocalPlayerSaveData.BlenderBrushSize - 1);
    }

    public static void IncreaseLaserWidthSize()
    {
        // The laser width stops at MAX_LASER_WIDTH (8).
        Game.LocalPlayerSaveData.LaserWidth = Math.Min(MAX_LASER_WIDTH, Game.LocalPlayerSaveData.LaserWidth + 1);
    }

    public static void DecreaseLaserWidthSize()
    {
        // The laser width floor is 1 rather than 0.
        Game.LocalPlayerSaveData.LaserWidth = Math.Max(1, Game.LocalPlayerSaveData.LaserWidth - 1);
    }

    public static void IncreaseLaserColor()
    {
        // The LaserStrength upgrade level is the number of selectable colors, so valid colors are
        // 0..max-1.
        var max = Utils.GetUpgradeLevelOrDefault("LaserStrength", 0);
        // Wraps first at LASER_COLOR_COUNT and then again at the upgrade limit. For example, with
        // max 3 and color 2, next becomes 3, which the check below turns into 0. With max 0 the
        // result is always 0.
        var next = (Game.LocalPlayerSaveData.LaserColor + 1) % Consts.LASER_COLOR_COUNT;
        if (next >= max)
        {
            next = 0;
        }
        Game.LocalPlayerSaveData.LaserColor = next;
    }

    public static void DecreaseLaserColor()
    {
        var max = Utils.GetUpgradeLevelOrDefault("LaserStrength", 0);
        // Steps down one color, and a step below 0 wraps to the highest color the upgrade allows.
        // For example, with max 3 and color 0 the result is 2.
        var next = Game.LocalPlayerSaveData.LaserColor - 1;
        if (next < 0)
        {
            next = max - 1;
        }
        Game.LocalPlayerSaveData.LaserColor = next;
    }

    /// <summary>
    /// Set after a line, rectangle or blueprint drag is committed, so the LMB press that finished
    /// the drag cannot immediately start or commit another one. Process clears it on any frame LMB
    /// is not held, and also whenever the current tool is not one of the drag tools.
    /// </summary>
    private static bool SuppressUntilMouseReleased;

    public static bool IsDrawingLine
    {
        // StartDrawingLine and StopDrawingLine always set LineStartPos and LineEndPos together, so
        // checking the start point alone is enough.
        get => LineStartPos != null;
    }

    public static Vector2? LineStartPos
    {
        get;
        private set;
    } = null;

    public static Vector2? LineEndPos
    {
        get;
        private set;
    } = null;

    /// <summary>
    /// Both ends start at the same tile, so a drag that is committed without moving covers exactly
    /// one tile.
    /// </summary>
    public static void StartDrawingLine(Vector2 pos)
    {
        LineStartPos = pos;
        LineEndPos = pos;
    }

    public static void StopDrawingLine()
    {
        LineStartPos = null;
        LineEndPos = null;
    }

    public static void UpdateDrawingLine(Vector2 end)
    {
        LineEndPos = end;
    }

    /// <summary>
    /// Returns the inclusive tile count along the longer axis together with the raw spans, or all
    /// zeros when no drag is active. For example, (10,10) to (20,15) gives width 10, height 5 and
    /// Dominant 11.
    /// </summary>
    public static (int Dominant, int Width, int Height) GetDrawingLineLengthAndSpan()
    {
        if (LineStartPos is null || LineEndPos is null)
        {
            return (0, 0, 0);
        }

        var width = (int)Mathf.Abs(LineEndPos.Value.X - LineStartPos.Value.X);
        var height = (int)Mathf.Abs(LineEndPos.Value.Y - LineStartPos.Value.Y);
        return (Mathf.Max(width, height) + 1, width, height);
    }

    /// <summary>
    /// Only the plain Hammer can draw ovals; the Morph Hammer is absent from this check, unlike
    /// IsDrawingRectangle below.
    /// </summary>
    public static bool IsDrawingOval
    {
        get
        {
            if (!IsDrawingLine)
            {
                return false;
            }

            if (ToolbarHUD.CurrentToolType.Name == "Hammer")
            {
                return Utils.IsOval(Game.LocalPlayerSaveData.HammerShape);
            }

            return false;
        }
    }

    /// <summary>
    /// Each tool family has its own source for the rectangle choice. Both hammers decode
    /// HammerShape, the crowbars and the wrench use their bool shape settings directly, and every
    /// other tool reports false.
    /// </summary>
    public static bool IsDrawingRectangle
    {
        get
        {
            if (!IsDrawingLine)
            {
                return false;
            }

            if (ToolbarHUD.CurrentToolType.Name is "Hammer" or "Morph Hammer")
            {
                return Utils.IsRectangle(Game.LocalPlayerSaveData.HammerShape);
            }

            if (ToolbarHUD.CurrentToolType.Name is "Crowbar" or "Mega Crowbar")
            {
                return Game.LocalPlayerSaveData.CrowbarShape;
            }

            if (ToolbarHUD.CurrentToolType.Name is "Wrench")
            {
                return Game.LocalPlayerSaveData.WrenchShape;
            }

            return false;
        }
    }

    /// <summary>
    /// Gets the width and height of the bounding box spanned by the current drawing line.
    /// Example: If LineStartPos = (10, 10) and LineEndPos = (20, 15), then the method will return (11, 6).
    /// </summary>
    public static Vector2I GetDrawingRectangleDimensions()
    {
        if (LineStartPos is null || LineEndPos is null)
        {
            return Vector2I.Zero;
        }

        // Subtracting two nullable vectors gives a nullable result; the null guard above
        // guarantees it has a value.
        var dims = LineEndPos - LineStartPos;
        return new((int)Mathf.Abs(dims.Value.X) + 1, (int)Mathf.Abs(dims.Value.Y) + 1);
    }

    /// <summary>
    /// Local toggle flags for worn equipment. Each setter and toggle calls ToggleableTools.Refresh
    /// so the toolbar shows the new state.
    /// </summary>
    public static bool IsFlashlightOn { get; private set; } = false;
    public static bool IsCompassOn { get; private set; } = false;
    public static bool IsRadiationResistOn { get; private set; } = false;

    /// <summary>
    /// Sets the flashlight to an explicit state instead of flipping it.
    /// </summary>
    public static void SetFlashlightOn(bool on)
    {
        IsFlashlightOn = on;
        ToggleableTools.Refresh();
    }

    public static void SetCompassOn(bool on)
    {
        IsCompassOn = on;
        ToggleableTools.Refresh();
    }

    public static void ToggleFlashlight()
    {
        IsFlashlightOn = !IsFlashlightOn;
        ToggleableTools.Refresh();
    }

    public static void ToggleCompass()
    {
        IsCompassOn = !IsCompassOn;
        ToggleableTools.Refresh();
    }

    public static void ToggleHelmet()
    {
        // The avatar flips its helmet before the message is built, so the message carries the new
        // IsHelmetOn value. Swapping these two lines would send the old state.
        Game.LocalAvatar.ToggleHelmet();
        ClientMsg_Helmet.SendMessage(Avatars.LocalPlayerId, Game.LocalAvatar.IsHelmetOn, Game.Tick);
        ToggleableTools.Refresh();
    }

    public static void ToggleJetpack()
    {
        Game.LocalAvatar.ToggleJetpackMode();
        ToggleableTools.Refresh();
    }

    public static void ToggleRadSuit()
    {
        // This class holds the rad-suit flag and pushes it to the avatar. The avatar does not
        // report it back.
        IsRadiationResistOn = !IsRadiationResistOn;
        Game.LocalAvatar.SetWearingRadSuit(IsRadiationResistOn);
        ToggleableTools.Refresh();
    }

    public static void ToggleVisionMode()
    {
        Gameplay.ToggleVisionMode();
        ToggleableTools.Refresh();
    }

    public static int LaserStrength
    {
        // Returns 0 when the LaserStrength upgrade is absent. IncreaseLaserColor and
        // DecreaseLaserColor use the same value as their color count.
        get => Utils.GetUpgradeLevelOrDefault("LaserStrength", 0);
    }

    public static int MiningSpeedLevel
    {
        // Kept at 1 or more so MiningDelay never divides by zero. For example, DrillSpeed 3 gives
        // a mining delay of 0.25 / 3, about 0.083 s.
        get => Mathf.Max(1, Utils.GetUpgradeLevelOrDefault("DrillSpeed", 1));
    }

    public static float MiningDelay
    {
        get => BASE_MINING_DELAY / MiningSpeedLevel;
    }

    /// <summary>
    /// Starts as mouse and keyboard and only changes through SetDevice, which the paired action
    /// helpers call whenever an action matches.
    /// </summary>
    public static InputDevice Device
    {
        get;
        private set;
    } = InputDevice.MouseAndKeyboard;

    /// <summary>
    /// Screen-space cursor that the right stick moves in gamepad mode. Every change is mirrored to
    /// the OS pointer with Input.WarpMouse, so mouse-based lookups see it.
    /// </summary>
    public static Vector2 CursorPosition
    {
        get;
        private set;
    }

    /// <summary>
    /// Radius values handed to ClientMsg_Mine. The round radius is used normally. In precision mode
    /// the square radius is used, or the diagonal square radius when the aim is diagonal.
    /// </summary>
    public static int MINING_RADIUS_ROUND = 6;
    public static int MINING_RADIUS_SQUARE = 4;
    public static int MINING_RADIUS_SQUARE_DIAGONAL = 5;
    /// <summary>
    /// Countdown in seconds until the drill sends its next pair of mine messages. Hardness scaling
    /// speeds it up, and it resets to MiningDelay after each send or whenever the drill button is
    /// not held.
    /// </summary>
    public static float MiningRemainingDelay = 0.25f;

    /// <summary>
    /// Converts the avatar's world position to screen space: offset from the camera, multiplied by
    /// zoom, plus half the viewport size. For example, an avatar 50 px right of the camera at zoom
    /// 2 in a 1280x720 viewport lands at (740, 360).
    /// </summary>
    public static Vector2 GetAvatarScreenPosition()
    {
        if (Avatars.LocalAvatar is null)
        {
            return Vector2.Zero;
        }

        var avatarScreenPos = (Avatars.LocalAvatar.GlobalPosition - Client.FollowCam.GlobalPosition) * Client.FollowCam.Zoom + Game.CanvasLayer.GetViewport().GetVisibleRect().Size * .5f;
        return avatarScreenPos;
    }

    /// <summary>
    /// Same world-to-screen transform as GetAvatarScreenPosition, applied to the global mouse
    /// position. It returns zero when there is no local avatar.
    /// </summary>
    public static Vector2 GetMouseScreenPosition()
    {
        if (Avatars.LocalAvatar is null)
        {
            return Vector2.Zero;
        }

        var mouseScreenPos = (Game.World.GetGlobalMousePosition() - Client.FollowCam.GlobalPosition) * Client.FollowCam.Zoom + Game.CanvasLayer.GetViewport().GetVisibleRect().Size * .5f;
        return mouseScreenPos;
    }

    public static void ResetCursorPosition()
    {
        // Only gamepad mode owns a virtual cursor, so mouse users keep their pointer where it is.
        if (Device != InputDevice.Gamepad)
        {
            return;
        }

        // Recenters the virtual cursor on the avatar and warps the OS pointer to match.
        CursorPosition = GetAvatarScreenPosition();
        Input.WarpMouse(CursorPosition);
    }

    public static bool UsingGamepad => Device == InputDevice.Gamepad;

    /// <summary>
    /// Precision, Specific and RMBHeld are cleared and then re-read from the action state on every
    /// UpdateCursorPosition call, so they describe the current frame only.
    /// </summary>
    public static bool Precision
    {
        get;
        private set;
    } = false;

    public static bool Specific
    {
        get;
        private set;
    } = false;

    public static bool RMBHeld
    {
        get;
        private set;
    } = false;

    /// <summary>
    /// RMBHeldDuration counts seconds of continuous RMB hold and returns to 0 on release.
    /// GamepadCursorMovementTime counts seconds the right stick has stayed outside the dead zone
    /// and drives cursor acceleration.
    /// </summary>
    private static float RMBHeldDuration = 0.0f;
    private static float GamepadCursorMovementTime = 0.0f;

    /// <summary>
    /// Called once per frame by Process, after the Start/Back/Escape shortcuts and before the
    /// gameplay-page check, so it also runs in menus. It refreshes the modifier flags, latches or
    /// clears the specific material, adjusts cursor bulk size, moves the gamepad cursor, and
    /// broadcasts the cursor only when a modifier edge or bulk change happened.
    /// </summary>
    public static void UpdateCursorPosition(float elapsed)
    {
        var refreshCursors = false;
        // All three flags reset first, so releasing a modifier takes effect on the same frame
        // instead of leaving a stale true.
        Precision = false;
        Specific = false;
        RMBHeld = false;

        if (Input.IsActionPressed(PRECISION))
        {
            Precision = true;
        }

        if (Input.IsActionPressed(SPECIFIC))
        {
            Specific = true;
        }

        if (Input.IsActionPressed("RMB"))
        {
            RMBHeld = true;
        }

        // Accumulates while held. Any frame without RMB sets the count back to zero.
        if (RMBHeld)
        {
            RMBHeldDuration += elapsed;
        }
        else
        {
            RMBHeldDuration = 0.0f;
        }

        InvertSpecificMaterialTypeId = false;
        if (Input.IsActionPressed(SPECIFIC))
        {
            // Alt combined with the specific modifier inverts which material the specific grab
            // targets.
            InvertSpecificMaterialTypeId = Input.IsKeyPressed(Key.Alt);
        }

        // Latches only on the press frame. Moving the cursor while still holding does not change
        // the chosen material. When HoveredMaterialTypeId is -1, because there is no snapshot or
        // the tile is empty, the selected inventory material is used instead.
        if (Input.IsActionJustPressed(SPECIFIC))
        {
            if (HoveredMaterialTypeId != -1)
            {
                SpecificMaterialTypeId = HoveredMaterialTypeId;
            }
            else
            {
                SpecificMaterialTypeId = Game.Inventory.CurrentMaterialTypeId;
            }
        }

        // Clearing to -1 on every frame the modifier is up makes the next press latch a fresh
        // material.
        if (!Input.IsActionPressed(SPECIFIC))
        {
            SpecificMaterialTypeId = -1;
        }

        // Only the press and release edges of a modifier trigger a broadcast; holding it does not
        // resend every frame.
        if (Input.IsActionJustPressed(PRECISION) || Input.IsActionJustReleased(PRECISION))
        {
            refreshCursors = true;
        }

        if (Input.IsActionJustPressed(SPECIFIC) || Input.IsActionJustReleased(SPECIFIC))
        {
            refreshCursors = true;
        }

        // The else-if means only one bulk change can happen per frame. Process also reacts to
        // these same actions later to step the current tool's HUD setting.
        if (Input.IsActionJustPressed("IncreaseBulkSize"))
        {
            Cursors.Local.IncreaseBulkSize();
            Cursors.MarkLocalCursorChanged();
            refreshCursors = true;
        }
        else if (Input.IsActionJustPressed("DecreaseBulkSize"))
        {
            Cursors.Local.DecreaseBulkSize();
            Cursors.MarkLocalCursorChanged();
            refreshCursors = true;
        }

        // The gamepad cursor moves at factor 2 while a precision or specific modifier is held, and
        // at factor 15 otherwise.
        float cursorSpeedModifier = Precision || Specific ? 2 : 15;

        if (Device == InputDevice.Gamepad)
        {
            var x = Input.GetAxis("JoypadRightXNegative", "JoypadRightXPositive");
            var y = Input.GetAxis("JoypadRightYNegative", "JoypadRightYPositive");

            if (Mathf.Abs(x) < GAMEPAD_DEADZONE)
            {
                x = 0;
            }

            if (Mathf.Abs(y) < GAMEPAD_DEADZONE)
            {
                y = 0;
            }

            if (x != 0 || y != 0)
            {
                // Y is negated before the vector is normalized, so only the stick's direction
                // matters and its deflection amount does not.
                var input = new Vector2(x, -y);
                var dir = input.Normalized();
                // The virtual cursor moves freely when the tool targets a position, when any
                // window is open, or on the spaceship inventory page. Speed is dir × modifier ×
                // curve sample × 75 × elapsed. For example, 15 × 1 × 75 / 60 gives 18.75 pixels
                // per frame at 60 fps.
                if (ToolbarHUD.CurrentToolType.TargetingType == ToolTargetingType.Position || Gameplay.WindowIsOpen || UI.CurrentPageId == PageId.SpaceshipInventory)
                {
                    var accelT = GamepadCursorMovementTime / GAMEPAD_CURSOR_FULL_ACCELERATION_TIME;
                    var speedMod = Curves.CursorVelocity.Sample(accelT);
                    CursorPosition += dir * cursorSpeedModifier * speedMod * 75.0f * elapsed;
                    Input.WarpMouse(CursorPosition);
                }
                else if (ToolbarHUD.CurrentToolType.TargetingType == ToolTargetingType.Position)
                {
                    var avatarScreenPos = GetAvatarScreenPosition();
                    CursorPosition = Game.CanvasLayer.GetViewport().GetScreenTransform() * avatarScreenPos + dir * 64;
                    Input.WarpMouse(CursorPosition);
                }

                // Deflection time grows while the stick is out of the dead zone. Centering the
                // stick resets it, so acceleration starts over on the next move.
                GamepadCursorMovementTime += elapsed;
            }
            else
            {
                GamepadCursorMovementTime = 0.0f;
            }
        }

        if (refreshCursors)
        {
            OnUpdateCursorPosition();
        }
    }

    /// <summary>
    /// Shares the local cursor settings (precision or bulk state, tile, hovered material, specific
    /// flag, bulk size, tick) with other players. A logged-in client sends them to the server and
    /// returns. An online host broadcasts them to clients under its own player id. In any other
    /// mode nothing is sent. Process also calls this whenever the mouse tile changes.
    /// </summary>
    public static void OnUpdateCursorPosition()
    {
        if (!Game.InSession)
        {
            return;
        }

        var cursor = Cursors.Local;
        if (cursor is null)
        {
            return;
        }

        if (Game.IsLoggedInClient)
        {
            var tilePos = Utils.GetTileMousePosition();
            var hoveredMaterialIndex = Simulation.CurrentState.Field.Get(tilePos);
            ClientMsg_Cursor.SendMessage(new CustomMouseCursorSettings()
            {
                State = cursor.IsPrecision ? CustomMouseCursorState.Precision : CustomMouseCursorState.Bulk,
                TilePos = tilePos,
                HoveredMaterialIndex = hoveredMaterialIndex,
                IsSpecific = cursor.IsSpecific,
                BulkSize = cursor.BulkSize,
                Tick = Game.Tick,
            });
            return;
        }

        if (Game.IsOnlineHost)
        {
            var tilePos = Utils.GetTileMousePosition();
            var hoveredMaterialIndex = Simulation.CurrentState.Field.Get(tilePos);
            ServerMsg_Cursor.SendMessageToClients(Players.LocalPlayerId, new CustomMouseCursorSettings()
            {
                State = cursor.IsPrecision ? CustomMouseCursorState.Precision : CustomMouseCursorState.Bulk,
                TilePos = tilePos,
                HoveredMaterialIndex = hoveredMaterialIndex,
                IsSpecific = cursor.IsSpecific,
                BulkSize = cursor.BulkSize,
                Tick = Game.Tick,
            });
        }
    }

    /// <summary>
    /// Bulk size of the local cursor, or 1 when no local cursor exists. Several tools use it for
    /// their KB_Put messages.
    /// </summary>
    private static int BulkSize
    {
        get
        {
            if (Cursors.Local is null)
            {
                return 1;
            }

            return Cursors.Local.BulkSize;
        }
    }

    /// <summary>
    /// Water balloon charge. It starts at 100 and grows by 5 per frame while the button is held, so
    /// 60 held frames give 100 + 300 = 400. It returns to 100 after a throw or whenever another
    /// tool is selected.
    /// </summary>
    private const int WATER_BALLOON_BASE_AMOUNT = 100;
    private const int WATER_BALLOON_AMOUNT_PER_FRAME = 5;
    private static int WaterBalloonAmount = WATER_BALLOON_BASE_AMOUNT;

    /// <summary>
    /// Blender gun animation speed state. CurrentBlenderGunSpeed is lerped toward
    /// MaxBlenderGunSpeed (1) while firing and back toward 0 otherwise. IsBlenderGunSpinning makes
    /// the start and stop sounds play once per transition.
    /// </summary>
    private static float CurrentBlenderGunSpeed = 0;
    private static float MaxBlenderGunSpeed = 1;
    private static bool IsBlenderGunSpinning = false;

    private static void RefreshWaterBalloonSize()
    {
        // The sprite size comes from the current charge amount, so it must be called after every
        // change to WaterBalloonAmount.
        var raw = WaterBalloon.GetSpriteSizeBasedOnAmount(WaterBalloonAmount);
        var displayed = raw;
        Avatars.LocalAvatar.WaterBalloon.SetSize(displayed);
    }

    /// <summary>
    /// Mouse tile seen on the previous Process call. A different tile triggers
    /// OnUpdateCursorPosition. It starts at (-1,-1), so the first frame normally sends once.
    /// </summary>
    private static Vector2 LastTilePos = new Vector2(-1, -1);

    /// <summary>
    /// Local offsets of the drill animation node. It moves from -12 to -22 on Y while drilling and
    /// back when released.
    /// </summary>
    private static readonly Vector2 DRILL_DEFAULT_OFFSET = new(0, -12);
    private static readonly Vector2 DRILL_FORWARD_OFFSET = new(0, -22);
    private static float CurrentDrillSpeed = 0;
    /// <summary>
    /// Computed once, when the class is first initialized, as 2^MiningSpeedLevel at that time.
    /// Level 1 gives 2 and level 3 gives 8.
    /// </summary>
    private static float MaxDrillSpeed = 1 * Mathf.Pow(2, MiningSpeedLevel);
    /// <summary>
    /// How far ahead of the avatar's tile the drill target is projected. Diagonal precision aiming
    /// uses the larger value.
    /// </summary>
    private static float DRILL_FORWARD_PROJECTION_FLAT = 4.0f; // pixels
    private static float DRILL_FORWARD_PROJECTION_DIAGONAL = 6.0f; // pixels
    /// <summary>
    /// Tracks whether the drill loop is running, so the wind-down sound plays once when drilling
    /// stops instead of every idle frame.
    /// </summary>
    private static bool IsDrillSpinning = false;

    /// <summary>
    /// Point ahead of the avatar that the Drill mines in addition to the avatar's own tile. With
    /// the mouse, precision snaps the aim to eight directions and projects 4 (straight) or 6
    /// (diagonal). Without precision it projects 4 along the raw mouse direction. With a gamepad
    /// the right stick gives the direction. Vector2.Zero is returned when nothing points anywhere,
    /// and the drill branch treats it as "no target".
    /// </summary>
    public static Vector2 ProjectedDrillTarget
    {
        get
        {
            if (Avatars.LocalAvatar is null)
            {
                return Vector2.Zero;
            }

            var vec = Game.World.GetGlobalMousePosition() - Avatars.LocalAvatar.GlobalPosition;
            if (Device == InputDevice.MouseAndKeyboard)
            {
                if (Precision)
                {
                    var dir = Utils.GetEightWayDirection(vec);
                    var nvec = Utils.ToNormalizedVector2(dir);
                    var projectionDist = Utils.IsDiagonal(dir) ? DRILL_FORWARD_PROJECTION_DIAGONAL : DRILL_FORWARD_PROJECTION_FLAT;

                    return Avatars.LocalAvatar.TilePos + nvec * projectionDist;
                }
                else
                {
                    var nvec = vec.Normalized();
                    return Avatars.LocalAvatar.TilePos + nvec * DRILL_FORWARD_PROJECTION_FLAT;
                }
            }
            else if (Device == InputDevice.Gamepad)
            {
                var x = Input.GetAxis("JoypadRightXNegative", "JoypadRightXPositive");
                var y = Input.GetAxis("JoypadRightYNegative", "JoypadRightYPositive");

                if (Mathf.Abs(x) < GAMEPAD_DEADZONE)
                {
                    x = 0;
                }

                if (Mathf.Abs(y) < GAMEPAD_DEADZONE)
                {
                    y = 0;
                }

                // A centered stick yields no forward target, so the drill then mines only under
                // the avatar.
                if (x != 0 || y != 0)
                {
                    var input = new Vector2(x, -y);
                    var dir = input.Normalized();
                    var projectionDist = DRILL_FORWARD_PROJECTION_FLAT;

                    return Avatars.LocalAvatar.TilePos + dir * projectionDist;
                }
            }

            return Vector2.Zero;
        }
    }

    /// <summary>
    /// The Firestarter always projects 8 along the raw mouse direction, with no eight-way snapping
    /// and no gamepad stick handling.
    /// </summary>
    public static Vector2 ProjectedFirestarterTarget
    {
        get
        {
            if (Avatars.LocalAvatar is null)
            {
                return Vector2.Zero;
            }

            var vec = Game.World.GetGlobalMousePosition() - Avatars.LocalAvatar.GlobalPosition;
            var nvec = vec.Normalized();
            var projectionDist = 8.0f;

            return Avatars.LocalAvatar.TilePos + nvec * projectionDist;
        }
    }

    /// <summary>
    /// Swing animation states for the hammer and crowbar. Process passes the matching one to the
    /// tool's SetOrientation at the end of each frame.
    /// </summary>
    public static ToolState CurrentHammerState
    {
        get;
        private set;
    } = ToolState.Idle;

    public static ToolState CurrentCrowbarState
    {
        get;
        private set;
    } = ToolState.Idle;

    /// <summary>
    /// Animates both hammer sprites together. It fades them as the mouse tile nears the avatar:
    /// alpha = 1 - clamp((32 - d) / 16, 0, 1), so d = 24 gives alpha 0.5 and d ≤ 16 makes them
    /// invisible. A swing runs from 27° upward at 9 rad/s until it reaches 153°, which takes about
    /// 0.24 s, then snaps to the 90° rest pose.
    /// </summary>
    private static void ProcessHammer(float elapsed)
    {
        if (Avatars.LocalAvatar is null)
        {
            return;
        }

        var avatar = Avatars.LocalAvatar;
        var direction = Utils.GetTileMousePosition() - avatar.TilePos;
        var nearness = direction.Length();
        if (nearness < 32)
        {
            var mod = Mathf.Clamp((32 - nearness) / 16, 0, 1);
            avatar.HammerSprite.Modulate = new Color(1, 1, 1, 1.0f - mod);
            avatar.MorphHammerSprite.Modulate = new Color(1, 1, 1, 1.0f - mod);
        }
        else
        {
            avatar.HammerSprite.Modulate = new Color(1, 1, 1, 1.0f);
            avatar.MorphHammerSprite.Modulate = new Color(1, 1, 1, 1.0f);
        }

        // Uses the held state, not the press edge, so keeping LMB down starts a new swing on the
        // frame after the previous one ends.
        if (Input.IsActionPressed("LMB") && CurrentHammerState == ToolState.Idle)
        {
            CurrentHammerState = ToolState.Using;
            avatar.HammerSprite.Rotation = Mathf.DegToRad(27);
            avatar.MorphHammerSprite.Rotation = Mathf.DegToRad(27);
        }

        if (CurrentHammerState == ToolState.Idle)
        {
            avatar.HammerSprite.Rotation = Mathf.DegToRad(90);
            avatar.MorphHammerSprite.Rotation = Mathf.DegToRad(90);
        }
        else if (CurrentHammerState == ToolState.Using)
        {
            avatar.HammerSprite.Rotation += elapsed * 9.0f;
            avatar.MorphHammerSprite.Rotation += elapsed * 9.0f;
            // Only HammerSprite's angle is tested; the Morph Hammer sprite advances in step, so
            // both reach the limit together.
            if (avatar.HammerSprite.Rotation >= Mathf.DegToRad(153))
            {
                avatar.HammerSprite.Rotation = Mathf.DegToRad(90);
                avatar.MorphHammerSprite.Rotation = Mathf.DegToRad(90);
                CurrentHammerState = ToolState.Idle;
            }
        }
    }

    /// <summary>
    /// Animates both crowbar sprites together. A press while idle starts a swing at -90°, the angle
    /// advances at 20 rad/s, and at 90° (about 0.16 s later) it either restarts from -90° if LMB is
    /// still held or returns to the idle 0°.
    /// </summary>
    private static void ProcessCrowbar(float elapsed)
    {
        if (Avatars.LocalAvatar is null)
        {
            return;
        }

        var avatar = Avatars.LocalAvatar;

        if (Input.IsActionJustPressed("LMB") && CurrentCrowbarState == ToolState.Idle)
        {
            CurrentCrowbarState = ToolState.Using;
            avatar.CrowbarSprite.Rotation = Mathf.DegToRad(-90);
            avatar.MegaCrowbarSprite.Rotation = Mathf.DegToRad(-90);
        }

        if (CurrentCrowbarState == ToolState.Idle)
        {
            avatar.CrowbarSprite.Rotation = Mathf.DegToRad(0);
            avatar.MegaCrowbarSprite.Rotation = Mathf.DegToRad(0);
        }
        else if (CurrentCrowbarState == ToolState.Using)
        {
            avatar.CrowbarSprite.Rotation += elapsed * 20.0f;
            avatar.MegaCrowbarSprite.Rotation += elapsed * 20.0f;
            if (avatar.CrowbarSprite.Rotation >= Mathf.DegToRad(90))
            {
                avatar.CrowbarSprite.Rotation = Mathf.DegToRad(0);
                avatar.MegaCrowbarSprite.Rotation = Mathf.DegToRad(0);

                if (Input.IsActionPressed("LMB"))
                {
                    avatar.CrowbarSprite.Rotation = Mathf.DegToRad(-90);
                    avatar.MegaCrowbarSprite.Rotation = Mathf.DegToRad(-90);
                }
                else
                {
                    CurrentCrowbarState = ToolState.Idle;
                }
            }
        }
    }

    /// <summary>
    /// Control-rebinding element waiting for a key. Process ignores all input while this is set.
    /// </summary>
    public static ControlRebindingUIElement ListeningForRebindUIElement
    {
        get;
        private set;
    } = null;

    public static bool IsListeningForRebind => ListeningForRebindUIElement is not null;

    public static void StartListeningForRebind(ControlRebindingUIElement uiElement)
    {
        ListeningForRebindUIElement = uiElement;
    }

    public static void StopListeningForRebind()
    {
        ListeningForRebindUIElement = null;
    }

    /// <summary>
    /// True while any text field is focused or the console is open. Process uses it to keep typed
    /// characters from firing number-key slot selection, hub shortcuts and editor movement.
    /// </summary>
    public static bool IsTypingInLineEdit
    {
        get
        {
            if (SanitizedLineEdit.IsAnyFocused)
            {
                return true;
            }

            if (SanitizedTextEdit.IsAnyFocused)
            {
                return true;
            }

            if (LocalizedLineEdit.IsAnyFocused)
            {
                return true;
            }

            if (LocalizedTextEdit.IsAnyFocused)
            {
                return true;
            }

            if (FeedbackWindow.TextEditFocused)
            {
                return true;
            }

            if (Console.IsOpen)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Builds a windowed JSON open dialog rooted in user data and sends the chosen path to
    /// EditorToolControls.LoadCurrentBlueprintFromFile. Storing it in CurrentDialog blocks Process
    /// until that field is cleared.
    /// </summary>
    public static void OpenLoadBlueprintDialog()
    {
        CurrentDialog = new()
        {
            Name = "FileDialog",
            Mode = Window.ModeEnum.Windowed,
            FileMode = FileDialog.FileModeEnum.OpenFile,
            Filters = new[] { "*.json" },
            Access = FileDialog.AccessEnum.Userdata,
        };

        // Godot's Connect resolves the handler by method name at signal time, so renaming
        // LoadCurrentBlueprintFromFile without updating this nameof target breaks the link.
        CurrentDialog.Connect("file_selected", new Callable(EditorToolControls.Instance, nameof(EditorToolControls.LoadCurrentBlueprintFromFile)));
        // Close and Cancel both go to the same Client handler.
        CurrentDialog.CloseRequested += Client.Instance.OnFileDialogClosed;
        CurrentDialog.Canceled += Client.Instance.OnFileDialogClosed;

        CurrentDialog.Size = new Vector2I(600, 400);
        // The dialog must be in the scene tree, here under Client.Instance, before PopupCentered
        // can show it.
        Client.Instance.AddChild(CurrentDialog);
        CurrentDialog.PopupCentered();
    }

    /// <summary>
    /// Save counterpart of OpenLoadBlueprintDialog, using SaveFile mode and routing the chosen path
    /// to SaveCurrentBlueprintToFile.
    /// </summary>
    public static void OpenSaveBlueprintDialog()
    {
        CurrentDialog = new()
        {
            Name = "Save Blueprint",
            Mode = Window.ModeEnum.Windowed,
            FileMode = FileDialog.FileModeEnum.SaveFile,
            Filters = new[] { "*.json" },
            Access = FileDialog.AccessEnum.Userdata,
        };

        CurrentDialog.Connect("file_selected", new Callable(EditorToolControls.Instance, nameof(EditorToolControls.SaveCurrentBlueprintToFile)));
        CurrentDialog.CloseRequested += Client.Instance.OnFileDialogClosed;
        CurrentDialog.Canceled += Client.Instance.OnFileDialogClosed;

        CurrentDialog.Size = new Vector2I(600, 400);
        Client.Instance.AddChild(CurrentDialog);
        CurrentDialog.PopupCentered();
    }

    public static void Init()
    {
    }

    /// <summary>
    /// Per-frame input entry point. The order of the early returns decides what works where: hot
    /// reload and the mouse-release check run under an open dialog, Start/Back/Escape and the
    /// cursor update run on any page, and tool use and movement need the gameplay page, a session,
    /// a snapshot, a live avatar, no editor, no spaceship and no open window.
    /// </summary>
    public static void Process(float elapsed)
    {
        if (Client.MidCinematic)
        {
            return;
        }

        if (ListeningForRebindUIElement is not null)
        {
            return;
        }

        // Captured before any paired helper can call SetDevice, so the comparison at the end of
        // Process sees whether this frame switched devices.
        var prevDevice = Device;

        // Runs before every page and session check, so moving the mouse to a new tile broadcasts
        // the cursor even outside gameplay.
        var mTilePos = Utils.GetTileMousePosition();
        if (mTilePos != LastTilePos)
        {
            LastTilePos = mTilePos;
            OnUpdateCursorPosition();
        }

        var playerId = Avatars.LocalPlayerId;

        if (Input.IsActionJustPressed("HotReload"))
        {
            FileManager.LoadReactionsFromUserDirectory();
            FileManager.HotReloadMaterialTypesFromUserDirectory();
        }

        // Placed before the dialog check, so releasing LMB still clears suppression while a dialog
        // is open.
        if (!Input.IsActionPressed("LMB"))
        {
            SuppressUntilMouseReleased = false;
        }

        if (CurrentDialog is not null)
        {
            return;
        }

        // Editor-only save and load of procedural rooms through JSON dialogs in user data. These
        // route to Client.Instance handlers instead of EditorToolControls.
        if (Cheats.EditorEnabled)
        {
            if (Input.IsActionJustPressed("LoadProcGenRoom"))
            {
                CurrentDialog = new()
                {
                    Name = "FileDialog",
                    Mode = Window.ModeEnum.Windowed,
                    FileMode = FileDialog.FileModeEnum.OpenFile,
                    Filters = new[] { "*.json" },
                    Access = FileDialog.AccessEnum.Userdata,
                };

                CurrentDialog.Connect("file_selected", new Callable(Client.Instance, nameof(Client.Instance.OnFileLoadSelected)));
                CurrentDialog.CloseRequested += Client.Instance.OnFileDialogClosed;
                CurrentDialog.Canceled += Client.Instance.OnFileDialogClosed;

                CurrentDialog.Size = new Vector2I(600, 400);
                Client.Instance.AddChild(CurrentDialog);
                CurrentDialog.PopupCentered();
            }

            if (Input.IsActionJustPressed("SaveProcGenRoom"))
            {
                CurrentDialog = new()
                {
                    Name = "FileDialog",
                    Mode = Window.ModeEnum.Windowed,
                    FileMode = FileDialog.FileModeEnum.SaveFile,
                    Filters = new[] { "*.json" },
                    Access = FileDialog.AccessEnum.Userdata,
                };

                CurrentDialog.Connect("file_selected", new Callable(Client.Instance, nameof(Client.Instance.OnFileSaveSelected)));
                CurrentDialog.CloseRequested += Client.Instance.OnFileDialogClosed;
                CurrentDialog.Canceled += Client.Instance.OnFileDialogClosed;

                CurrentDialog.Size = new Vector2I(600, 400);
                Client.Instance.AddChild(CurrentDialog);
                CurrentDialog.PopupCentered();
            }
        }

        // UI navigation actions run before the gameplay-page check, so they work on menu pages
        // too.
        if (Input.IsActionJustPressed("Start"))
        {
            Game.UI.OnPressedStart();
        }

        if (Input.IsActionJustPressed("Back"))
        {
            Game.UI.OnPressedBack();
        }

        if (Input.IsActionJustPressed("Escape"))
        {
            Game.UI.OnPressedEscape();
        }

        // Runs before the gameplay-page return, so modifier flags and the gamepad virtual cursor
        // stay current in menus and open windows.
        UpdateCursorPosition(elapsed);

        if (UI.CurrentPageId is not PageId.Gameplay)
        {
            return;
        }

        if (!Game.InSession)
        {
            return;
        }

        // A missing snapshot for the local player logs an error and skips all gameplay input for
        // this frame.
        if (!Simulation.CurrentState.GetPlayerSnapshot(playerId, out var snap))
        {
            Godot.GD.PrintErr($"InputManager.Process: player snapshot not found for playerId = {playerId}");
            return;
        }

        // These per-frame resets run before the console check, so electricity and the power grid
        // are still reset while the console is consuming input.
        Simulation.ResetElectricityForFrame(elapsed);
        Simulation.ResetPowerGridForFrame(elapsed);

        // An open console takes all remaining input for the frame; nothing below runs, not even
        // movement.
        if (Console.IsOpen)
        {
            Console.ProcessInput();
            return;
        }

        var player = Players.Local;
        var avatar = Avatars.LocalAvatar;
        if (player is null)
        {
            return;
        }

        if (avatar is null)
        {
            return;
        }

        // A dead avatar only accepts the respawn key. The respawn itself is requested from the
        // server.
        if (avatar.IsDead)
        {
            if (Input.IsActionJustPressed("KB_Respawn"))
            {
                ClientMsg_Respawn.SendMessage(playerId, Game.Tick);
            }

            return;
        }

        var tilePos = avatar.TilePos;
        // World-space offset from the avatar to the mouse. It feeds mouseAngle for tool
        // orientation near the end of Process.
        var vec = Game.World.GetGlobalMousePosition() - avatar.GlobalPosition;

        if (Input.IsActionJustPressed("TogglePerformance"))
        {
            Game.ToggleFPSCounters();
        }

        // In editor builds this flips collision. With collision off, the editor HUD replaces the
        // inventory; turning collision back on swaps them back.
        if (Input.IsActionJustPressed("ToggleEditor") && Cheats.EditorEnabled)
        {
            Game.SetCollisionActive(!Game.CollisionActive);
            if (Game.CollisionActive)
            {
                Game.EditorHUD.Hide();
                Game.Inventory.Show();
            }
            else
            {
                Game.EditorHUD.Show();
                Game.Inventory.Hide();
            }
        }

        if (Input.IsActionJustPressed("ToggleConsole"))
        {
            Console.Toggle();
        }

        if (Input.IsActionJustPressed("ToggleHelpBook"))
        {
            Game.UI.OnPressedToggleHelpBook();
            // At tutorial step 6, opening the help book counts as the PressUp subgoal.
            if (!Game.LocalProfile.TutorialComplete && Game.LocalProfile.TutorialStep == 6)
            {
                TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.PressUp);
            }
        }

        if (Input.IsActionJustPressed("Feedback"))
        {
            Game.UI.OnPressedFeedbackWindow();
        }

        // Read straight from the action state, the same values UpdateCursorPosition stored in
        // Precision and Specific this frame.
        var precision = Input.IsActionPressed(PRECISION);
        var specific = Input.IsActionPressed(SPECIFIC);
        // The paired helper checks keyboard first and switches Device to whichever source matched,
        // so holding both devices' bindings reports keyboard.
        var up = IsActionPressed("KB_Up", "Joypad_Up");
        var down = IsActionPressed("KB_Down", "Joypad_Down");
        var left = IsActionPressed("KB_Left", "Joypad_Left");
        var right = IsActionPressed("KB_Right", "Joypad_Right");

        // Editor mode runs editor tool controls and sends directional movement only, with both
        // jump fields forced false, then skips all gameplay handling.
        if (Game.IsInEditor)
        {
            EditorToolControls.Process(elapsed);

            if (!IsTypingInLineEdit)
            {
                if (up || down || left || right)
                {
                    var msg = new InputFrame()
                    {
                        JumpJustPressed = false,
                        JumpHeld = false,
                        Up = up,
                        Down = down,
                        Left = left,
                        Right = right,
                        Tick = Game.Tick,
                    };

                    ClientMsg_Movement.SendMessage(msg, Avatars.LocalAvatar.GlobalPosition);
                }
            }

            return;
        }

        // While flying the spaceship, LMB exits to idle mode and the four directions steer it. The
        // avatar is moved to the ship's position every frame, and nothing else in Process runs.
        if (avatar.SpaceshipActive)
        {
            if (Input.IsActionJustPressed("LMB"))
            {
                avatar.SetSpaceshipMode(false);
                Game.World.Spaceship.SetIdleMode();
            }

            if (left)
            {
                Game.World.Spaceship.TurnLeft(elapsed);
            }

            if (right)
            {
                Game.World.Spaceship.TurnRight(elapsed);
            }

            if (up)
            {
                Game.World.Spaceship.Accelerate(elapsed);
            }

            if (down)
            {
                Game.World.Spaceship.Decelerate(elapsed);
            }

            avatar.GlobalPosition = Game.World.Spaceship.GlobalPosition;
            return;
        }

        // This is the flag that blocks keyboard shortcuts
        var vanillaMovementsAllowed =
            Gameplay.CurrentWindowId is not WindowId.FeedbackWindow &&
            !Console.IsOpen &&
            Gameplay.CurrentWindowId is not WindowId.HubWindow &&
            Gameplay.CurrentWindowId is not WindowId.SelectMaterialWindow;

        // SwitchMousewheelToolbarDirection swaps the wheel actions. The KB_NextSlot and
        // KB_PrevSlot keys are OR-ed in afterwards, so they are never swapped.
        var nextSlot = Game.DeviceSettings.SwitchMousewheelToolbarDirection ? Input.IsActionJustPressed("PrevSlot") : Input.IsActionJustPressed("NextSlot");
        var prevSlot = Game.DeviceSettings.SwitchMousewheelToolbarDirection ? Input.IsActionJustPressed("NextSlot") : Input.IsActionJustPressed("PrevSlot");
        nextSlot |= Input.IsActionJustPressed("KB_NextSlot");
        prevSlot |= Input.IsActionJustPressed("KB_PrevSlot");

        // Gamepad bumper actions for inventory and toolbar, kept separate so they can take
        // priority over wheel and keyboard handling below.
        var joyNextSlot = Input.IsActionJustPressed("Joypad_NextInventorySlot");
        var joyPrevSlot = Input.IsActionJustPressed("Joypad_PrevInventorySlot");
        var joyNextTool = Input.IsActionJustPressed("Joypad_NextToolSlot");
        var joyPrevTool = Input.IsActionJustPressed("Joypad_PrevToolSlot");

        var nextTool = Input.IsActionJustPressed("KB_NextToolSlot");
        var prevTool = Input.IsActionJustPressed("KB_PrevToolSlot");

        // While KB_EnableZoom is held, the wheel zooms by 10 × elapsed per event instead of
        // scrolling. Clearing both flags also hides the scroll from the tutorial checks at the end
        // of Process.
        if (Input.IsActionPressed("KB_EnableZoom"))
        {
            if (nextSlot)
            {
                Client.FollowCam.DecreaseZoom(10 * elapsed);
            }

            if (prevSlot)
            {
                Client.FollowCam.IncreaseZoom(10 * elapsed);
            }

            nextSlot = false;
            prevSlot = false;
        }

        if (vanillaMovementsAllowed)
        {
            // Any gamepad bumper press on this frame skips all keyboard and wheel slot handling,
            // including the KB_NextToolSlot and KB_PrevToolSlot keys.
            if (joyNextTool || joyPrevTool || joyNextSlot || joyPrevSlot)
            {
                if (joyNextTool)
                {
                    ToolbarHUD.NextToolSlot();
                }
                else if (joyPrevTool)
                {
                    ToolbarHUD.PrevToolSlot();
                }

                if (joyNextSlot)
                {
                    Game.Inventory.NextSlot();
                }
                else if (joyPrevSlot)
                {
                    Game.Inventory.PrevSlot();
                }
            }
            else
            {
                // Ctrl + wheel changes rows. SwitchPrimaryMousewheelToolbar chooses inventory rows
                // or toolbar rows, and adding Shift inverts that choice. Inventory rows need the
                // MaterialBelt upgrade and toolbar rows need the ToolBelt upgrade, or nothing
                // happens.
                if (Input.IsKeyPressed(Key.Ctrl))
                {
                    bool switchToolbarMouseWheelDirection = Game.DeviceSettings.SwitchPrimaryMousewheelToolbar;
                    if (Input.IsKeyPressed(Key.Shift))
                    {
                        switchToolbarMouseWheelDirection = !switchToolbarMouseWheelDirection;
                    }

                    if (switchToolbarMouseWheelDirection)
                    {
                        if (Utils.HasUpgrade("MaterialBelt"))
                        {
                            if (nextSlot)
                            {
                                Game.Inventory.NextRow();
                            }
                            else if (prevSlot)
                            {
                                Game.Inventory.PrevRow();
                            }
                        }
                    }
                    else
                    {
                        if (Utils.HasUpgrade("ToolBelt"))
                        {
                            if (nextSlot)
                            {
                                ToolbarHUD.NextRow();
                            }
                            else if (prevSlot)
                            {
                                ToolbarHUD.PrevRow();
                            }
                        }
                    }
                }
                else if (Input.IsKeyPressed(Key.Shift))
                {
                    // Shift + wheel scrolls the secondary target: inventory slots when the primary
                    // wheel target is the toolbar, tool slots otherwise.
                    if (Game.DeviceSettings.SwitchPrimaryMousewheelToolbar)
                    {
                        if (nextSlot)
                        {
                            Game.Inventory.NextSlot();
                        }
                        else if (prevSlot)
                        {
                            Game.Inventory.PrevSlot();
                        }
                    }
                    else
                    {
                        if (nextSlot)
                        {
                            ToolbarHUD.NextToolSlot();
                        }
                        else if (prevSlot)
                        {
                            ToolbarHUD.PrevToolSlot();
                        }
                    }
                }
                else if (Input.IsKeyPressed(Key.Alt))
                {
                    // Alt + wheel adjusts the current tool's HUD setting. The next-slot direction
                    // presses the HUD's left button and the previous-slot direction its right
                    // button. Any other tool ignores Alt + wheel.
                    if (ToolbarHUD.CurrentToolType.Name == "Hand")
                    {
                        if (nextSlot)
                        {
                            HandStateHUD.OnButtonLeftPressed();
                        }

                        if (prevSlot)
                        {
                            HandStateHUD.OnButtonRightPressed();
                        }
                    }
                    else if (ToolbarHUD.CurrentToolType.Name == "Blender Gun")
                    {
                        if (nextSlot)
                        {
                            BlenderGunStateHUD.OnButtonLeftPressed();
                        }

                        if (prevSlot)
                        {
                            BlenderGunStateHUD.OnButtonRightPressed();
                        }
                    }
                    else if (ToolbarHUD.CurrentToolType.Name == "Laser")
                    {
                        if (nextSlot)
                        {
                            LaserStateHUD.OnButtonLeftWidthPressed();
                        }

                        if (prevSlot)
                        {
                            LaserStateHUD.OnButtonRightWidthPressed();
                        }
                    }
                }
                else
                {
                    // A plain wheel scrolls the primary target chosen by
                    // SwitchPrimaryMousewheelToolbar: tool slots when it is set, inventory slots
                    // otherwise.
                    if (Game.DeviceSettings.SwitchPrimaryMousewheelToolbar)
                    {
                        if (nextSlot)
                        {
                            ToolbarHUD.NextToolSlot();
                        }
                        else if (prevSlot)
                        {
                            ToolbarHUD.PrevToolSlot();
                        }
                    }
                    else
                    {
                        if (nextSlot)
                        {
                            Game.Inventory.NextSlot();
                        }
                        else if (prevSlot)
                        {
                            Game.Inventory.PrevSlot();
                        }
                    }
                }

                // The dedicated tool-slot keys work no matter which modifier is held, as long as
                // no gamepad bumper fired.
                if (nextTool)
                {
                    ToolbarHUD.NextToolSlot();
                }
                else if (prevTool)
                {
                    ToolbarHUD.PrevToolSlot();
                }
            }
        }

        // Switching to any tool that does not drag cancels a drag in progress and clears
        // suppression, so a returning drag tool starts fresh.
        if (ToolbarHUD.CurrentToolType.Name is not "Hammer" and not "Morph Hammer" and not "Crowbar" and not "Mega Crowbar" and not "Blueprint" and not "Wrench")
        {
            StopDrawingLine();
            SuppressUntilMouseReleased = false;
        }

        // The same action already changed the cursor's bulk size in UpdateCursorPosition. Here it
        // also steps the current tool's HUD setting: hand or blender brush size, or laser width.
        if (Input.IsActionJustPressed("IncreaseBulkSize"))
        {
            if (ToolbarHUD.CurrentToolType.Name == "Hand")
            {
                HandStateHUD.OnButtonRightPressed();
            }
            else if (ToolbarHUD.CurrentToolType.Name == "Blender Gun")
            {
                BlenderGunStateHUD.OnButtonRightPressed();
            }
            else if (ToolbarHUD.CurrentToolType.Name == "Laser")
            {
                LaserStateHUD.OnButtonRightWidthPressed();
            }
        }

        if (Input.IsActionJustPressed("DecreaseBulkSize"))
        {
            if (ToolbarHUD.CurrentToolType.Name == "Hand")
            {
                HandStateHUD.OnButtonLeftPressed();
            }
            else if (ToolbarHUD.CurrentToolType.Name == "Blender Gun")
            {
                BlenderGunStateHUD.OnButtonLeftPressed();
            }
            else if (ToolbarHUD.CurrentToolType.Name == "Laser")
            {
                LaserStateHUD.OnButtonLeftWidthPressed();
            }
        }

        var playerMenu = Input.IsActionJustPressed("ToggleHubWindow");
        if (playerMenu)
        {
            Game.UI.OnPressedToggleHubWindow();
        }

        // Read before the typing check but only acted on in the non-Shift branch below, when no
        // text field has focus.
        var upgradeMenu = Input.IsActionJustPressed("KB_Upgrades");
        if (!IsTypingInLineEdit)
        {
            // Shift + 1..6 selects tool slots 0..5, and plain 1..9 selects inventory slots 0..8.
            // In each else-if chain the lowest pressed number wins when several fire on the same
            // frame.
            if (Input.IsKeyPressed(Key.Shift))
            {
                if (Input.IsActionJustPressed("1"))
                {
                    ToolbarHUD.SelectSlot(0);
                }
                else if (Input.IsActionJustPressed("2"))
                {
                    ToolbarHUD.SelectSlot(1);
                }
                else if (Input.IsActionJustPressed("3"))
                {
                    ToolbarHUD.SelectSlot(2);
                }
                else if (Input.IsActionJustPressed("4"))
                {
                    ToolbarHUD.SelectSlot(3);
                }
                else if (Input.IsActionJustPressed("5"))
                {
                    ToolbarHUD.SelectSlot(4);
                }
                else if (Input.IsActionJustPressed("6"))
                {
                    ToolbarHUD.SelectSlot(5);
                }
            }
            else
            {
                if (Input.IsActionJustPressed("1"))
                {
                    Game.Inventory.SetCurrentSlotIndex(0);
                }
                else if (Input.IsActionJustPressed("2"))
                {
                    Game.Inventory.SetCurrentSlotIndex(1);
                }
                else if (Input.IsActionJustPressed("3"))
                {
                    Game.Inventory.SetCurrentSlotIndex(2);
                }
                else if (Input.IsActionJustPressed("4"))
                {
                    Game.Inventory.SetCurrentSlotIndex(3);
                }
                else if (Input.IsActionJustPressed("5"))
                {
                    Game.Inventory.SetCurrentSlotIndex(4);
                }
                else if (Input.IsActionJustPressed("6"))
                {
                    Game.Inventory.SetCurrentSlotIndex(5);
                }
                else if (Input.IsActionJustPressed("7"))
                {
                    Game.Inventory.SetCurrentSlotIndex(6);
                }
                else if (Input.IsActionJustPressed("8"))
                {
                    Game.Inventory.SetCurrentSlotIndex(7);
                }
                else if (Input.IsActionJustPressed("9"))
                {
                    Game.Inventory.SetCurrentSlotIndex(8);
                }

                // These hub shortcuts open the hub window on a specific tab. They sit inside the
                // non-Shift branch, so Shift blocks them.
                if (Input.IsActionJustPressed("KB_Inventory"))
                {
                    Game.UI.OnPressedToggleHubWindow(HubTab.Inventory);
                }

                if (upgradeMenu)
                {
                    Game.UI.OnPressedToggleHubWindow(HubTab.Upgrades);
                }

                if (Input.IsActionJustPressed("KB_Toolbox"))
                {
                    Game.UI.OnPressedToggleHubWindow(HubTab.Toolbox);
                }

                if (Input.IsActionJustPressed("KB_Map"))
                {
                    Game.UI.OnPressedToggleHubWindow(HubTab.Map);
                }
            }
        }

        // Gamepad tab switching only applies while the hub window is the current window.
        if (Gameplay.CurrentWindowId is WindowId.HubWindow)
        {
            if (Input.IsActionJustPressed("Joypad_PrevTab"))
            {
                HubWindow.PrevTab();
            }

            if (Input.IsActionJustPressed("Joypad_NextTab"))
            {
                HubWindow.NextTab();
            }
        }

        if (!Game.LocalProfile.TutorialComplete)
        {
            if (Game.LocalProfile.TutorialStep == 1)
            {
                if (playerMenu)
                {
                    TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.OpenPlayerMenu);
                }
            }
        }

        // Any open window stops the rest of Process. Zoom keys, tool use, jetpack, tutorial input
        // checks, device-change notices and movement messages all wait until the window closes.
        if (Gameplay.WindowIsOpen)
        {
            return;
        }

        // Keyboard zoom scales with elapsed, so the rate per second does not depend on frame rate.
        if (Input.IsActionPressed("KB_ZoomIncrease"))
        {
            Client.FollowCam.IncreaseZoom(elapsed);
        }

        if (Input.IsActionPressed("KB_ZoomDecrease"))
        {
            Client.FollowCam.DecreaseZoom(elapsed);
        }

        // The middle mouse button combined with a small material icon under the HUD copies that
        // icon's base material into the current slot. Otherwise the world tile under the mouse is
        // copied.
        if (Input.IsActionJustPressed("Copy Hovered Pixel"))
        {
            if (HoverSystem.CurrentHoveredControl is MaterialIconSmall m && Input.IsMouseButtonPressed(MouseButton.Middle))
            {
                Game.Inventory.ApplyMaterialTypeIdToInventorySlot(Inventory.CurrentSlotIndex, m.BaseMaterialTypeId, Game.Instance.GetViewport().GetMousePosition());
            }
            else
            {
                if (HoveredMaterialTypeId != -1)
                {
                    var baseMaterial = Utils.ToMaterial(HoveredMaterialTypeId);
                    // A static material is not copied as itself. The material it was built from
                    // and the material it mines into are each applied when present, and when both
                    // exist the mined-into material is applied second.
                    if (baseMaterial.State is MaterialState.Static)
                    {
                        var builtfrom = Materials.GetBuiltFrom((short)HoveredMaterialTypeId);
                        if (builtfrom != -1)
                        {
                            Game.Inventory.ApplyMaterialTypeIdToInventorySlot(Inventory.CurrentSlotIndex, builtfrom, Game.Instance.GetViewport().GetMousePosition());
                        }

                        if (baseMaterial.MinesInto is not null)
                        {
                            var minesInto = baseMaterial.MinesInto.Value;
                            Game.Inventory.ApplyMaterialTypeIdToInventorySlot(Inventory.CurrentSlotIndex, minesInto, Game.Instance.GetViewport().GetMousePosition());
                        }
                    }
                    else
                    {
                        Game.Inventory.ApplyMaterialTypeIdToInventorySlot(Inventory.CurrentSlotIndex, (short)HoveredMaterialTypeId, Game.Instance.GetViewport().GetMousePosition());
                    }
                }
            }
        }

        // One interact press is used by the first matching target only. Entering the spaceship
        // wins and returns at once, then artifact pickup, then NPC dialogue.
        var interactWithPixel = Input.IsActionJustPressed("KB_InteractWithBackground") || Input.IsActionJustPressed("Joypad_Interact");
        if (Spaceship.CanEnter() && GodotObject.IsInstanceValid(Avatars.LocalAvatar) && interactWithPixel && Avatars.LocalAvatar.NearSpaceship)
        {
            Game.UI.SetUIPage(PageId.SpaceshipInterior);
            return;
        }
        // An artifact in reach is picked up before talking to an NPC, as the banners rank them.
        else if (GodotObject.IsInstanceValid(Avatars.LocalAvatar) && interactWithPixel && Avatars.LocalAvatar.IsHoveringArtifact())
        {
            ClientMsg_PickupArtifact.SendMessage(Avatars.LocalAvatar.ArtifactCollidedWith.Type.ArtifactTypeId, Game.LocalPlayerId, Game.Tick);
        }
        else if (GodotObject.IsInstanceValid(Avatars.LocalAvatar) && interactWithPixel && Avatars.LocalAvatar.IsHoveringNPC())
        {
            // The NPC's saved world state is loaded into the NPC window before the window opens.
            // An unknown character type only logs an error.
            var npc = Avatars.LocalAvatar.NPCCollidedWith;
            if (npc is not null)
            {
                var characterTypeIndex = npc.Settings.CharacterTypeIndex;
                if (Data.NPCTypes.TryGetValue(characterTypeIndex, out var npcType))
                {
                    NPCWindow.ApplySettings(Game.SaveData_World.GetNPCState(npcType.NPCActorTypeName));
                    Game.UI.OnPressedOpenNpcWindow();
                }
                else
                {
                    GD.PrintErr($"InputManager.Process: NPC type not found for characterTypeIndex = {characterTypeIndex}");
                }
            }
        }

        // Each equipment toggle key does nothing unless the matching upgrade is owned.
        if (Input.IsActionJustPressed("ToggleFlashlight") && Utils.HasUpgrade("Flashlight"))
        {
            ToggleFlashlight();
        }

        if (Input.IsActionJustPressed("ToggleCompass") && Utils.HasUpgrade("Compass"))
        {
            ToggleCompass();
        }

        if (Input.IsActionJustPressed("ToggleRadsuit") && Utils.HasUpgrade("RadiationResist"))
        {
            ToggleRadSuit();
        }

        if (Input.IsActionJustPressed("ToggleVisionMode") && Utils.HasUpgrade("HeatVision"))
        {
            ToggleVisionMode();
        }

        // True while the mouse is over the HUD. Tool dispatch below is skipped then, so clicking
        // HUD buttons does not fire tools.
        var canInteractWithHud = Gameplay.MouseIsOverHUD;
        var field = Simulation.CurrentState.Field;
        // canInteract is the nearest interactable pixel found by a spiral search around the mouse
        // tile. actor is an interactable entity on that exact tile. The Hand tool prefers the
        // pixel.
        var canInteract = GetInteractTilePos(field, mTilePos, avatar);
        var actor = GetInteractableActor(mTilePos);

        // The drill loop sound is stopped on every frame the drill is not in use. IsDrillSpinning
        // makes the wind-down sound play only on the first such frame.
        var noDrill = !Input.IsActionPressed("LMB") && !Input.IsActionPressed("Joypad_ActionRight");
        if ((ToolbarHUD.CurrentToolType is null || (ToolbarHUD.CurrentToolType.Name is not "Drill" and not "Teledrill")) || noDrill)
        {
            Audio.Stop(AudioCueTypes.DRILL_LOOP_1);
            if (IsDrillSpinning)
            {
                IsDrillSpinning = false;
                Audio.Play(AudioCueTypes.DRILL_WIND_DOWN);
            }
        }

        // Same pattern as the drill: stop the blender loop every idle frame, and play the stop
        // sound once on the transition.
        var noBlender = !Input.IsActionPressed("LMB") && !Input.IsActionPressed("Joypad_ActionRight");
        if ((ToolbarHUD.CurrentToolType is null || ToolbarHUD.CurrentToolType.Name is not "Blender Gun") || noBlender)
        {
            Audio.Stop(AudioCueTypes.BLENDER_LOOP);
            if (IsBlenderGunSpinning)
            {
                IsBlenderGunSpinning = false;
                Audio.Play(AudioCueTypes.BLENDER_STOP);
            }
        }

        // Switching away from the Water Balloon discards any charge, so the next throw starts from
        // the base amount.
        if (ToolbarHUD.CurrentToolType.Name is not "Water Balloon")
        {
            WaterBalloonAmount = WATER_BALLOON_BASE_AMOUNT;
        }

        // The hand pickup sounds stop whenever the Hand is not selected or neither mouse button is
        // held.
        var noHand = ToolbarHUD.CurrentToolType is null || ToolbarHUD.CurrentToolType.Name is not "Hand" || (!Input.IsActionPressed("LMB") && !Input.IsActionPressed("RMB"));
        if (noHand)
        {
            Audio.Stop(AudioCueTypes.SOLID_PICKUP);
            Audio.Stop(AudioCueTypes.LIQUID_PICKUP);
            Audio.Stop(AudioCueTypes.GAS_PICKUP);
        }

        // KB_Program opens the programming window for the hovered cell with any tool selected.
        // TryProgramSingleCell decides whether the cell is programmable.
        if (Input.IsActionJustPressed("KB_Program"))
        {
            var hoveredMaterialTypeId = HoveredMaterialTypeId;
            if (hoveredMaterialTypeId != -1)
            {
                GD.Print($"Attempting to program material under cursor, hoveredMaterialTypeId = {hoveredMaterialTypeId}");
                TryProgramSingleCell(mTilePos);
            }
        }

        // Rotation writes the rotated material straight into the local field with field.Set. Shift
        // selects the left rotation. The same KB_Rotate press also rotates the hammer or blueprint
        // HUD when those tools are active.
        if (Input.IsActionJustPressed("KB_Rotate"))
        {
            var hoveredMaterialTypeId = HoveredMaterialTypeId;
            if (hoveredMaterialTypeId != -1)
            {
                GD.Print($"Attempting to rotate material under cursor, hoveredMaterialTypeId = {hoveredMaterialTypeId}");
                var mat = Utils.ToMaterial(hoveredMaterialTypeId);
                if (Input.IsKeyPressed(Key.Shift))
                {
                    if (mat is not null && mat.RotatesLeftInto is not null)
                    {
                        field.Set(mTilePos.X, mTilePos.Y, mat.RotatesLeftInto.Value);
                    }
                }
                else
                {
                    if (mat is not null && mat.RotatesRightInto is not null)
                    {
                        field.Set(mTilePos.X, mTilePos.Y, mat.RotatesRightInto.Value);
                    }
                }
            }
        }

        // The special note is shown only with the plain Hammer, until it has been dispelled.
        Gameplay.SpecialNote.Visible = ToolbarHUD.CurrentToolType.Name == "Hammer" && !SpecialNote.IsDispelled;

        // Tool dispatch runs only when the pointer is not over the HUD and no control is hovered.
        // Exactly one branch runs per frame, chosen by the current tool's name.
        if (ToolbarHUD.CurrentToolType is not null && !canInteractWithHud && HoverSystem.CurrentHoveredControl is null)
        {
            if (ToolbarHUD.CurrentToolType.Name == "Gravity Glove")
            {
                // The Gravity Glove sends on every held frame. Put uses force: true, and grab uses
                // grabAllConnected: true with no specific material.
                if (IsActionPressed("KB_Put", "Joypad_Put") || Input.IsActionPressed("Joypad_ActionRight"))
                {
                    ClientMsg_PutMultiple.SendMessage(mTilePos, precision, Game.LocalPlayerSaveData.HandBrushSize, Game.Inventory.CurrentInventorySlotId, playerId, Game.Tick, force: true);
                }
                else if (IsActionPressed("KB_Grab", "Joypad_Grab") || Input.IsActionPressed("Joypad_ActionLeft"))
                {
                    ClientMsg_GetMultiple.SendMessage(mTilePos, false, Game.LocalPlayerSaveData.HandBrushSize, Game.Inventory.CurrentInventorySlotId, false, playerId, Game.Tick, 0, grabAllConnected: true, invertSpecificMaterialTypeId: false);
                }
            }

            else if (ToolbarHUD.CurrentToolType.Name == "Hand")
            {
                // The Hand tries, in order: interacting with the nearest interactable pixel,
                // interacting with an actor on the mouse tile, then put or grab. The interaction
                // checks react to a new LMB press or a held gamepad action.
                if (canInteract is not null && (Input.IsActionJustPressed("LMB") || Input.IsActionPressed("Joypad_ActionRight")))
                {
                    var it = canInteract.Value;
                    TryInteractWithPixel(field, it.X, it.Y);
                }
                else if (actor is not null && (Input.IsActionJustPressed("LMB") || Input.IsActionPressed("Joypad_ActionRight")))
                {
                    actor.TryInteract(Players.Local);
                }
                else if (precision)
                {
                    // Precision mode makes put and grab fire once per press. Precision put is
                    // skipped when the selected slot holds no material.
                    if (IsActionJustPressed("KB_Put", "Joypad_Put"))
                    {
                        if (Game.Inventory.CurrentMaterialTypeId != -1)
                        {
                            ClientMsg_PutMultiple.SendMessage(mTilePos, precision, Game.LocalPlayerSaveData.HandBrushSize, Game.Inventory.CurrentInventorySlotId, playerId, Game.Tick, false);
                        }
                    }
                    else if (IsActionJustPressed("KB_Grab", "Joypad_Grab"))
                    {
                        // SpecificMaterialTypeId is only passed while the specific modifier is
                        // held; otherwise -1 is sent.
                        var specificTypeId = specific ? SpecificMaterialTypeId : (short)-1;
                        ClientMsg_GetMultiple.SendMessage(mTilePos, precision, Game.LocalPlayerSaveData.HandBrushSize, Game.Inventory.CurrentInventorySlotId, specific, playerId, Game.Tick, specificTypeId, false, InvertSpecificMaterialTypeId);
                    }
                }
                else
                {
                    // Without precision, put and grab repeat on every held frame using the hand
                    // brush size.
                    if (IsActionPressed("KB_Put", "Joypad_Put") || Input.IsActionPressed("Joypad_ActionRight"))
                    {
                        ClientMsg_PutMultiple.SendMessage(mTilePos, precision, Game.LocalPlayerSaveData.HandBrushSize, Game.Inventory.CurrentInventorySlotId, playerId, Game.Tick, false);
                    }
                    else if (IsActionPressed("KB_Grab", "Joypad_Grab") || Input.IsActionPressed("Joypad_ActionLeft"))
                    {
                        var specificTypeId = specific ? SpecificMaterialTypeId : (short)-1;
                        // The grab goes to the first inventory slot that already holds the
                        // specific material, so it stacks there. When no slot matches, the
                        // currently selected slot is used.
                        var firstSlotIdWithMaterial = Game.LocalPlayerSnapshot.GetFirstInventorySlotIdWithMaterial(specificTypeId);
                        var currentSlotId = Game.Inventory.CurrentInventorySlotId;
                        var preferredSlot = firstSlotIdWithMaterial != -1 ? firstSlotIdWithMaterial : currentSlotId;
                        ClientMsg_GetMultiple.SendMessage(mTilePos, precision, Game.LocalPlayerSaveData.HandBrushSize, preferredSlot, specific, playerId, Game.Tick, specificTypeId, false, InvertSpecificMaterialTypeId);
                    }
                }
            }
            else if (ToolbarHUD.CurrentToolType.Name == "Farmer's Glove")
            {
                // The Farmer's Glove turns a pick-up-able actor at the mouse tile into equipment,
                // finding the tool type id from the actor's type name. The actor is freed and a
                // pickup log entry is added only when the equipment was given.
                if (Input.IsActionJustPressed("LMB") || Input.IsActionJustPressed("Joypad_ActionLeft"))
                {
                    var actorToDestroy = GetActorThatCanBePickedUp();
                    if (actorToDestroy is not null)
                    {
                        var toolName = Data.ToolTypes.GetIDFromName(actorToDestroy.Type.Name);
                        if (toolName != -1)
                        {
                            var success = Game.LocalPlayerSnapshot.GiveEquipment(toolName);
                            if (success)
                            {
                                actorToDestroy.QueueFree();
                                Gameplay.AddOrUpdatePickupLogMessage(Game.Instance.Tr(actorToDestroy.Type.LocId), 1, Colors.White);
                            }

                            if (!success)
                            {
                                GD.PrintErr($"ServerMsg_Upgrade->Receive: failed to add tool {toolName} to toolbox - no empty slots!");
                            }
                        }
                    }
                }
            }
            else if (Consts.IsAnimalThatCanBePickedUp(ToolbarHUD.CurrentToolType.Name))
            {
                // Releasing an animal removes it from the current toolbar slot and row first. The
                // spawn request at the mouse position is only queued if that removal succeeded.
                if (Input.IsActionJustPressed("LMB") || Input.IsActionJustPressed("Joypad_ActionRight"))
                {
                    var removed = Game.LocalPlayerSnapshot.RemoveEquipment(ToolbarHUD.CurrentSlotIndex, Game.LocalPlayerSaveData.CurrentToolbeltRow);
                    if (removed)
                    {
                        var globalMousePos = Game.World.GetGlobalMousePosition();
                        SpawnManager.AddSpawnRequest(new SpawnRequest(globalMousePos, ToolbarHUD.CurrentToolType.Name, true));
                    }
                }
            }
            else if (ToolbarHUD.CurrentToolType.Name == "Artifact Detector")
            {
                if (Input.IsActionJustPressed("LMB") || Input.IsActionJustPressed("Joypad_ActionRight"))
                {
                    // Sends a green sensor pulse from the avatar right away and schedules a second
                    // pulse one second later.
                    GridFX.AddSensorPulse(new GridFXSettings()
                    {
                        TilePos = avatar.TilePos,
                        ParticleCount = 256,
                        MaxLifetime = 5.0f,
                        VelocityMagnitude = 128.0f,
                        ParticleColor = Colors.Green,
                        TargetColor = Colors.Green,
                    });

                    Audio.Play(AudioCueTypes.COMMUNICATION);

                    // One-shot 1 s timer added under the world. Its callback frees the timer after
                    // it runs.
                    var delayTimer = new Timer()
                    {
                        WaitTime = 1.0d,
                        OneShot = true,
                        Autostart = true,
                    };
                    Game.World.AddChild(delayTimer);
                    delayTimer.Timeout += () =>
                    {
                        var nearestNpc = NPCs.GetNearestNPC(avatar.GlobalPosition);
                        if (nearestNpc is not null)
                        {
                            // The nearest NPC's tile is clamped into the window rectangle around
                            // the avatar, so the pulse shows at the screen edge in the NPC's
                            // direction even when the NPC is off screen.
                            var windowScreenRect = Utils.GetWindowRect(avatar.TilePos, clamp: true);
                            var npcTilepos = windowScreenRect.Clamp(Utils.GlobalToTileposI(nearestNpc.GlobalPosition));
                            var color = nearestNpc.GetNPCPingColor();

                            GridFX.AddSensorPulse(new GridFXSettings()
                            {
                                TilePos = npcTilepos,
                                ParticleCount = 256,
                                MaxLifetime = 8.0f,
                                VelocityMagnitude = 128.0f,
                                ParticleColor = color,
                                TargetColor = color,
                            });

                            Audio.Play(AudioCueTypes.COMMUNICATION, true);
                        }

                        delayTimer.QueueFree();
                    };

                    delayTimer.Start();
                }
            }
            else if (ToolbarHUD.CurrentToolType.Name == "Chisel")
            {
                if (Input.IsActionJustPressed("LMB") || Input.IsActionJustPressed("Joypad_ActionRight"))
                {
                    // The server gets the chisel message and the local tool plays its use
                    // animation on the same tile.
                    GD.Print($"Chisel used at {mTilePos}");
                    ClientMsg_Chisel.SendMessage(playerId, mTilePos, Game.Tick);
                    Game.LocalAvatar.CurrentAvatarTool.Use(mTilePos);
                }
            }
            else if (ToolbarHUD.CurrentToolType.Name == "Particle Accelerator")
            {
                // The particle accelerator beam is sent on every held frame from the avatar's
                // accelerator origin to the mouse tile. The on/off animation name follows the beam
                // type currently selected in the HUD.
                if (Input.IsActionPressed("LMB") || Input.IsActionPressed("Joypad_ActionRight"))
                {
                    var origin = Utils.GlobalToTileposI(Avatars.LocalAvatar.ParticleAcceleratorOrigin.GlobalPosition);
                    ClientMsg_ParticleAccelerator.SendMessage(playerId, origin, mTilePos, ParticleAcceleratorBarHUD.BeamType, Game.Tick);

                    Game.LocalAvatar.CurrentAvatarTool.Use(mTilePos);
                    switch (ParticleAcceleratorBarHUD.BeamType)
                    {
                        case ParticleAcceleratorBeamType.Proton:
                            {
                                Game.LocalAvatar.ParticleAcceleratorAnim.Play("proton_on");
                                break;
                            }
                        case ParticleAcceleratorBeamType.Neutron:
                            {
                                Game.LocalAvatar.ParticleAcceleratorAnim.Play("neutron_on");
                                break;
                            }
                        case ParticleAcceleratorBeamType.AlphaParticle:
                            {
                                Game.LocalAvatar.ParticleAcceleratorAnim.Play("alpha_particle_on");
                                break;
                            }
                    }
                }
                else
                {
                    switch (ParticleAcceleratorBarHUD.BeamType)
                    {
                        case ParticleAcceleratorBeamType.Proton:
                            {
                                Game.LocalAvatar.ParticleAcceleratorAnim.Play("proton_off");
                                break;
                            }
                        case ParticleAcceleratorBeamType.Neutron:
                            {
                                Game.LocalAvatar.ParticleAcceleratorAnim.Play("neutron_off");
                                break;
                            }
                        case ParticleAcceleratorBeamType.AlphaParticle:
                            {
                                Game.LocalAvatar.ParticleAcceleratorAnim.Play("alpha_particle_off");
                                break;
                            }
                    }
                }
            }
            else if (ToolbarHUD.CurrentToolType.Name == "Drill")
            {
                // The drill level is the Drill upgrade level + 1. It is both the hardness
                // threshold for faster mining and the name of the drill animation to play.
                var drillLevel = Game.LocalPlayerSaveData.UpgradeLevels["Drill"] + 1;

                if (Input.IsActionPressed("LMB") || Input.IsActionPressed("Joypad_ActionRight"))
                {
                    Audio.Stop(AudioCueTypes.DRILL_WIND_DOWN);
                    Audio.Play(AudioCueTypes.DRILL_LOOP_1);
                    IsDrillSpinning = true;

                    var drillTarget = ProjectedDrillTarget;
                    // 0 means there is nothing to measure, either because no forward target exists
                    // or because the hardest pixel in the round mining radius has hardness 0.
                    var maxDurability = drillTarget == Vector2.Zero ? 0 : Simulation.GetHardnessOfHardestPixelInArea(Simulation.CurrentState.Field, MINING_RADIUS_ROUND, drillTarget);

                    // Hardness 0 fires immediately. Hardness at or below the drill level shortens
                    // the countdown by level ÷ hardness: drill level 3 against hardness 1 counts
                    // down 3× faster, while against hardness 3 it runs at 1×. Harder material
                    // counts down at normal speed.
                    if (maxDurability is 0)
                    {
                        MiningRemainingDelay = 0;
                    }
                    else if (maxDurability <= drillLevel)
                    {
                        // Make mining faster by a factor of (drillLevel / hardness).
                        var ratio = (float)drillLevel / (float)maxDurability;
                        MiningRemainingDelay -= elapsed * ratio;
                    }
                    else
                    {
                        // Mining this material doesn't benefit from the upgrade.
                        MiningRemainingDelay -= elapsed;
                    }

                    // When the countdown runs out, two mine messages go out, one at the avatar's
                    // tile and one at the projected target. The delay then resets to a full
                    // MiningDelay without carrying over the overshoot, so at most one pair is sent
                    // per frame.
                    if (MiningRemainingDelay <= 0)
                    {
                        var radius = MINING_RADIUS_ROUND;
                        // Precision swaps the round radius for a square radius. The diagonal test
                        // uses the mouse direction even when a gamepad is active.
                        if (precision)
                        {
                            if (Utils.IsDiagonal(Utils.GetEightWayDirection(Game.World.GetGlobalMousePosition() - Avatars.LocalAvatar.GlobalPosition)))
                            {
                                radius = MINING_RADIUS_SQUARE_DIAGONAL;
                            }
                            else
                            {
                                radius = MINING_RADIUS_SQUARE;
                            }
                        }

                        var specificTypeId = specific ? SpecificMaterialTypeId : (short)-1;

                        // Mine tile beneath avatar

                        ClientMsg_Mine.SendMessage(
                            avatar.TilePos,
                            precision,
                            radius,
                            playerId,
                            isSpecific: specificTypeId != -1,
                            specificMaterialTypeId: specificTypeId,
                            tick: Game.Tick);

                        // Mine tile in front of avatar, when the stick points somewhere

                        if (drillTarget != Vector2.Zero)
                        ClientMsg_Mine.SendMessage(
                            drillTarget,
                            precision,
                            radius,
                            playerId,
                            isSpecific: specificTypeId != -1,
                            specificMaterialTypeId: specificTypeId,
                            tick: Game.Tick);

                        // Reset delay

                        MiningRemainingDelay = MiningDelay;
                    }

                    // While drilling, the drill sprite moves forward and its speed scale ramps
                    // toward MaxDrillSpeed by DRILL_LERP_RATE each frame.
                    avatar.DrillAnim.Position = DRILL_FORWARD_OFFSET;
                    avatar.DrillAnim.Play(Strings.GetNumberString(drillLevel));
                    CurrentDrillSpeed = Mathf.Lerp(CurrentDrillSpeed, MaxDrillSpeed, DRILL_LERP_RATE);
                    avatar.DrillAnim.SpeedScale = CurrentDrillSpeed;
                }
                else
                {
                    // Releasing the drill restores the full delay, so the next press waits a whole
                    // MiningDelay unless the target hardness is 0. The spin speed eases back
                    // toward 0.
                    MiningRemainingDelay = MiningDelay;
                    avatar.DrillAnim.Position = DRILL_DEFAULT_OFFSET;
                    avatar.DrillAnim.Play(Strings.GetNumberString(drillLevel));
                    CurrentDrillSpeed = Mathf.Lerp(CurrentDrillSpeed, 0, DRILL_LERP_RATE);
                    avatar.DrillAnim.SpeedScale = CurrentDrillSpeed;
                }

                // KB_Put works alongside the drill and uses the hand brush size.
                if (Input.IsActionPressed("KB_Put"))
                {
                    ClientMsg_PutMultiple.SendMessage(mTilePos, precision, Game.LocalPlayerSaveData.HandBrushSize, Game.Inventory.CurrentInventorySlotId, playerId, Game.Tick, force: false);
                }
            }
            else if (ToolbarHUD.CurrentToolType.Name == "Teledrill")
            {
                // The Teledrill mines at the mouse tile on every held frame, with no hardness
                // check or countdown. It shares CurrentDrillSpeed with the Drill.
                if (Input.IsActionPressed("LMB") || Input.IsActionPressed("Joypad_ActionRight"))
                {
                    Audio.Stop(AudioCueTypes.DRILL_WIND_DOWN);
                    Audio.Play(AudioCueTypes.DRILL_LOOP_1);
                    IsDrillSpinning = true;

                    var radius = MINING_RADIUS_ROUND;
                    if (precision)
                    {
                        if (Utils.IsDiagonal(Utils.GetEightWayDirection(Game.World.GetGlobalMousePosition() - Avatars.LocalAvatar.GlobalPosition)))
                        {
                            radius = MINING_RADIUS_SQUARE_DIAGONAL;
                        }
                        else
                        {
                            radius = MINING_RADIUS_SQUARE;
                        }
                    }

                    var specificTypeId = specific ? SpecificMaterialTypeId : (short)-1;
                    ClientMsg_Mine.SendMessage(mTilePos, precision, radius, playerId, isSpecific: specificTypeId != -1, specificMaterialTypeId: specificTypeId, tick: Game.Tick);

                    avatar.TeleDrillAnim.Play("Drill");
                    CurrentDrillSpeed = Mathf.Lerp(CurrentDrillSpeed, MaxDrillSpeed, DRILL_LERP_RATE);
                    avatar.TeleDrillAnim.SpeedScale = CurrentDrillSpeed;
                }
                else
                {
                    avatar.TeleDrillAnim.Play("Drill");
                    CurrentDrillSpeed = Mathf.Lerp(CurrentDrillSpeed, 0, DRILL_LERP_RATE);
                    avatar.TeleDrillAnim.SpeedScale = CurrentDrillSpeed;
                }

                if (Input.IsActionPressed("KB_Put"))
                {
                    ClientMsg_PutMultiple.SendMessage(mTilePos, precision, Game.LocalPlayerSaveData.HandBrushSize, Game.Inventory.CurrentInventorySlotId, playerId, Game.Tick, force: false);
                }
            }
            else if ((ToolbarHUD.CurrentToolType.Name == "Hammer" || ToolbarHUD.CurrentToolType.Name == "Morph Hammer") && !canInteractWithHud && !SuppressUntilMouseReleased)
            {
                // Holding precision starts a drag at the mouse tile without a click. Each frame
                // the drag end follows the mouse, and pressing LMB commits one build from start to
                // end. Releasing precision or hovering the HUD cancels. Without precision, a held
                // LMB builds the single mouse tile on every frame.
                ProcessHammer(elapsed);

                // True for the Morph Hammer. It is passed as the build message's final argument,
                // the same flag name the crowbar branch uses.
                var crowbarMorphMode = ToolbarHUD.CurrentToolType.Name == "Morph Hammer";

                if (Input.IsActionJustPressed("KB_Rotate"))
                {
                    HammerStateHUD.Rotate();
                }

                if (IsDrawingLine)
                {
                    if (canInteractWithHud)
                    {
                        StopDrawingLine();
                    }
                    else if (!precision)
                    {
                        StopDrawingLine();
                    }
                    else if (Input.IsActionPressed("LMB") || Input.IsActionPressed("Joypad_ActionRight"))
                    {
                        ClientMsg_Build.SendMessage(
                            playerId,
                            LineStartPos.Value,
                            LineEndPos.Value,
                            Game.Inventory.CurrentMaterialTypeId,
                            Game.Inventory.CurrentInventorySlotId,
                            HammerStateHUD.Rotations,
                            Game.LocalPlayerSaveData.HammerStyle,
                            Utils.IsRectangle(Game.LocalPlayerSaveData.HammerShape),
                            Game.LocalPlayerSaveData.HammerFilled,
                            tick: Game.Tick,
                            crowbarMorphMode);
                        StopDrawingLine();

                        // Stops the same held LMB from building single tiles or starting another
                        // drag until it is released.
                        SuppressUntilMouseReleased = true;
                    }
                    else
                    {
                        UpdateDrawingLine(Utils.GetTileMousePosition());
                    }
                }
                else if (!canInteractWithHud && precision)
                {
                    StartDrawingLine(mTilePos);
                }
                else if (Input.IsActionPressed("LMB") || Input.IsActionPressed("Joypad_ActionRight"))
                {
                    var typeId = Game.Inventory.CurrentMaterialTypeId;
                    // Start and end are the same tile, so the build covers one cell. It is sent on
                    // every frame LMB stays held.
                    ClientMsg_Build.SendMessage(
                        playerId,
                        mTilePos,
                        mTilePos,
                        typeId,
                        Game.Inventory.CurrentInventorySlotId,
                        HammerStateHUD.Rotations,
                        Game.LocalPlayerSaveData.HammerStyle,
                        Utils.IsRectangle(Game.LocalPlayerSaveData.HammerShape),
                        Game.LocalPlayerSaveData.HammerFilled,
                        tick: Game.Tick,
                        crowbarMorphMode);
                }

                if (Input.IsActionPressed("KB_Put"))
                {
                    ClientMsg_PutMultiple.SendMessage(mTilePos, precision, Game.LocalPlayerSaveData.HandBrushSize, Game.Inventory.CurrentInventorySlotId, playerId, Game.Tick, force: false);
                }
            }
            else if ((ToolbarHUD.CurrentToolType.Name == "Crowbar" || ToolbarHUD.CurrentToolType.Name == "Mega Crowbar") && !SuppressUntilMouseReleased)
            {
                // The crowbar uses the same drag flow as the hammer, with the Mega Crowbar setting
                // the morph flag. Single-tile prying repeats while LMB is held and plays the
                // hammer sound each time.
                var crowbarMorphMode = ToolbarHUD.CurrentToolType.Name == "Mega Crowbar";

                ProcessCrowbar(elapsed);

                if (IsDrawingLine)
                {
                    if (canInteractWithHud)
                    {
                        StopDrawingLine();
                    }
                    else if (!precision)
                    {
                        StopDrawingLine();
                    }
                    else if (Input.IsActionPressed("LMB") || Input.IsActionPressed("Joypad_ActionRight"))
                    {
                        ClientMsg_Crowbar.SendMessage(
                            playerId,
                            LineStartPos.Value,
                            LineEndPos.Value,
                            Game.LocalPlayerSaveData.CrowbarStyle,
                            Game.LocalPlayerSaveData.CrowbarShape,
                            Game.LocalPlayerSaveData.CrowbarFilled,
                            tick: Game.Tick,
                            crowbarMorphMode);

                        StopDrawingLine();

                        SuppressUntilMouseReleased = true;
                    }
                    else
                    {
                        UpdateDrawingLine(Utils.GetTileMousePosition());
                    }
                }
                else if (!canInteractWithHud && precision)
                {
                    StartDrawingLine(mTilePos);
                }
                else if (Input.IsActionPressed("LMB") || Input.IsActionPressed("Joypad_ActionRight"))
                {
                    ClientMsg_Crowbar.SendMessage(
                        playerId,
                        mTilePos,
                        mTilePos,
                        Game.LocalPlayerSaveData.CrowbarStyle,
                        Game.LocalPlayerSaveData.CrowbarShape,
                        Game.LocalPlayerSaveData.CrowbarFilled,
                        tick: Game.Tick,
                        crowbarMorphMode);

                    Audio.Play(AudioCueTypes.HAMMER);
                }

                if (Input.IsActionPressed("KB_Put"))
                {
                    ClientMsg_PutMultiple.SendMessage(mTilePos, precision, Game.LocalPlayerSaveData.HandBrushSize, Game.Inventory.CurrentInventorySlotId, playerId, Game.Tick, force: false);
                }
            }
            else if (ToolbarHUD.CurrentToolType.Name == "Wrench" && !canInteractWithHud && !SuppressUntilMouseReleased)
            {
                // The Wrench uses the drag flow to program every cell along the dragged line or
                // rectangle. Without precision, a single click programs the mouse tile once.
                if (IsDrawingLine)
                {
                    if (canInteractWithHud)
                    {
                        StopDrawingLine();
                    }
                    else if (!precision)
                    {
                        StopDrawingLine();
                    }
                    else if (Input.IsActionPressed("LMB") || Input.IsActionPressed("Joypad_ActionRight"))
                    {
                        TryProgramMultipleCells();
                        StopDrawingLine();

                        SuppressUntilMouseReleased = true;
                    }
                    else
                    {
                        UpdateDrawingLine(Utils.GetTileMousePosition());
                    }
                }
                else if (!canInteractWithHud && precision)
                {
                    StartDrawingLine(mTilePos);
                }
                else if (Input.IsActionJustPressed("LMB") || Input.IsActionJustPressed("Joypad_ActionRight"))
                {
                    TryProgramSingleCell(mTilePos);
                }

                if (Input.IsActionPressed("KB_Put"))
                {
                    ClientMsg_PutMultiple.SendMessage(mTilePos, precision, Game.LocalPlayerSaveData.HandBrushSize, Game.Inventory.CurrentInventorySlotId, playerId, Game.Tick, force: false);
                }
            }
            else if (ToolbarHUD.CurrentToolType.Name == "Blender Gun")
            {
                if (Input.IsActionPressed("LMB") || Input.IsActionPressed("Joypad_ActionRight"))
                {
                    // The start sound only plays on the first firing frame. The loop sound is
                    // requested on every firing frame.
                    if (!IsBlenderGunSpinning)
                    {
                        Audio.Play(AudioCueTypes.BLENDER_START);
                    }

                    Audio.Stop(AudioCueTypes.BLENDER_STOP);
                    Audio.Play(AudioCueTypes.BLENDER_LOOP);

                    IsBlenderGunSpinning = true;
                    // The blender message goes out on every held frame using the blender brush
                    // size, not the hand brush size.
                    ClientMsg_BlenderGun.SendMessage(mTilePos, Game.LocalPlayerSaveData.BlenderBrushSize, playerId, Game.Tick);
                    CurrentBlenderGunSpeed = Mathf.Lerp(CurrentBlenderGunSpeed, MaxBlenderGunSpeed, DRILL_LERP_RATE);
                    avatar.BlenderGunAnim.SpeedScale = CurrentBlenderGunSpeed;
                }
                else
                {
                    CurrentBlenderGunSpeed = Mathf.Lerp(CurrentBlenderGunSpeed, 0, DRILL_LERP_RATE);
                    avatar.BlenderGunAnim.SpeedScale = CurrentBlenderGunSpeed;
                }

                // The spin animation always plays; the lerped speed scale alone makes it look
                // stopped or spinning.
                Avatars.LocalAvatar.BlenderGunAnim.Play("spin");

                if (Input.IsActionPressed("KB_Put"))
                {
                    ClientMsg_PutMultiple.SendMessage(mTilePos, precision, Game.LocalPlayerSaveData.BlenderBrushSize, Game.Inventory.CurrentInventorySlotId, playerId, Game.Tick, force: false);
                }
            }
            else if (ToolbarHUD.CurrentToolType.Name == "Firestarter")
            {
                if (Input.IsActionJustPressed("LMB") || Input.IsActionJustPressed("Joypad_ActionRight"))
                {
                    // The Firestarter fires once per press at ProjectedFirestarterTarget with a
                    // size of 2.
                    ClientMsg_Firestarter.SendMessage(ProjectedFirestarterTarget, 2, playerId, Game.Tick);
                    Avatars.LocalAvatar.FirestarterAnim.Play("Activate");
                }

                if (Input.IsActionPressed("KB_Put"))
                {
                    // This tool's KB_Put, like that of the weapon tools below, uses the cursor's
                    // bulk size rather than a brush size from the save data.
                    ClientMsg_PutMultiple.SendMessage(mTilePos, precision, BulkSize, Game.Inventory.CurrentInventorySlotId, playerId, Game.Tick, force: false);
                }
            }
            else if (ToolbarHUD.CurrentToolType.Name == "Laser")
            {
                // The bar animation frame follows the current electricity charge fraction. The
                // tint and the message both use the color index LaserColor + 1.
                Avatars.LocalAvatar.LaserAnim.Play(Strings.GetNumberString(Laser.GetBarAnimLevel(Simulation.ElectricityChargeFrac)));

                var iconIndex = Game.LocalPlayerSaveData.LaserColor + 1;
                Avatars.LocalAvatar.LaserAnim.Modulate = Laser.GetColor(iconIndex);
                // The laser fires on every held frame while any charge remains, from the avatar's
                // laser origin toward the mouse tile with the saved width.
                if ((Input.IsActionPressed("LMB") || Input.IsActionPressed("Joypad_ActionRight")) && Simulation.ElectricityCurrentCharge > 0)
                {
                    var origin = Utils.GlobalToTileposI(Avatars.LocalAvatar.LaserOrigin.GlobalPosition);

                    ClientMsg_Laser.SendMessage(playerId, origin, mTilePos, iconIndex, Game.LocalPlayerSaveData.LaserWidth, Game.Tick);
                }

                if (Input.IsActionPressed("KB_Put"))
                {
                    ClientMsg_PutMultiple.SendMessage(mTilePos, precision, BulkSize, Game.Inventory.CurrentInventorySlotId, playerId, Game.Tick, force: false);
                }
            }
            else if (ToolbarHUD.CurrentToolType.Name == "Freeze Ray")
            {
                // The Freeze Ray sends on every held frame while charge remains, from its own
                // origin node, with a fixed value of 1.
                if ((Input.IsActionPressed("LMB") || Input.IsActionPressed("Joypad_ActionRight")) && Simulation.ElectricityCurrentCharge > 0)
                {
                    var origin = Utils.GlobalToTileposI(Avatars.LocalAvatar.FreezeRayOrigin.GlobalPosition);

                    ClientMsg_FreezeRay.SendMessage(playerId, origin, mTilePos, 1, Game.Tick);
                }

                if (Input.IsActionPressed("KB_Put"))
                {
                    ClientMsg_PutMultiple.SendMessage(mTilePos, precision, BulkSize, Game.Inventory.CurrentInventorySlotId, playerId, Game.Tick, force: false);
                }
            }
            else if (ToolbarHUD.CurrentToolType.Name == "Electrolyzer")
            {
                // The Electrolyzer follows the same held-and-charged pattern as the Freeze Ray,
                // from its own origin node.
                if ((Input.IsActionPressed("LMB") || Input.IsActionPressed("Joypad_ActionRight")) && Simulation.ElectricityCurrentCharge > 0)
                {
                    var origin = Utils.GlobalToTileposI(Avatars.LocalAvatar.ElectrolyzerOrigin.GlobalPosition);

                    ClientMsg_Electrolyzer.SendMessage(playerId, origin, mTilePos, 1, Game.Tick);
                }

                if (Input.IsActionPressed("KB_Put"))
                {
                    ClientMsg_PutMultiple.SendMessage(mTilePos, precision, BulkSize, Game.Inventory.CurrentInventorySlotId, playerId, Game.Tick, force: false);
                }
            }
            else if (ToolbarHUD.CurrentToolType.Name == "Rocket Launcher")
            {
                // The Rocket Launcher fires once per press, from the launcher node toward the
                // mouse tile.
                if (Input.IsActionJustPressed("LMB") || Input.IsActionJustPressed("Joypad_ActionRight"))
                {
                    var origin = Utils.GlobalToTileposI(Avatars.LocalAvatar.RocketLauncher.GlobalPosition);

                    ClientMsg_LaunchRocket.SendMessage(playerId, origin, mTilePos, Game.Tick, ProjectileType.Rocket);
                }

                if (Input.IsActionPressed("KB_Put"))
                {
                    ClientMsg_PutMultiple.SendMessage(mTilePos, precision, BulkSize, Game.Inventory.CurrentInventorySlotId, playerId, Game.Tick, force: false);
                }
            }
            else if (ToolbarHUD.CurrentToolType.Name == "Nuke Launcher")
            {
                // The nuke uses the same launch message as rockets, from the nuke origin, with the
                // Nuke projectile type.
                if (Input.IsActionJustPressed("LMB") || Input.IsActionJustPressed("Joypad_ActionRight"))
                {
                    var origin = Utils.GlobalToTileposI(Avatars.LocalAvatar.NukeOrigin.GlobalPosition);

                    ClientMsg_LaunchRocket.SendMessage(playerId, origin, mTilePos, Game.Tick, ProjectileType.Nuke);
                }

                if (Input.IsActionPressed("KB_Put"))
                {
                    ClientMsg_PutMultiple.SendMessage(mTilePos, precision, BulkSize, Game.Inventory.CurrentInventorySlotId, playerId, Game.Tick, force: false);
                }
            }
            else if (ToolbarHUD.CurrentToolType.Name == "Water Balloon")
            {
                var leftButtonHeld = Input.IsActionPressed("LMB") || Input.IsActionPressed("Joypad_ActionRight");

                // The release check comes before the held check. On the release frame LMB no
                // longer counts as held, so the charge does not grow before the throw. The balloon
                // carries the selected material and the accumulated amount as its bulk size.
                if (Input.IsActionJustReleased("LMB") || Input.IsActionJustReleased("Joypad_ActionRight"))
                {
                    var materialTypeId = Game.Inventory.CurrentMaterialTypeId;
                    var origin = Utils.GlobalToTileposI(Avatars.LocalAvatar.WaterBalloonOrigin.GlobalPosition);

                    ClientMsg_LaunchRocket.SendMessage(
                        playerId,
                        origin,
                        mTilePos,
                        Game.Tick,
                        ProjectileType.WaterBalloon,
                        materialTypeId: materialTypeId,
                        bulkSize: WaterBalloonAmount);

                    WaterBalloonAmount = WATER_BALLOON_BASE_AMOUNT;
                    RefreshWaterBalloonSize();
                }
                else if (leftButtonHeld)
                {
                    WaterBalloonAmount += WATER_BALLOON_AMOUNT_PER_FRAME;
                    RefreshWaterBalloonSize();
                }

                if (Input.IsActionPressed("KB_Put"))
                {
                    ClientMsg_PutMultiple.SendMessage(mTilePos, precision, BulkSize, Game.Inventory.CurrentInventorySlotId, playerId, Game.Tick, force: false);
                }
            }
            else if (ToolbarHUD.CurrentToolType.Name == "TeleportationBelt")
            {
                if (Input.IsActionJustPressed("LMB") || Input.IsActionJustPressed("Joypad_ActionRight"))
                {
                    // Teleporting needs 400 charge. The avatar jumps to the spaceship's position
                    // only when spending succeeds.
                    if (Simulation.ElectricityCurrentCharge >= 400 && Simulation.TrySpendElectricity(400))
                    {
                        Game.LocalAvatar.GlobalPosition = Game.World.Spaceship.GlobalPosition;
                        Audio.Play(AudioCueTypes.TELEPORT);
                    }
                }
            }
            else if (ToolbarHUD.CurrentToolType.Name == "Teleporter")
            {
                if (Input.IsActionJustPressed("LMB") || Input.IsActionJustPressed("Joypad_ActionRight"))
                {
                    // Same 400-charge cost as the belt, but the destination is the mouse tile
                    // converted to global coordinates.
                    if (Simulation.ElectricityCurrentCharge >= 400 && Simulation.TrySpendElectricity(400))
                    {
                        Game.LocalAvatar.GlobalPosition = Utils.TileposToGlobal(mTilePos);
                        Audio.Play(AudioCueTypes.TELEPORT);
                    }
                }
            }
            else if (ToolbarHUD.CurrentToolType.Name == "Blueprint")
            {
                var LMBPressed = Input.IsActionJustPressed("LMB") || Input.IsActionJustPressed("Joypad_ActionRight");
                var LMBHeld = Input.IsActionPressed("LMB") || Input.IsActionPressed("Joypad_ActionRight");

                var blueprint = Game.Inventory.GetCurrentBlueprint();
                var blueprintExists = blueprint != null;

                // Rotate and flip keys update the blueprint HUD's orientation every frame, before
                // placement reads it.
                var rotating = Input.IsActionJustPressed("KB_Rotate");
                var flipX = Input.IsActionJustPressed("KB_FlipX");
                var flipY = Input.IsActionJustPressed("KB_FlipY");
                if (rotating)
                {
                    BlueprintStateHUD.Rotate();
                }

                if (flipX)
                {
                    BlueprintStateHUD.FlipX();
                }

                if (flipY)
                {
                    BlueprintStateHUD.FlipY();
                }

                // Unlike the hammer, a blueprint capture drag starts on an LMB press and commits
                // when LMB is released. A region is only captured when no blueprint is in the slot
                // and valid pixels exist inside it.
                if (IsDrawingLine)
                {
                    if (canInteractWithHud)
                    {
                        StopDrawingLine();
                    }
                    else if (!LMBHeld)
                    {
                        if (!blueprintExists)
                        {
                            if (Blueprint.DoValidPixelsExistInPotentialCaptureRegion((Vector2I)LineStartPos.Value, (Vector2I)LineEndPos.Value, isEditor: false))
                            {
                                var newBlueprint = new Blueprint((Vector2I)LineStartPos.Value, (Vector2I)LineEndPos.Value, isEditor: false);
                                Blueprints.AddNewLocalBlueprint(newBlueprint);
                                Game.Inventory.AssignBlueprintToCurrentSlot(newBlueprint);
                            }
                        }

                        StopDrawingLine();
                        SuppressUntilMouseReleased = true;
                    }
                    else
                    {
                        UpdateDrawingLine(Utils.GetTileMousePosition());
                    }
                }
                else if (!canInteractWithHud && !blueprintExists && LMBPressed)
                {
                    StartDrawingLine(mTilePos);
                }
                else if (LMBPressed && blueprintExists)
                {
                    // The build origin is the mouse tile minus the oriented blueprint size. For
                    // example, an offset of (10,6) with the mouse at (50,40) builds from (40,34).
                    var totalOffset = Utils.ApplyOrientation(new Vector2I((int)blueprint.Width, (int)blueprint.Height), BlueprintStateHUD.CurrentOrientation);
                    var pos = mTilePos - totalOffset;
                    var built = false;

                    // In free-build mode the cost check is skipped. Otherwise the blueprint builds
                    // only if its cost is paid from the local snapshot.
                    if (Game.IsFreeToBuildBlueprint)
                    {
                        built = true;
                    }
                    else
                    {
                        built = blueprint.TrySpendCost(Game.LocalPlayerSnapshot, pos, BlueprintStateHUD.CurrentOrientation);
                    }

                    if (built)
                    {
                        blueprint.Build(pos, BlueprintStateHUD.CurrentOrientation, overwrite: false);
                    }
                }
                else if (Input.IsActionPressed("RMB"))
                {
                    Game.Inventory.ClearCurrentBlueprintSlot();
                }
            }
            else if (ToolbarHUD.CurrentToolType.Name == "Burrower Key")
            {
                // The Burrower Key switches the avatar into spaceship mode and the ship into
                // flying mode. From then on Process handles steering through the spaceship branch
                // above.
                if (Input.IsActionJustPressed("LMB"))
                {
                    avatar.SetSpaceshipMode(true);
                    Game.World.Spaceship.SetFlyingMode();
                }
            }
            else
            {
                // Any other tool falls back to its own TryUse on an LMB press, and the result is
                // logged.
                if (Input.IsActionJustPressed("LMB"))
                {
                    var result = ToolbarHUD.CurrentToolType.TryUse(player, avatar);
                    GD.Print($"Toolbar tool {ToolbarHUD.CurrentToolType.Name} used: {result}");
                }
            }
        }

        // Selecting any tool other than the Burrower Key turns burrower mode off.
        if (ToolbarHUD.CurrentToolType.Name is not "Burrower Key")
        {
            if (avatar.BurrowerActive)
            {
                avatar.SetBurrowerMode(false);
            }
        }

        // The laser slot's charge bar is refreshed on every gameplay frame, whichever tool is
        // selected.
        var laserToolbarSlot = ToolbarHUD.GetLaserSlot();
        if (laserToolbarSlot is not null)
        {
            laserToolbarSlot.RefreshLaserBar();
        }

        if (Input.IsActionJustPressed("ToggleHelmet") && Utils.HasUpgrade("Helmet"))
        {
            ToggleHelmet();
        }

        // The jetpack toggle has no upgrade check. The tutorial reads this value below.
        var toggleJetpack = Input.IsActionJustPressed("ToggleJetpack") || Input.IsActionJustPressed("Joypad_ToggleJetpack");
        if (toggleJetpack)
        {
            ToggleJetpack();
        }

        // The mouse angle in radians, together with the swing state of the hammer or crowbar when
        // one is selected, sets how the held tool is drawn.
        var mouseAngle = Mathf.Atan2(vec.Y, vec.X);
        var toolState = ToolState.Idle;

        if (ToolbarHUD.CurrentToolType.Name == "Hammer" || ToolbarHUD.CurrentToolType.Name == "Morph Hammer")
        {
            toolState = CurrentHammerState;
        }

        if (ToolbarHUD.CurrentToolType.Name == "Crowbar" || ToolbarHUD.CurrentToolType.Name == "Mega Crowbar")
        {
            toolState = CurrentCrowbarState;
        }

        Avatars.LocalAvatar.CurrentAvatarTool?.SetOrientation(mouseAngle, toolState);

        // KB_Up also counts as jump, both held and just pressed.
        var jump = IsActionPressed("KB_Jump", "Joypad_Jump") || Input.IsActionPressed("KB_Up");
        var jumpJustPressed = IsActionJustPressed("KB_Jump", "Joypad_Jump") || Input.IsActionJustPressed("KB_Up");

        // Tutorial subgoals for the current step are checked from this frame's inputs and
        // inventory. TryCompleteSubgoal is called again on later frames whenever its condition
        // still holds.
        if (!Game.LocalProfile.TutorialComplete)
        {
            if (Game.LocalProfile.TutorialStep == 0)
            {
                if (up)
                {
                    TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.PressUp);
                }

                if (down)
                {
                    TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.PressDown);
                }

                if (left)
                {
                    TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.PressLeft);
                }

                if (right)
                {
                    TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.PressRight);
                }

                if (toggleJetpack)
                {
                    TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.ToggleHoverMode);
                }
            }

            if (Game.LocalProfile.TutorialStep == 1)
            {
                if (nextSlot)
                {
                    TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.PressNextMaterial);
                }

                if (prevSlot)
                {
                    TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.PressPrevMaterial);
                }

                if (nextTool)
                {
                    TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.PressNextTool);
                }

                if (prevTool)
                {
                    TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.PressPrevTool);
                }
            }

            if (Game.LocalProfile.TutorialStep == 2)
            {
                var hand = ToolbarHUD.CurrentToolType.Name == "Hand";
                if (hand)
                {
                    if (Input.IsActionPressed("LMB"))
                    {
                        var pickupable = IsHoveringPickupableMaterial();
                        if (pickupable)
                        {
                            TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.PickUp);
                        }
                    }

                    if (Input.IsActionPressed("RMB"))
                    {
                        var canDrop = Game.Inventory.CurrentMaterialTypeId != -1;
                        if (canDrop)
                        {
                            TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.Drop);
                        }
                    }
                }
            }

            if (Game.LocalProfile.TutorialStep == 3)
            {
                // Step 3 compares held flint and pyrite with the first Firestarter upgrade tier's
                // costs and checks subgoals by fixed index: 0 for flint, 1 for pyrite, 3 for the
                // upgrade.
                var costAssoc = Upgrades.GetUpgrade("Firestarter").UpgradeCosts[0];

                if (!TutorialGoal.Subgoals[0].IsComplete)
                {
                    if (costAssoc.Costs.TryGetValue(Materials.FLINT, out var neededFlint))
                    {
                        var currentFlint = Game.LocalPlayerSnapshot.GetAmountOfMaterial(Materials.FLINT);
                        if (currentFlint >= neededFlint)
                        {
                            TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.GetFlint);
                        }
                    }
                }

                if (!TutorialGoal.Subgoals[1].IsComplete)
                {
                    if (costAssoc.Costs.TryGetValue(Materials.PYRITE, out var neededPyrite))
                    {
                        var currentPyrite = Game.LocalPlayerSnapshot.GetAmountOfMaterial(Materials.PYRITE);
                        if (currentPyrite >= neededPyrite)
                        {
                            TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.GetPyrite);
                        }
                    }
                }

                if (!TutorialGoal.Subgoals[3].IsComplete)
                {
                    if (Utils.HasUpgrade("Firestarter"))
                    {
                        TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.UpgradeFirestarter);
                    }
                }
            }

            if (Game.LocalProfile.TutorialStep == 4)
            {
                // Step 4 completes GetCopper once held copper reaches the first Drill tier's
                // copper cost, and the upgrade subgoal once the Drill level is at least 1.
                var costAssoc = Upgrades.GetUpgrade("Drill").UpgradeCosts[0];

                if (!TutorialGoal.Subgoals[3].IsComplete)
                {
                    if (costAssoc.Costs.TryGetValue(Materials.COPPER, out var neededCopper))
                    {
                        var currentCopper = Game.LocalPlayerSnapshot.GetAmountOfMaterial(Materials.COPPER);
                        if (currentCopper >= neededCopper)
                        {
                            TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.GetCopper);
                        }
                    }
                }

                if (Game.LocalPlayerSaveData.GetUpgradeLevel("Drill") >= 1)
                {
                    TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.UpgradeCopperDrill);
                }
            }

            if (Game.LocalProfile.TutorialStep == 5)
            {
                // Step 5 does the same with iron against the first Hammer tier and the Hammer
                // level.
                var costAssoc = Upgrades.GetUpgrade("Hammer").UpgradeCosts[0];

                if (costAssoc.Costs.TryGetValue(Materials.IRON, out var neededIron))
                {
                    var currentIron = Game.LocalPlayerSnapshot.GetAmountOfMaterial(Materials.IRON);
                    if (currentIron >= neededIron)
                    {
                        TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.GetIron);
                    }
                }

                if (Game.LocalPlayerSaveData.GetUpgradeLevel("Hammer") >= 1)
                {
                    TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.UpgradeHammer);
                }
            }

            if (Utils.HasUpgrade("Help_ForgeDesign"))
            {
                TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.UnlockHelpForgeDesign);
            }
        }

        if (Input.IsActionJustPressed("KB_Unstuck"))
        {
            // Unstuck is called with 64 on the local avatar.
            Avatars.LocalAvatar.Unstuck(64);
        }

        // Runs after every paired helper this frame has had its chance to switch Device, so the UI
        // is told at most once per frame.
        if (Device != prevDevice)
        {
            OnInputDeviceChanged();
        }

        // A movement frame is only sent when a direction or jump input is active, so idle frames
        // send nothing.
        if (up || down || left || right || jump || jumpJustPressed)
        {
            var msg = new InputFrame()
            {
                JumpJustPressed = jumpJustPressed,
                JumpHeld = jump,
                Up = up,
                Down = down,
                Left = left,
                Right = right,
                Tick = Game.Tick,
            };

            ClientMsg_Movement.SendMessage(msg, Avatars.LocalAvatar.GlobalPosition);
        }
    }

    /// <summary>
    /// ForceKeyboardAndMouseControls blocks switching to gamepad; switching to mouse and keyboard
    /// is always allowed.
    /// </summary>
    public static void SetDevice(InputDevice inputDevice)
    {
        if (inputDevice is InputDevice.Gamepad)
        {
            if (Game.DeviceSettings.ForceKeyboardAndMouseControls)
            {
                return;
            }
        }

        Device = inputDevice;
    }

    /// <summary>
    /// Checks the keyboard action before the joypad action. A match switches Device to that source,
    /// so reading input through these helpers also decides which device is active.
    /// </summary>
    private static bool IsActionPressed(string kbAction, string joypadAction)
    {
        if (Input.IsActionPressed(kbAction))
        {
            SetDevice(InputDevice.MouseAndKeyboard);
            return true;
        }
        else if (Input.IsActionPressed(joypadAction))
        {
            SetDevice(InputDevice.Gamepad);
            return true;
        }

        return false;
    }

    private static bool IsActionJustPressed(string kbAction, string joypadAction)
    {
        if (Input.IsActionJustPressed(kbAction))
        {
            SetDevice(InputDevice.MouseAndKeyboard);
            return true;
        }
        else if (Input.IsActionJustPressed(joypadAction))
        {
            SetDevice(InputDevice.Gamepad);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Release-edge version of the paired helpers, with the same keyboard-first device switching.
    /// </summary>
    private static bool IsActionJustReleased(string kbAction, string joypadAction)
    {
        if (Input.IsActionJustReleased(kbAction))
        {
            SetDevice(InputDevice.MouseAndKeyboard);
            return true;
        }
        else if (Input.IsActionJustReleased(joypadAction))
        {
            SetDevice(InputDevice.Gamepad);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Refreshes the UI pieces that show device-specific prompts.
    /// </summary>
    private static void OnInputDeviceChanged()
    {
        InGameMenu.OnInputDeviceChanged();
        YouDied.RefreshRespawnLabel();
        InteractSigil.OnInputDeviceChanged();
    }

    /// <summary>
    /// Scans the circular brush mask around the mouse tile. Mask row y covers field row mouse.Y -
    /// bulkSize + y, and columns run from StartX to EndX relative to mouse.X. It returns true at
    /// the first material that is not static. Precision uses bulk size 0.
    /// </summary>
    public static bool IsHoveringPickupableMaterial()
    {
        var field = Simulation.CurrentState.Field;
        var bulkSize = Precision ? 0 : Game.LocalPlayerSaveData.HandBrushSize;
        var mTilePos = Utils.GetTileMousePosition();
        var maskCells = CircularMasks.GetMask(bulkSize);
        for (int y = 0; y < maskCells.Length; y++)
        {
            var yOffset = mTilePos.Y - bulkSize + y;
            var span = maskCells[y];
            for (int x = mTilePos.X + span.StartX; x <= mTilePos.X + span.EndX; x++)
            {
                var materialTypeId = field.Get(x, yOffset);
                if (materialTypeId == -1)
                {
                    continue;
                }

                var mat = Utils.ToMaterial(materialTypeId);
                if (mat is not null)
                {
                    if (mat.State is not MaterialState.Static)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Uses the same spiral pixel search and actor lookup as the Hand tool, so it reports exactly
    /// what a Hand click would target.
    /// </summary>
    public static bool IsHoveringInteractable()
    {
        var field = Simulation.CurrentState.Field;
        var mTilePos = Utils.GetTileMousePosition();
        var avatar = Avatars.LocalAvatar;
        var canInteract = GetInteractTilePos(field, mTilePos, avatar);
        var actor = GetInteractableActor(mTilePos);

        return canInteract is not null || actor is not null;
    }

    /// <summary>
    /// Returns the actor on that tile only if it accepts interaction from the local player,
    /// otherwise null.
    /// </summary>
    private static Actor GetInteractableActor(Vector2I mouseTilePos)
    {
        var actor = Game.World.Entities.GetActorAt(mouseTilePos.X, mouseTilePos.Y);

        if (actor is not null && actor.IsInteractable(Players.Local))
        {
            return actor;
        }

        return null;
    }

    /// <summary>
    /// Same lookup as GetInteractableActor, but filtered by whether the local player can pick the
    /// actor up.
    /// </summary>
    public static Actor GetActorThatCanBePickedUp()
    {
        var mouseTilePos = Utils.GetTileMousePosition();
        var actor = Game.World.Entities.GetActorAt(mouseTilePos.X, mouseTilePos.Y);

        if (actor is not null && actor.CanBePickedUp(Players.Local))
        {
            return actor;
        }

        return null;
    }

    /// <summary>
    /// Searches a square spiral of GetSpiralSize cells, counting the center, and returns the first
    /// interactable pixel found, or null. The direction turns with (dx,dy) = (-dy,dx), and the leg
    /// length grows after every second turn. From (0,0) the order is (1,0), (1,1), (0,1), (-1,1),
    /// (-1,0), (-1,-1), (0,-1), (1,-1), so a size of 9 covers the 3×3 block. A size of 1 or less
    /// checks only the center.
    /// </summary>
    public static Vector2I? GetInteractTilePos(SimField field, Vector2 mouseTilePos, Avatar avatar)
    {
        // Get bulk size

        var bulkSize = Cursors.Local.GetSpiralSize();

        // Scan spiral outward from cursor to find closest interactable pixel.

        var mouse = new Vector2I((int)mouseTilePos.X, (int)mouseTilePos.Y);
        int x = mouse.X;
        int y = mouse.Y;
        if (IsPixelInteractable(field, x, y))
        {
            return mouse;
        }

        int dx = 1, dy = 0; // Start with the first move to the right
        int len = 1;        // Steps to move in the current direction
        int steps = 0;      // Steps taken in the current direction

        for (int i = 0; i < bulkSize - 1; i++)
        {
            // Move to the next point
            x += dx;
            y += dy;
            steps++;

            // Check if we need to change direction
            if (steps == len)
            {
                steps = 0;
                (dx, dy) = (-dy, dx); // Rotate 90 degrees

                // Increase the step length after every two turns
                if (dy == 0)
                {
                    len++;
                }
            }

            if (IsPixelInteractable(field, x, y))
            {
                return new Vector2I(x, y);
            }
        }

        // The entire spiral contained no interactables

        return null;
    }

    /// <summary>
    /// Negative ids are empty cells. An id with no material logs an error and is also erased from
    /// the field by setting the cell to -1.
    /// </summary>
    private static bool IsPixelInteractable(SimField field, int x, int y)
    {
        var materialTypeId = field.Get(x, y);
        if (materialTypeId < 0)
        {
            return false;
        }

        var baseMaterial = Utils.ToMaterial(materialTypeId);
        if (baseMaterial is null)
        {
            GD.PrintErr($"IsPixelInteractable: material not found for materialTypeId = {materialTypeId} at ({x}, {y})");
            field.Set(x, y, -1);
            return false;
        }

        return baseMaterial.IsInteractable;
    }

    /// <summary>
    /// Sends an Interact command for the cell when its material is interactable and returns whether
    /// one was sent. Both -1 and -2 count as empty.
    /// </summary>
    private static bool TryInteractWithPixel(SimField field, int x, int y)
    {
        var materialTypeId = field.Get(x, y);
        if (materialTypeId == -2 || materialTypeId == -1)
        {
            return false;
        }

        var baseMaterial = Utils.ToMaterial(materialTypeId);
        if (baseMaterial.IsInteractable)
        {
            var msg = new SimInput()
            {
                Command = SimCommand.Interact,
                X = (int)x,
                Y = (int)y,
                PlayerID = Avatars.LocalPlayerId,
                Tick = Game.Tick,
            };

            ClientMsg_Interact.SendMessage(msg, Game.Tick);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Chooses the selection window mode from a filter or sensor id, whether it is the base id or
    /// one of its offset variants. Empty ids and every other material give None.
    /// </summary>
    private static SelectMaterialWindowMode GetSelectMaterialWindowModeForHoveredMaterial(short hoveredMaterialTypeId)
    {
        if (hoveredMaterialTypeId is -1 or -2)
        {
            return SelectMaterialWindowMode.None;
        }

        if (hoveredMaterialTypeId == Materials.MATCH_FILTER || BaseMaterial.IsMatchFilterOffset(hoveredMaterialTypeId))
        {
            return SelectMaterialWindowMode.MatchFilter;
        }

        if (hoveredMaterialTypeId == Materials.NON_MATCH_FILTER || BaseMaterial.IsNonMatchFilterOffset(hoveredMaterialTypeId))
        {
            return SelectMaterialWindowMode.NonMatchFilter;
        }

        if (hoveredMaterialTypeId == Materials.SENSOR || BaseMaterial.IsSensorOffset(hoveredMaterialTypeId))
        {
            return SelectMaterialWindowMode.Sensor;
        }

        return SelectMaterialWindowMode.None;
    }

    /// <summary>
    /// Collects the drag cells as a rectangle or a line according to WrenchShape and groups the
    /// programmable ones by their ProgrammableDelegate. The largest group alone is sent to its
    /// window. For example, a line crossing 3 sensors and 2 heating elements queues only the 3
    /// sensors.
    /// </summary>
    private static void TryProgramMultipleCells()
    {
        if (LineStartPos is null || LineEndPos is null)
        {
            GD.PrintErr("TryProgramMultipleCells: LineStartPos or LineEndPos is null");
            return;
        }

        var startPos = (Vector2I)LineStartPos.Value;
        var endPos = (Vector2I)LineEndPos.Value;
        var cells = Game.LocalPlayerSaveData.WrenchShape ? Utils.GetRectPos(startPos, endPos) : Utils.GetLinePos(startPos, endPos);

        // Filter down to the top common programmable type so that the caller only needs to do dialogs for that type.

        var progrableSets = new Dictionary<string, List<Vector2I>>();
        foreach (var pos in cells)
        {
            var matTypeId = Simulation.CurrentState.Field.Get(pos.X, pos.Y);
            var mat = Utils.ToMaterial(matTypeId);
            if (mat is not null)
            {
                if (mat.IsProgrammable)
                {
                    if (!progrableSets.ContainsKey(mat.ProgrammableDelegate))
                    {
                        progrableSets[mat.ProgrammableDelegate] = [];
                    }

                    progrableSets[mat.ProgrammableDelegate].Add(pos);
                }
            }
        }

        string winningDelegate = null;
        int winningDelegateCount = 0;
        // The strict > keeps the first group to reach the top count, so ties go to whichever
        // delegate the dictionary enumerates first.
        foreach (var kvp in progrableSets)
        {
            if (kvp.Value.Count > winningDelegateCount)
            {
                winningDelegateCount = kvp.Value.Count;
                winningDelegate = kvp.Key;
            }
        }

        // No programmable cells leaves the drag without effect, apart from a log line.
        if (winningDelegateCount == 0)
        {
            GD.Print("TryProgramMultipleCells: no cells to program");
            return;
        }

        var winningSet = progrableSets[winningDelegate];
        switch (winningDelegate)
        {
            case "Match Filter":
            case "Nonmatch Filter":
            case "Sensor":
                {
                    // The list is cleared first so positions from an earlier multi-cell
                    // programming do not mix in. Each position stores its own filter or sensor
                    // mode, while the window runs in Multiple mode with no material preselected.
                    SelectMaterialWindow.ClearList();
                    foreach (var pos in winningSet)
                    {
                        var materialTypeId = Simulation.CurrentState.Field.Get(pos.X, pos.Y);
                        var windowMode = GetSelectMaterialWindowModeForHoveredMaterial(materialTypeId);
                        if (windowMode is not SelectMaterialWindowMode.None)
                        {
                            SelectMaterialWindow.AddToList(pos, windowMode);
                        }
                    }

                    Gameplay.SetCurrentWindowId(WindowId.SelectMaterialWindow);
                    Gameplay.SelectMaterialWindow.SetMode(SelectMaterialWindowMode.Multiple);
                    Gameplay.SelectMaterialWindow.SetCurrentMaterial(-1);
                    break;
                }
            case "Heating Element":
                {
                    // Heating elements queue their positions into the temperature window's list,
                    // and the current temperature is set to -1 rather than to any of the indexes
                    // that single-cell programming uses.
                    Gameplay.SetCurrentWindowId(WindowId.SelectHeatingElementTemperatureWindow);
                    foreach (var pos in winningSet)
                    {
                        var materialTypeId = Simulation.CurrentState.Field.Get(pos.X, pos.Y);
                        SelectHeatingElementTemperatureWindow.AddPositionToList(pos);
                    }

                    Gameplay.SelectHeatingElementTemperatureWindow.SetCurrentTemperature(-1);
                    break;
                }
            case "Cooling Element":
                {
                    // Cooling elements follow the same pattern as heating elements, using the
                    // cooling temperature window.
                    Gameplay.SetCurrentWindowId(WindowId.SelectCoolingElementTemperatureWindow);
                    foreach (var pos in winningSet)
                    {
                        var materialTypeId = Simulation.CurrentState.Field.Get(pos.X, pos.Y);
                        SelectCoolingElementTemperatureWindow.AddPositionToList(pos);
                    }

                    Gameplay.SelectCoolingElementTemperatureWindow.SetCurrentTemperature(-1);
                    break;
                }
            default:
                GD.PrintErr($"TryProgramMultipleCells: winning ProgrammableDelegate is unknown: {winningDelegate}");
                return;
        }
    }

    /// <summary>
    /// The material comes from the mouse tile through HoveredMaterialTypeId, and tilePos is only
    /// passed to the windows, so callers pass the mouse tile. It returns false for empty or
    /// non-programmable cells, and true once a window has been chosen, including after logging an
    /// unknown delegate.
    /// </summary>
    private static bool TryProgramSingleCell(Vector2I tilePos)
    {
        var hoveredMaterialTypeId = HoveredMaterialTypeId;
        if (hoveredMaterialTypeId == -1)
        {
            return false;
        }

        if (hoveredMaterialTypeId == -2)
        {
            return false;
        }

        var hoveredMaterial = Utils.ToMaterial(hoveredMaterialTypeId);
        if (hoveredMaterial is null)
        {
            return false;
        }

        if (!hoveredMaterial.IsProgrammable)
        {
            return false;
        }

        switch (hoveredMaterial.ProgrammableDelegate)
        {
            case "Match Filter":
                {
                    GD.Print($"Hovered material is a Match Filter, opening Select Material Window");
                    Gameplay.SetCurrentWindowId(WindowId.SelectMaterialWindow);
                    // The window is given the filter's base material id, so every offset variant
                    // of a filter opens on the same base selection.
                    var typeId = BaseMaterial.BaseId(hoveredMaterialTypeId);
                    Gameplay.SelectMaterialWindow.SetCurrentMaterial(typeId);
                    Gameplay.SelectMaterialWindow.SetCurrentPosition(tilePos);
                    Gameplay.SelectMaterialWindow.SetMode(SelectMaterialWindowMode.MatchFilter);
                }
                break;
            case "Nonmatch Filter":
                {
                    GD.Print($"Hovered material is a Non-Match Filter, opening Select Material Window");
                    Gameplay.SetCurrentWindowId(WindowId.SelectMaterialWindow);
                    var typeId = BaseMaterial.BaseId(hoveredMaterialTypeId);
                    Gameplay.SelectMaterialWindow.SetCurrentMaterial(typeId);
                    Gameplay.SelectMaterialWindow.SetCurrentPosition(tilePos);
                    Gameplay.SelectMaterialWindow.SetMode(SelectMaterialWindowMode.NonMatchFilter);
                }
                break;
            case "Sensor":
                {
                    GD.Print($"Hovered material is a Sensor, opening Select Material Window");
                    Gameplay.SetCurrentWindowId(WindowId.SelectMaterialWindow);
                    var typeId = BaseMaterial.BaseId(hoveredMaterialTypeId);
                    Gameplay.SelectMaterialWindow.SetCurrentMaterial(typeId);
                    Gameplay.SelectMaterialWindow.SetCurrentPosition(tilePos);
                    Gameplay.SelectMaterialWindow.SetMode(SelectMaterialWindowMode.Sensor);
                }
                break;
            case "Heating Element":
                {
                    Gameplay.SetCurrentWindowId(WindowId.SelectHeatingElementTemperatureWindow);
                    SelectHeatingElementTemperatureWindow.AddPositionToList(tilePos);
                    // Each heating-element material id preselects one temperature index: the 500,
                    // 1000, 1500 and 2000 variants map to 0, 1, 2 and 3.
                    if (hoveredMaterialTypeId == Materials.HEATING_ELEMENT_500)
                    {
                        Gameplay.SelectHeatingElementTemperatureWindow.SetCurrentTemperature(0);
                    }
                    else if (hoveredMaterialTypeId == Materials.HEATING_ELEMENT_1000)
                    {
                        Gameplay.SelectHeatingElementTemperatureWindow.SetCurrentTemperature(1);
                    }
                    else if (hoveredMaterialTypeId == Materials.HEATING_ELEMENT_1500)
                    {
                        Gameplay.SelectHeatingElementTemperatureWindow.SetCurrentTemperature(2);
                    }
                    else if (hoveredMaterialTypeId == Materials.HEATING_ELEMENT_2000)
                    {
                        Gameplay.SelectHeatingElementTemperatureWindow.SetCurrentTemperature(3);
                    }
                }
                break;
            case "Cooling Element":
                {
                    Gameplay.SetCurrentWindowId(WindowId.SelectCoolingElementTemperatureWindow);
                    SelectCoolingElementTemperatureWindow.AddPositionToList(tilePos);
                    // The cooling-element variants map to indexes 0, 1 and 2 in the order
                    // COOLING_ELEMENT, 150 and 273.
                    if (hoveredMaterialTypeId == Materials.COOLING_ELEMENT)
                    {
                        Gameplay.SelectCoolingElementTemperatureWindow.SetCurrentTemperature(0);
                    }
                    else if (hoveredMaterialTypeId == Materials.COOLING_ELEMENT_150)
                    {
                        Gameplay.SelectCoolingElementTemperatureWindow.SetCurrentTemperature(1);
                    }
                    else if (hoveredMaterialTypeId == Materials.COOLING_ELEMENT_273)
                    {
                        Gameplay.SelectCoolingElementTemperatureWindow.SetCurrentTemperature(2);
                    }
                }
                break;
            default:
                GD.PrintErr($"Hovered material is programmable but has an unknown ProgrammableDelegate: {hoveredMaterial.ProgrammableDelegate}");
                break;
        }

        return true;
    }
}
