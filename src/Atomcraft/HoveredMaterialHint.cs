/*
 * Builds the tooltip that follows the mouse cursor. Each frame it hides itself while a window is
 * open or the mouse is over the HUD. Otherwise it places itself beside the cursor and refills a
 * reused StringBuilder with build warnings and measurements. It then adds either the chosen
 * specific material, or the material under the cursor with its phase, hardness, temperature and
 * key hints. Init must run before Process, because Process uses the builder, label and background
 * that Init sets. Fogged tiles show a hint only inside the flashlight radius.
 */
using Godot;
using System;
using System.Text;

namespace Atomcraft;

public partial class HoveredMaterialHint : Control
{
    /// <summary>
    /// Reused across frames and cleared at the start of each Process call, so no new builder is
    /// allocated per frame.
    /// </summary>
    private StringBuilder DisplayStringBuilder;
    private TextureRect Background;

    private LocalizedLabel Label;
    /// <summary>
    /// Looks up the child nodes "Label" and "Background" and returns this so the call can be
    /// chained. It must run before Process or OnLocalizationChanged.
    /// </summary>
    public HoveredMaterialHint Init()
    {
        DisplayStringBuilder = new StringBuilder();

        Label = GetNode<LocalizedLabel>("Label")
            .Init("")
        ;

        Background = GetNode<TextureRect>("Background");

        return this;
    }

    public void OnLocalizationChanged()
    {
        Label.OnLocalizationChanged();
    }

    /// <summary>
    /// A fogged tile counts as visible only when the flashlight is on and the tile lies within 0.11
    /// times the upgrade-based flashlight distance of the local avatar. For example, a distance of
    /// 100 gives a radius of 11 tiles.
    /// </summary>
    private bool IsLitByFlashlight(Vector2I tilePosI)
    {
        if (!InputManager.IsFlashlightOn)
            return false;

        var FlashlightDistance = Tunables.GetFlashlightDistance(Utils.GetUpgradeLevelOrDefault("Flashlight", 0));
        var VisibleLength = 0.11f * FlashlightDistance;
        return tilePosI.DistanceTo(Game.LocalAvatar.TilePos) <= VisibleLength;
    }

    public void Process(float delta)
    {
        // Sizes the background to the label's minimum size plus 16 on each axis, so the label text
        // must be set before this is called.
        void updateBackgroundSize()
        {
            float XSize = Label.GetMinimumSize().X;
            float YSize = Label.GetMinimumSize().Y;
            Background.Size = new Vector2(XSize + 16, YSize + 16);
            Background.Visible = true;
        }

        if (Gameplay.WindowIsOpen)
        {
            Visible = false;
            return;
        }

        if (Gameplay.MouseIsOverHUD)
        {
            Visible = false;
            return;
        }

        var mousePos = InputManager.GetMouseScreenPosition();
        var offset = new Vector2(16, 16);
        // Uses the background's size from the previous frame, because it is resized later in this
        // call. Example: viewport width 1920, mouse X 1800 and background width 200 give 2016 >
        // 1920, so offset.X becomes -216 and the tooltip ends 16 pixels left of the cursor.
        if (
            mousePos.X + offset.X + Background.GetRect().Size.X
            >
            GetViewportRect().Size.X
        )
            offset.X = -Background.GetRect().Size.X - 16;

        GlobalPosition =
            mousePos +
            offset
        ;

        DisplayStringBuilder.Clear();

        // Records whether any line was added before the material section. It is only read when no
        // material is under the cursor, to decide whether the tooltip shows at all.
        bool shouldAppendNewline = false;

        if (ToolbarHUD.CurrentToolType!.Name == "Hammer" && InputManager.IsDrawingLine && Inventory.NonBuildableMaterialSelected())
        {
            DisplayStringBuilder.Append(Tr("TOOLTIP_CANNOT_BUILD_WITH_MATERIAL"));
            DisplayStringBuilder.Append("\n");

            shouldAppendNewline = true;
        }

        // Ovals and rectangles both report their bounding dimensions, while lines report a length
        // followed by their horizontal and vertical span.
        if (Game.LocalPlayerSaveData.HasUpgrade("MeasuringTape"))
        {
            if (ToolbarHUD.CurrentToolType!.Name is "Hammer" or "Crowbar")
            {
                if (InputManager.IsDrawingOval)
                {
                    var dim = InputManager.GetDrawingRectangleDimensions();
                    DisplayStringBuilder.Append($"{dim.X} x {dim.Y}\n");
                    shouldAppendNewline = true;
                }
                else if (InputManager.IsDrawingRectangle)
                {
                    var dim = InputManager.GetDrawingRectangleDimensions();
                    DisplayStringBuilder.Append($"{dim.X} x {dim.Y}\n");
                    shouldAppendNewline = true;
                }
                else if (InputManager.IsDrawingLine)
                {
                    var spans = InputManager.GetDrawingLineLengthAndSpan();
                    DisplayStringBuilder.Append($"{spans.Item1} ({spans.Item2} x {spans.Item3})\n");
                    shouldAppendNewline = true;
                }

            }
        }
        // In specific mode the tooltip names only the selected material, after any warning or
        // measurement lines already added. An id that maps to no material hides the tooltip.
        if (InputManager.Specific)
        {
            var m = Utils.ToMaterial(InputManager.SpecificMaterialTypeId);
            if (m is not null)
            {
                DisplayStringBuilder.Append(Tr("HOVERED_MATERIAL_HINT_ONLY"));
                DisplayStringBuilder.Append(m.GetLocalizedNameWithBackup());
            }
            else
            {
                Visible = false;
                return; // Don't display.
            }
            Label.Text = DisplayStringBuilder.ToString();
            updateBackgroundSize();
            Visible = true;
            return;
        }

        var tilePos = Utils.GetTileMousePosition();

        if (Gameplay.IsFogOfWar(tilePos))
        {
            if (!IsLitByFlashlight(tilePos))
            {
                Visible = false;
                return;
            }
        }

        var matName = Simulation.CurrentState.Field.Get(tilePos.X, tilePos.Y);

        var mat = Utils.ToMaterial(matName);

        if (mat is not null)
        {
            DisplayStringBuilder.Append(mat.GetLocalizedNameWithBackup());
            // A non-normal variant also shows its base material's name in parentheses.
            if (!BaseMaterial.IsNormal(matName))
            {
                var baseMat = Utils.ToMaterial(BaseMaterial.BaseId(matName));
                if (baseMat is not null)
                {
                    DisplayStringBuilder.Append(" (");
                    DisplayStringBuilder.Append(baseMat.GetLocalizedNameWithBackup());
                    DisplayStringBuilder.Append(")");
                }
            }
            var temp = Materials.IfTemperatureRelatedPixelGetTemp(matName);
            if (temp is not null)
            {
                DisplayStringBuilder.Append(" (");
                DisplayStringBuilder.Append(temp.ToString());
                DisplayStringBuilder.Append(")");
            }
            if (mat.Formula is not null && mat.Formula.Length > 0)
            {
                DisplayStringBuilder.Append(" (");
                DisplayStringBuilder.Append(Utils.ReplaceDigitsWithSubscript(mat.Formula));
                DisplayStringBuilder.Append(")");
            }
            DisplayStringBuilder.Append("\n");

            switch (mat.State)
            {
                case MaterialState.Solid:
                case MaterialState.Static:
                    DisplayStringBuilder.Append(Tr("TOOL_STATE_PHASE_SOLID"));
                    break;
                case MaterialState.Liquid:
                    DisplayStringBuilder.Append(Tr("TOOL_STATE_PHASE_LIQUID"));
                    break;
                case MaterialState.Gas:
                    DisplayStringBuilder.Append(Tr("TOOL_STATE_PHASE_GAS"));
                    break;
                case MaterialState.Plasma:
                    DisplayStringBuilder.Append(Tr("TOOL_STATE_PHASE_PLASMA"));
                    break;
                default:
                    DisplayStringBuilder.Append(Tr("HUD_INVENTORY_SLOT_UNKNOWN"));
                    break;
            }
            DisplayStringBuilder.Append("\n");

            if (mat.Hardness > 0)
            {
                DisplayStringBuilder.Append("Hardness: ");
                DisplayStringBuilder.Append($" {mat.Hardness}");
                DisplayStringBuilder.Append("\n");
            }

            // The temperature line has no trailing newline, so each hint that follows adds its own
            // leading newline.
            DisplayStringBuilder.Append($"{Utils.GetTemperature(tilePos)}");
            if (!BaseMaterial.IsNormal(matName) || mat.IsProgrammable)
            {
                DisplayStringBuilder.Append("\n");
                // Replace acts on the whole builder and not only on the appended text, so every
                // "%1" already present is substituted as well.
                DisplayStringBuilder.Append(Tr("HOVERED_MATERIAL_HINT_REPROGRAM")).Replace("%1", Game.DeviceSettings.GetKeyBindingString("KB_Program"));
            }
            if (mat.RotatesLeftInto is not null || mat.RotatesRightInto is not null)
            {
                DisplayStringBuilder.Append("\n");
                DisplayStringBuilder.Append(Tr("HOVERED_MATERIAL_HINT_CAN_ROTATE")).Replace("%1", Game.DeviceSettings.GetKeyBindingString("KB_Rotate"));
            }
            Label.Text = DisplayStringBuilder.ToString();
            Label.Modulate = Colors.White;

            updateBackgroundSize();

            Visible = true;
        }
        else
        {
            // With no material under the cursor, holding Alt still shows the tile temperature.
            if (Input.IsKeyPressed(Key.Alt))
            {
                DisplayStringBuilder.Append(Utils.GetTemperature(tilePos).ToString());
                shouldAppendNewline = true;
            }

            if (shouldAppendNewline)
            {
                // Earlier lines each end with a newline, so the last one is trimmed to keep the
                // label from ending in a blank line.
                string result = DisplayStringBuilder.ToString();
                if (result.EndsWith("\n"))
                    result = result[..^1];
                Label.Text = result;
                Label.Modulate = Colors.White;

                updateBackgroundSize();

                Visible = true;
            }
            else
                Visible = false;
        }
    }
}
