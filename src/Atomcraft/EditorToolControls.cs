/*
 * Holds the map editor's tool state in static fields: selected material, brush shape and size, the
 * overwrite and fill toggles, and the current blueprint. Each frame it turns mouse input into
 * editor messages tagged with the local player id and game tick. Init must run first, because
 * every static node reference that Process, SetSelectedMaterialId, OnBrushButtonPressed and
 * SetCurrentToolType touch is resolved there. The line, rectangle, circle and blueprint tools
 * share InputManager's drag state: a press starts the drag, holding moves its end, a release acts
 * on it and stops it, and moving over the HUD cancels it. The left button uses the selected
 * material, while the right button sends -1, the value this class also uses for "no material".
 */
using System.Collections.Generic;
using Godot;

namespace Atomcraft;

public partial class EditorToolControls : Control
{
    /// <summary>
    /// SetCurrentToolType indexes this list with (int)toolType, so the entries must follow the
    /// numeric values of EditorToolType. A tool value of 7 or more would index past the end.
    /// </summary>
    private static List<Texture2D> ToolIcons = [
        ResourceLoader.Load<Texture2D>("res://Art/UI/editor_tool_paintbrush.png"),
        ResourceLoader.Load<Texture2D>("res://Art/UI/editor_tool_line.png"),
        ResourceLoader.Load<Texture2D>("res://Art/UI/editor_tool_rect.png"),
        ResourceLoader.Load<Texture2D>("res://Art/UI/editor_tool_circle.png"),
        ResourceLoader.Load<Texture2D>("res://Art/UI/editor_tool_fill.png"),
        ResourceLoader.Load<Texture2D>("res://Art/UI/editor_tool_blueprint.png"),
        ResourceLoader.Load<Texture2D>("res://Art/UI/editor_tool_bluehammer.png"),
    ];
    /// <summary>
    /// -1 means nothing is selected. The label then reads "No Material Selected", the hover marker
    /// is transparent, and the Paintbrush and Fill tools refuse to send while it stays -1.
    /// </summary>
    public static short SelectedMaterialId { get; private set; } = -1;
    private static Label SelectedMaterialLabel;
    public static EditorToolControls Instance { get; private set; }
    /// <summary>
    /// OnBrushButtonPressed indexes this list with (int)brushType, so Init must add the buttons in
    /// EditorToolBrushType order.
    /// </summary>
    private static List<EditorToolBrushButton> BrushButtons;
    public static EditorToolBrushType CurrentBrushType { get; private set; }
    private static TextureButton TextureButtonLeft;
    private static TextureButton TextureButtonRight;
    private static TextureRect ToolIcon;
    /// <summary>
    /// SetSelectedMaterialId tints this marker with the selected material's colour.
    /// SetCurrentToolType always makes it visible.
    /// </summary>
    private static TextureRect HoveredPixel;
    /// <summary>
    /// Half-transparent white dims the size arrows while the one-pixel brush is active, since
    /// SetCurrentBrushSize ignores size changes in that mode.
    /// </summary>
    private static readonly Color ONE_PIXEL_COLOR = new Color(1, 1, 1, 0.5f);
    /// <summary>
    /// The arrow handlers keep this between 1 and MAX_BRUSH_SIZE. It survives a switch to the
    /// one-pixel brush, so a later switch back to square or circle restores it.
    /// </summary>
    public static int CurrentBrushSize { get; private set; } = 1;
    private static Label CurrentBrushSizeLabel;
    private const int MAX_BRUSH_SIZE = 10;
    private static EditorToolOverwriteToggle OverwriteToggle;
    private static EditorToolFillToggle FillToggle;

    // Blueprint hud
    public static Blueprint CurrentBlueprint { get; private set; }
    private static Button ButtonLoadBlueprint;
    private static Control DrawTools;
    private static Control Blueprint;
    private static Control BlueHammer;

    /// <summary>
    /// Replaces the reference with no checks; a null argument is stored as given.
    /// </summary>
    public static void LoadCurrentBlueprint(Blueprint blueprint)
    {
        GD.Print("Loading blueprint into editor...");
        CurrentBlueprint = blueprint;
    }

    /// <summary>
    /// On a failed load the previous blueprint stays current. OnFileDialogClosed is called on both
    /// the success and failure paths, so the client always learns the dialog is gone.
    /// </summary>
    public void LoadCurrentBlueprintFromFile(string filePath) // Callable from C# && GDScript
    {
        GD.Print($"Blueprint file load selected: {filePath}");
        Blueprint loadedBlueprint = FileManager.LoadBlueprintFromFile(filePath);
        if (loadedBlueprint != null)
        {
            GD.Print("Blueprint loaded successfully from file.");
            LoadCurrentBlueprint(loadedBlueprint);
        }
        else
        {
            GD.PrintErr("Failed to load blueprint from file.");
        }
        Client.Instance.OnFileDialogClosed();
    }

    /// <summary>
    /// Every path, including the early return when there is no blueprint, ends by telling the
    /// client the dialog has closed.
    /// </summary>
    public void SaveCurrentBlueprintToFile(string filePath) // Callable from C# && GDScript
    {
        if (CurrentBlueprint == null)
        {
            GD.PrintErr("No blueprint selected to save!");
            Client.Instance.OnFileDialogClosed();
            return;
        }

        GD.Print($"Blueprint file save selected: {filePath}");
        FileManager.SaveCurrentBlueprintToFile(filePath);
        Client.Instance.OnFileDialogClosed();
    }

    /// <summary>
    /// Resolves the child nodes, wires the buttons and applies the defaults: one-pixel brush, size
    /// 1, both toggles off, Paintbrush tool. It returns this so the caller can chain it.
    /// </summary>
    public EditorToolControls Init()
    {
        GD.Print("Initializing EditorToolControls...");
        Instance = this;

        // Blueprint hud
        DrawTools = GetNode<Control>("DrawTools");
        Blueprint = GetNode<Control>("Blueprint");
        BlueHammer = GetNode<Control>("BlueHammer");

        ButtonLoadBlueprint = BlueHammer.GetNode<Button>("ButtonLoadBlueprint");
        ButtonLoadBlueprint.Pressed += InputManager.OpenLoadBlueprintDialog;

        ToolIcon = GetNode<TextureRect>("ToolIcon");
        SelectedMaterialLabel = DrawTools.GetNode<Label>("Label");

        // The three buttons go in in the order OnePixel, Square, Circle to match the enum indexing
        // in OnBrushButtonPressed.
        BrushButtons =
        [
            DrawTools.GetNode<EditorToolBrushButton>("Button1Px").Init(
                ResourceLoader.Load<Texture2D>("res://Art/UI/editor_tool_brush_1px_on.png"),
                ResourceLoader.Load<Texture2D>("res://Art/UI/editor_tool_brush_1px_off.png"),
                EditorToolBrushType.OnePixel),
            DrawTools.GetNode<EditorToolBrushButton>("ButtonSquare").Init(
                ResourceLoader.Load<Texture2D>("res://Art/UI/editor_tool_brush_square_on.png"),
                ResourceLoader.Load<Texture2D>("res://Art/UI/editor_tool_brush_square_off.png"),
                EditorToolBrushType.Square),
            DrawTools.GetNode<EditorToolBrushButton>("ButtonCircle").Init(
                ResourceLoader.Load<Texture2D>("res://Art/UI/editor_tool_brush_circle_on.png"),
                ResourceLoader.Load<Texture2D>("res://Art/UI/editor_tool_brush_circle_off.png"),
                EditorToolBrushType.Circle),
        ];

        HoveredPixel = DrawTools.GetNode<TextureRect>("HoveredPixel");
        TextureButtonLeft = DrawTools.GetNode<TextureButton>("TextureButtonLeft");
        TextureButtonRight = DrawTools.GetNode<TextureButton>("TextureButtonRight");
        CurrentBrushSizeLabel = DrawTools.GetNode<Label>("CurrentBrushSizeLabel");

        OverwriteToggle = DrawTools.GetNode<EditorToolOverwriteToggle>("ButtonOverwrite").Init();

        FillToggle = DrawTools.GetNode<EditorToolFillToggle>("ButtonFill").Init(
            ResourceLoader.Load<Texture2D>("res://Art/UI/editor_tool_fill_on.png"),
            ResourceLoader.Load<Texture2D>("res://Art/UI/editor_tool_fill_off.png"));

        TextureButtonLeft.Pressed += OnTextureButtonLeftPressed;
        TextureButtonRight.Pressed += OnTextureButtonRightPressed;

        // The brush type is set first, so with OnePixel active the next call only writes "1" to
        // the label. CurrentBrushSize keeps its initial 1.
        OnBrushButtonPressed(EditorToolBrushType.OnePixel);
        SetCurrentBrushSize(1);

        // Default state 
        OverwriteToggle.SetEnabled(false);
        FillToggle.SetEnabled(false);

        // This only updates the tool icon and panel visibility; Process itself branches on
        // EditorHUD.CurrentToolType.
        SetCurrentToolType(EditorToolType.Paintbrush);
        return this;
    }

    /// <summary>
    /// Updates the stored id, the label and the hover tint together. If Utils.ToMaterial returns
    /// null for a non -1 id, the label text becomes null and the tint falls back to white.
    /// </summary>
    public static void SetSelectedMaterialId(short materialId)
    {
        SelectedMaterialId = materialId;
        SelectedMaterialLabel.Text = materialId == -1 ? "No Material Selected" : Utils.ToMaterial(materialId)?.Name;
        HoveredPixel.Modulate = materialId == -1 ? Colors.Transparent : Utils.ToMaterial(materialId)?.Color ?? Colors.White;
    }

    /// <summary>
    /// Runs once per frame. Each early return ends the whole frame's handling, but only one tool
    /// branch can match anyway because they all test the same EditorHUD.CurrentToolType.
    /// </summary>
    public static void Process(float elapsed)
    {
        // The pointer counts as over the HUD when either the gameplay HUD or an editor toolbar
        // button is hovered. Painting and drag starts are blocked in both cases.
        bool mouseIsOverHUD = Gameplay.MouseIsOverHUD || EditorToolBar.IsButtonHovered;

        // The palette pick is checked before any HUD test, so clicking a swatch selects it even
        // though the pointer sits over the HUD.
        if (EditorMaterialPalette.HoveredMaterialId != -1)
        {
            if (Input.IsActionPressed("LMB"))
            {
                SetSelectedMaterialId(EditorMaterialPalette.HoveredMaterialId);
            }
        }

        if (EditorHUD.CurrentToolType == EditorToolType.Paintbrush)
        {
            // IsActionPressed is true on every frame the button is held, so dragging sends one
            // paint message per frame at the current tile. The one-pixel brush always sends size
            // 1, whatever CurrentBrushSize holds.
            if (Input.IsActionPressed("LMB")  && !mouseIsOverHUD)
            {
                if (SelectedMaterialId == -1)
                {
                    GD.PrintErr("No material selected for painting!");
                    return;
                }
                ClientMsg_EditorPaintbrush.SendMessage(
                    Game.LocalPlayerId,
                    Utils.GetTileMousePosition(),
                    CurrentBrushType,
                    CurrentBrushType == EditorToolBrushType.OnePixel ? 1 : CurrentBrushSize,
                    SelectedMaterialId,
                    OverwriteToggle.IsEnabled,
                    Game.Tick);
            }

            // The right-button branch sends material -1 without checking for a selection, so it
            // works even when no material is chosen.
            if (Input.IsActionPressed("RMB") && !mouseIsOverHUD)
            {
                ClientMsg_EditorPaintbrush.SendMessage(
                    Game.LocalPlayerId,
                    Utils.GetTileMousePosition(),
                    CurrentBrushType,
                    CurrentBrushType == EditorToolBrushType.OnePixel ? 1 : CurrentBrushSize,
                    -1,
                    OverwriteToggle.IsEnabled,
                    Game.Tick);
            }
        }

        if (EditorHUD.CurrentToolType == EditorToolType.Line)
        {
            // Drag cycle, for example: press at tile (2,3) starts a drag at (2,3); holding and
            // moving to (8,3) updates the end each frame; releasing sends start (2,3) and end
            // (8,3) and clears the drag. The end sent is whichever position the last held frame
            // recorded.
            if (InputManager.IsDrawingLine)
            {
                // Moving onto the HUD mid-drag drops the drag without sending anything.
                if (mouseIsOverHUD)
                {
                    InputManager.StopDrawingLine();
                    return;
                }

                if (Input.IsActionJustReleased("LMB"))
                {
                    ClientMsg_EditorLineTool.SendMessage(
                        Game.LocalPlayerId,
                        InputManager.LineStartPos!.Value,
                        InputManager.LineEndPos!.Value,
                        CurrentBrushType,
                        CurrentBrushType == EditorToolBrushType.OnePixel ? 1 : CurrentBrushSize,
                        SelectedMaterialId,
                        OverwriteToggle.IsEnabled,
                        Game.Tick);
                    InputManager.StopDrawingLine();
                }
                else
                if (Input.IsActionJustReleased("RMB"))
                {
                    ClientMsg_EditorLineTool.SendMessage(
                        Game.LocalPlayerId,
                        InputManager.LineStartPos!.Value,
                        InputManager.LineEndPos!.Value,
                        CurrentBrushType,
                        CurrentBrushType == EditorToolBrushType.OnePixel ? 1 : CurrentBrushSize,
                        -1,
                        OverwriteToggle.IsEnabled,
                        Game.Tick);
                    InputManager.StopDrawingLine();
                }
                else
                if (Input.IsActionPressed("LMB") || Input.IsActionPressed("RMB"))
                {
                    InputManager.UpdateDrawingLine(Utils.GetTileMousePosition());
                }
            }
            else
            {
                // A drag can only begin off the HUD, and it begins on the first frame either
                // button is held.
                if (!mouseIsOverHUD)
                {
                    if (Input.IsActionPressed("LMB") || Input.IsActionPressed("RMB"))
                    {
                        InputManager.StartDrawingLine(Utils.GetTileMousePosition());
                    }
                }
            }

        }

        // Same drag cycle as the line tool, with the fill toggle added to the message.
        if (EditorHUD.CurrentToolType == EditorToolType.Rectangle)
        {
            if (InputManager.IsDrawingLine)
            {
                if (mouseIsOverHUD)
                {
                    InputManager.StopDrawingLine();
                    return;
                }

                if (Input.IsActionJustReleased("LMB"))
                {
                    ClientMsg_EditorRectangleTool.SendMessage(
                        Game.LocalPlayerId,
                        InputManager.LineStartPos!.Value,
                        InputManager.LineEndPos!.Value,
                        CurrentBrushType,
                        CurrentBrushType == EditorToolBrushType.OnePixel ? 1 : CurrentBrushSize,
                        SelectedMaterialId,
                        OverwriteToggle.IsEnabled,
                        FillToggle.IsEnabled,
                        Game.Tick);
                    InputManager.StopDrawingLine();
                }
                else
                if (Input.IsActionJustReleased("RMB"))
                {
                    ClientMsg_EditorRectangleTool.SendMessage(
                        Game.LocalPlayerId,
                        InputManager.LineStartPos!.Value,
                        InputManager.LineEndPos!.Value,
                        CurrentBrushType,
                        CurrentBrushType == EditorToolBrushType.OnePixel ? 1 : CurrentBrushSize,
                        -1,
                        OverwriteToggle.IsEnabled,
                        FillToggle.IsEnabled,
                        Game.Tick);
                    InputManager.StopDrawingLine();
                }
                else
                if (Input.IsActionPressed("LMB") || Input.IsActionPressed("RMB"))
                {
                    InputManager.UpdateDrawingLine(Utils.GetTileMousePosition());
                }
            }
            else
            {
                if (!mouseIsOverHUD)
                {
                    if (Input.IsActionPressed("LMB") || Input.IsActionPressed("RMB"))
                    {
                        InputManager.StartDrawingLine(Utils.GetTileMousePosition());
                    }
                }
            }
        }

        // Same drag cycle as the rectangle tool. The drag's start and end are sent as given; how
        // they define the circle is left to the receiver.
        if (EditorHUD.CurrentToolType == EditorToolType.Circle)
        {
            if (InputManager.IsDrawingLine)
            {
                if (mouseIsOverHUD)
                {
                    InputManager.StopDrawingLine();
                    return;
                }

                if (Input.IsActionJustReleased("LMB"))
                {
                    ClientMsg_EditorCircleTool.SendMessage(
                        Game.LocalPlayerId,
                        InputManager.LineStartPos!.Value,
                        InputManager.LineEndPos!.Value,
                        CurrentBrushType,
                        CurrentBrushType == EditorToolBrushType.OnePixel ? 1 : CurrentBrushSize,
                        SelectedMaterialId,
                        OverwriteToggle.IsEnabled,
                        FillToggle.IsEnabled,
                        Game.Tick);
                    InputManager.StopDrawingLine();
                }
                else
                if (Input.IsActionJustReleased("RMB"))
                {
                    ClientMsg_EditorCircleTool.SendMessage(
                        Game.LocalPlayerId,
                        InputManager.LineStartPos!.Value,
                        InputManager.LineEndPos!.Value,
                        CurrentBrushType,
                        CurrentBrushType == EditorToolBrushType.OnePixel ? 1 : CurrentBrushSize,
                        -1,
                        OverwriteToggle.IsEnabled,
                        FillToggle.IsEnabled,
                        Game.Tick);
                    InputManager.StopDrawingLine();
                }
                else
                if (Input.IsActionPressed("LMB") || Input.IsActionPressed("RMB"))
                {
                    InputManager.UpdateDrawingLine(Utils.GetTileMousePosition());
                }


            }
            else
            {
                if (!mouseIsOverHUD)
                {
                    if (Input.IsActionPressed("LMB") || Input.IsActionPressed("RMB"))
                    {
                        InputManager.StartDrawingLine(Utils.GetTileMousePosition());
                    }
                }
            }
        }

        // JustPressed gives one fill message per click rather than one per held frame. Brush
        // shape, size and overwrite are not sent.
        if (EditorHUD.CurrentToolType == EditorToolType.Fill)
        {
            if (Input.IsActionJustPressed("LMB") && !mouseIsOverHUD)
            {
                if (SelectedMaterialId == -1)
                {
                    GD.PrintErr("No material selected for filling!");
                    return;
                }

                ClientMsg_Fill.SendMessage(
                    Game.LocalPlayerId,
                    Utils.GetTileMousePosition(),
                    SelectedMaterialId,
                    Game.Tick);
            }
        }

        // Uses the shared drag state to mark a rectangular area to capture rather than to paint.
        if (EditorHUD.CurrentToolType == EditorToolType.Blueprint)
        {
            if (InputManager.IsDrawingLine)
            {
                if (mouseIsOverHUD)
                {
                    InputManager.StopDrawingLine();
                    return;
                }

                // Only an LMB release captures. An RMB drag updates the rectangle, and its release
                // ends the drag without capturing.
                if (Input.IsActionJustReleased("LMB"))
                {
                    if (!mouseIsOverHUD)
                    {
                        // A click without movement leaves start equal to end, so no blueprint is
                        // created and only the drag is cleared.
                        if (InputManager.LineStartPos != null &&
                            InputManager.LineEndPos != null &&
                            InputManager.LineStartPos != InputManager.LineEndPos)
                        {
                            var start = (Vector2I)InputManager.LineStartPos!.Value;
                            var end = (Vector2I)InputManager.LineEndPos!.Value;
                            // The capture becomes the current blueprint before the save dialog
                            // opens, so Bluehammer and the save path use it from this point on.
                            CurrentBlueprint = new Blueprint(start, end, true);

                            InputManager.OpenSaveBlueprintDialog();
                        }
                    }
                    InputManager.StopDrawingLine();
                }
                else
                if (Input.IsActionJustReleased("RMB"))
                {
                    InputManager.StopDrawingLine();
                }
                else
                if (Input.IsActionPressed("LMB") || Input.IsActionPressed("RMB"))
                {
                    InputManager.UpdateDrawingLine(Utils.GetTileMousePosition());
                }
            }
            else
            {
                if (!mouseIsOverHUD)
                {
                    if (Input.IsActionPressed("LMB") || Input.IsActionPressed("RMB"))
                    {
                        InputManager.StartDrawingLine(Utils.GetTileMousePosition());
                    }
                }
            }
        }

        // Placement happens once per click at the tile under the pointer, using the orientation
        // held by BlueprintStateHUD.
        if (EditorHUD.CurrentToolType == EditorToolType.Bluehammer)
        {
            if (Input.IsActionJustPressed("LMB") && !mouseIsOverHUD)
            {
                var pos = Utils.GetTileMousePosition();
                GD.Print($"Placing blueprint at tile position: {pos}");
                if (CurrentBlueprint == null)
                {
                    GD.PrintErr("No blueprint loaded to place!");
                    return;
                }
                // Calls Build on the blueprint directly instead of sending a client message as the
                // drawing tools do.
                CurrentBlueprint.Build(pos, BlueprintStateHUD.CurrentOrientation, false);
            }
        }
        
        
    }

    /// <summary>
    /// Turns every button off and then turns on the one at the brush type's index, so exactly one
    /// shows active. Reapplying the current size refreshes the label. For example, at size 4,
    /// switching to OnePixel shows 1 and keeps 4 stored, and switching to Square shows 4 again.
    /// </summary>
    public static void OnBrushButtonPressed(EditorToolBrushType brushType)
    {
        CurrentBrushType = brushType;
        foreach (var button in BrushButtons)
        {
            button.SetActive(false);
        }
        BrushButtons[(int)brushType].SetActive(true);

        SetCurrentBrushSize(CurrentBrushSize);

        if (CurrentBrushType == EditorToolBrushType.OnePixel)
        {
            TextureButtonLeft.Modulate = ONE_PIXEL_COLOR;
            TextureButtonRight.Modulate = ONE_PIXEL_COLOR;
        }
        else
        {
            TextureButtonLeft.Modulate = Colors.White;
            TextureButtonRight.Modulate = Colors.White;
        }


    }

    /// <summary>
    /// The icon is set before the switch, so an unhandled tool still indexes ToolIcons and only the
    /// panel visibility is skipped. Paintbrush, Line, Rectangle and Circle show the draw panel,
    /// Blueprint and Bluehammer each show their own panel, and Fill hides all three.
    /// </summary>
    public static void SetCurrentToolType(EditorToolType toolType)
    {
        ToolIcon.Texture = ToolIcons[(int)toolType];

        switch (toolType)
        {
            case EditorToolType.Paintbrush:
            case EditorToolType.Line:
            case EditorToolType.Rectangle:
            case EditorToolType.Circle:
                DrawTools.Visible = true;
                Blueprint.Visible = false;
                BlueHammer.Visible = false;
                break;
            case EditorToolType.Blueprint:
                DrawTools.Visible = false;
                Blueprint.Visible = true;
                BlueHammer.Visible = false;
                break;
            case EditorToolType.Bluehammer:
                DrawTools.Visible = false;
                Blueprint.Visible = false;
                BlueHammer.Visible = true;
                break;
            case EditorToolType.Fill:
                DrawTools.Visible = false;
                Blueprint.Visible = false;
                BlueHammer.Visible = false;
                break;
            default:
                GD.PrintErr($"EditorToolControls: SetCurrentToolType: Unhandled tool type {toolType}");
                break;
        }

        HoveredPixel.Visible = true;
    }

    /// <summary>
    /// No clamping happens here; the arrow handlers clamp before calling. While the one-pixel brush
    /// is active the requested size is discarded and the label shows 1.
    /// </summary>
    private static void SetCurrentBrushSize(int size)
    {
        if (CurrentBrushType == EditorToolBrushType.OnePixel)
        {
            CurrentBrushSizeLabel.Text = Strings.GetNumberString(1);
            return;
        }

        CurrentBrushSize = size;
        CurrentBrushSizeLabel.Text = Strings.GetNumberString(CurrentBrushSize);
    }

    /// <summary>
    /// Clamps at 1. For example, at size 1 the call gets Max(1, 0) = 1, so the size is unchanged.
    /// </summary>
    private static void OnTextureButtonLeftPressed()
    {
        SetCurrentBrushSize(Mathf.Max(1, CurrentBrushSize - 1));
    }

    /// <summary>
    /// Clamps at MAX_BRUSH_SIZE. For example, at size 10 the call gets Min(10, 11) = 10, so the
    /// size is unchanged.
    /// </summary>
    private static void OnTextureButtonRightPressed()
    {
        SetCurrentBrushSize(Mathf.Min(MAX_BRUSH_SIZE, CurrentBrushSize + 1));
    }
}
