/*
 * Makes one tool-picker button: clicking it reports its ToolType through
 * EditorHUD.SetCurrentToolType, hovering reports it to EditorToolBar.SetHoveredToolType, and
 * SetActive swaps the background between the on and off textures.
 */
using Godot;

namespace Atomcraft;

public partial class EditorToolSelectionButton : Control
{
    private TextureRect TextureRect;
    private Button Button;
    private Texture2D BG_On;
    private Texture2D BG_Off;
    public EditorToolType ToolType { get; private set; }
    public bool IsActive { get; private set; }

    /// <summary>
    /// Depends on Init having set TextureRect and both backgrounds.
    /// </summary>
    public void SetActive(bool active)
    {
        IsActive = active;
        TextureRect.Texture = IsActive ? BG_On : BG_Off;
    }

    public EditorToolSelectionButton Init(EditorToolType toolType)
    {
        TextureRect = GetNode<TextureRect>("BG");
        Button = GetNode<Button>("Button");
        BG_On = ResourceLoader.Load<Texture2D>("res://Art/UI/editor_tool_selection_on.png", cacheMode: ResourceLoader.CacheMode.Reuse);
        BG_Off = ResourceLoader.Load<Texture2D>("res://Art/UI/editor_tool_selection_off.png", cacheMode: ResourceLoader.CacheMode.Reuse);
        
        ToolType = toolType;
        Button.Pressed += OnButtonPressed;
        Button.MouseEntered += OnMouseEntered;
        Button.MouseExited += OnMouseExited;
        return this;
    }

    private void OnButtonPressed()
    {
        EditorHUD.SetCurrentToolType(ToolType);
    }
    
    private void OnMouseEntered()
    {
        EditorToolBar.SetHoveredToolType(ToolType);
    }
    
    private void OnMouseExited()
    {
        // Clearing only when this button is still the hovered one keeps a neighbor's entry, if it
        // arrived before this exit, from being wiped to null.
        if (EditorToolBar.HoveredToolType == ToolType)
            EditorToolBar.SetHoveredToolType(null);
    }
}
