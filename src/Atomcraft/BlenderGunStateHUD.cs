/*
 * Shows the blender gun's instructions, rate text and brush size, and lets two buttons shrink or
 * grow the brush. The labels are static and filled by Init, so the static press handlers and
 * Refresh work on whichever instance was initialised last. Init must run before any of them.
 */
using Godot;

namespace Atomcraft;

public partial class BlenderGunStateHUD : Control, IToolStateHUD
{
    private static Label Label_Instructions;
    private static Label Label_Rate;
    private static TextureRect HoveredPixel;
    public static MaterialLabel MaterialLabel;
    private static Label Label_CurrentBrushSize;
    private static Button ButtonLeft;
    private static Button ButtonRight;
    
    public string ToolTypeName => "Blender Gun";
    
    public bool AppliesToToolTypeName(string toolTypeName)
    {
        // Matches only the exact name that ToolTypeName returns.
        return toolTypeName == "Blender Gun";
    }

    public IToolStateHUD Init()
    {
        MaterialLabel = GetNode<MaterialLabel>("MaterialLabel").Init();
        Label_Instructions = GetNode<Label>("Label_Instructions");
        Label_Rate = GetNode<Label>("Label_Rate");
        HoveredPixel = GetNode<TextureRect>("HoveredPixel");
        Label_CurrentBrushSize = GetNode<Label>("CurrentBrushSizeLabel");
        ButtonLeft = GetNode<Button>("ButtonLeft");
        ButtonRight = GetNode<Button>("ButtonRight");

        // Each wrapper forwards to a static handler, so the same resize can also be called without
        // an instance.
        ButtonLeft.Pressed += OnButtonLeftPressedInstance;
        ButtonRight.Pressed += OnButtonRightPressedInstance;

        Refresh();

        return this;
    }

    public void OnLocalizationChanged()
    {
        MaterialLabel.OnLocalizationChanged();
    }

    public void OnOpen()
    {
        Refresh();
    }
    
    private static void Refresh()
    {
        // Skipped while no local save data is loaded, which leaves the labels as they were.
        if (Game.LocalPlayerSaveData == null)
            return;

        Label_Instructions.Text = Game.Instance.Tr("TOOL_STATE_BLENDER_INSTRUCTIONS");
        Label_Rate.Text = Game.Instance.Tr("TOOL_STATE_BLENDER_RATE");
        // The stored size is shown one higher, so a stored 0 displays as 1.
        Label_CurrentBrushSize.Text = (Game.LocalPlayerSaveData.BlenderBrushSize + 1).ToString();
    }

    private void OnButtonLeftPressedInstance()
    {
        OnButtonLeftPressed();
    }

    public static void OnButtonLeftPressed()
    {
        InputManager.DecreaseBlenderBrushSize();
        Refresh();
    }
    
    private void OnButtonRightPressedInstance()
    {
        OnButtonRightPressed();
    }

    public static void OnButtonRightPressed()
    {
        InputManager.IncreaseBlenderBrushSize();
        Refresh();
    }

    public void Process(float elapsed)
    {

    }
}
