/*
 * Heads-up panel for the Laser tool that shows and edits the local player's beam width and color.
 * Init looks up child nodes into static fields, wires each button's Pressed signal through an
 * instance wrapper to a static handler, and then calls Refresh. The static handlers and Refresh
 * all rely on those fields, so Init must run before any of them. Each handler asks InputManager to
 * change a setting and then calls Refresh, which rereads the save data and sets the text, the
 * swatch tint and which controls are visible from upgrade state.
 */
using Godot;

namespace Atomcraft;

public partial class LaserStateHUD : Control, IToolStateHUD
{
    /// <summary>
    /// These are static, so every instance and the static handlers share the nodes found by the
    /// most recent Init call.
    /// </summary>
    private static Label Label_CurrentBrushSize;
    private static LocalizedLabel Label_Width;
    private static LocalizedLabel Label_Color;
    private static Button ButtonLeftWidth;
    private static Button ButtonRightWidth;
    private static TextureRect ColorSwatch;
    private static Button ButtonLeftColor;
    private static Button ButtonRightColor;
    public static MaterialLabel MaterialLabel;

    #region State interface
    public string ToolTypeName => nameof(Laser);

    /// <summary>
    /// Matches only the exact name of the Laser type, using ordinary case-sensitive string
    /// equality.
    /// </summary>
    public bool AppliesToToolTypeName(string toolTypeName) =>
        toolTypeName == nameof(Laser);

    public IToolStateHUD Init()
    {
        MaterialLabel = GetNode<MaterialLabel>(nameof(MaterialLabel)).Init();
        Label_CurrentBrushSize = GetNode<Label>("CurrentBrushSizeLabel");
        Label_Width = GetNode<LocalizedLabel>(nameof(Label_Width)).Init("LASER_HUD_WIDTH");
        Label_Color = GetNode<LocalizedLabel>(nameof(Label_Color)).Init("LASER_HUD_COLOR");
        ButtonLeftWidth = GetNode<Button>(nameof(ButtonLeftWidth));
        ButtonRightWidth = GetNode<Button>(nameof(ButtonRightWidth));
        ColorSwatch = GetNode<TextureRect>(nameof(ColorSwatch));
        ButtonLeftColor = GetNode<Button>(nameof(ButtonLeftColor));
        ButtonRightColor = GetNode<Button>(nameof(ButtonRightColor));

        ButtonLeftWidth.Pressed += OnButtonLeftWidthPressedInstance;
        ButtonRightWidth.Pressed += OnButtonRightWidthPressedInstance;
        ButtonLeftColor.Pressed += OnButtonLeftColorPressedInstance;
        ButtonRightColor.Pressed += OnButtonRightColorPressedInstance;

        Refresh();
        return this;
    }

    public void OnLocalizationChanged()
    {
        MaterialLabel.OnLocalizationChanged();
        Label_Width.OnLocalizationChanged();
        Label_Color.OnLocalizationChanged();
    }

    public void OnOpen() => Refresh();

    public static void Refresh()
    {
        // Without save data nothing is updated, so the controls keep whatever text and visibility
        // they last had.
        if (Game.LocalPlayerSaveData == null) return;
        Label_Width.Text = Game.Instance.Tr("TOOL_STATE_LASER_BEAM_WIDTH");
        Label_CurrentBrushSize.Text = Game.LocalPlayerSaveData.LaserWidth.ToString();

        bool hasWidthUpgrade = Utils.HasUpgrade("LaserWidth");
        ButtonLeftWidth.Visible = hasWidthUpgrade;
        ButtonRightWidth.Visible = hasWidthUpgrade;
        Label_CurrentBrushSize.Visible = hasWidthUpgrade;
        Label_Width.Visible = hasWidthUpgrade;
        
        ColorSwatch.Modulate = Utils.GetLaserColorTexture(Game.LocalPlayerSaveData.LaserColor);

        // Color controls appear only when the LaserStrength level is above 1, and 0 is used when
        // there is no level. Levels 0 and 1 hide them, while level 2 shows them.
        if (Utils.GetUpgradeLevelOrDefault("LaserStrength", 0) <= 1)
        {
            Label_Color.Visible = false;
            ButtonLeftColor.Visible = false;
            ButtonRightColor.Visible = false;
            ColorSwatch.Visible = false;
        }
        else
        {
            Label_Color.Visible = true;
            ButtonLeftColor.Visible = true;
            ButtonRightColor.Visible = true;
            ColorSwatch.Visible = true;
        }
    }

    /// <summary>
    /// Pressed needs a parameterless handler, so these wrappers forward to the public static
    /// handlers.
    /// </summary>
    private void OnButtonLeftWidthPressedInstance() => OnButtonLeftWidthPressed();

    public static void OnButtonLeftWidthPressed()
    {
        // Without the LaserWidth upgrade the press does nothing, which matches Refresh hiding
        // these buttons in that case.
        if (!Utils.HasUpgrade("LaserWidth")) return;
        InputManager.DecreaseLaserWidthSize();
        Refresh();
    }

    private void OnButtonRightWidthPressedInstance() => OnButtonRightWidthPressed();

    public static void OnButtonRightWidthPressed()
    {
        if (!Utils.HasUpgrade("LaserWidth")) return;
        InputManager.IncreaseLaserWidthSize();
        Refresh();
    }

    private void OnButtonLeftColorPressedInstance() => OnButtonLeftColorPressed();

    public static void OnButtonLeftColorPressed()
    {
        InputManager.DecreaseLaserColor();
        Refresh();
    }

    private void OnButtonRightColorPressedInstance() => OnButtonRightColorPressed();

    public static void OnButtonRightColorPressed()
    {
        InputManager.IncreaseLaserColor();
        Refresh();
    }

    /// <summary>
    /// Does no per-frame work, because the panel changes only through Refresh.
    /// </summary>
    public void Process(float elapsed) { }
    #endregion
}
