/*
 * A toolbar slot control that shows one tool's icon, tracks whether it is selected or being
 * dragged, and passes refresh and per-tick calls on to its ToolIcon child. Init must run first,
 * because it looks up the "Slot/On", "Slot/Off" and "Icon" child nodes that every other method
 * uses.
 */
using Godot;

namespace Atomcraft;

public partial class ToolbarSlot : Control
{
    public ToolType ToolType { get; set; } = null!;
    
    public int SlotIndex { get; set; }
    public bool IsSelected { get; private set; }
    /// <summary>
    /// Always false while a gamepad is in use; otherwise it tests the global mouse position against
    /// this control's global rectangle.
    /// </summary>
    public bool IsHovered => 
        !InputManager.UsingGamepad && 
        GetGlobalRect().HasPoint(GetGlobalMousePosition());

    TextureRect Slot_On = null!;
    TextureRect Slot_Off = null!;
    ToolIcon ToolIcon = null!;

    /// <summary>
    /// While set, Refresh leaves the icon untouched, so a picked-up tool's hidden icon stays as it
    /// is.
    /// </summary>
    bool IsPickedUp;

    public void Init(int slotIndex)
    {
        var slot = GetNode<Control>("Slot");
        Slot_On = slot.GetNode<TextureRect>("On");
        Slot_Off = slot.GetNode<TextureRect>("Off");

        ToolIcon = GetNode<ToolIcon>("Icon");
        ToolIcon.Init(null);
        ToolType = null!;
        SlotIndex = slotIndex;
    }

    public void SetToolType(ToolType toolType)
    {
        ToolType = toolType;
        ToolIcon.SetToolType(toolType);
    }

    public void ClearToolType()
    {
        ToolType = null!;
        ToolIcon.SetToolType(null);
    }

    public void OnPickUp()
    {
        if (Game.VERBOSE) GD.Print("Clicked toolbox slot: " + ToolType.Name);
        IsPickedUp = true;
        ToolIcon.Hide();
    }

    public void OnPutDown()
    {
        IsPickedUp = false;
        ToolIcon.Show();
        // Refresh runs after the flag is cleared, otherwise its pick-up guard would skip it.
        Refresh();
    }

    public void Refresh()
    {
        if (IsPickedUp)
            return;
        
        ToolIcon.Refresh();
    }

    public void RefreshLaserBar()
    {
        ToolIcon.RefreshLaserBar();
    }

    public void Select()
    {
        IsSelected = true;
        UpdateVisualState();
        ToolIcon.StartPulseEffect();
    }

    public void Deselect()
    {
        IsSelected = false;
        UpdateVisualState();
    }

    void UpdateVisualState()
    {
        // The two textures are toggled as a pair, so exactly one of the on and off frames shows.
        Slot_On.Visible = IsSelected;
        Slot_Off.Visible = !IsSelected;
    }

    public void Process(float delta)
    {
        ToolIcon.Process(delta);
    }

    public string GetTooltipString()
    {
        if (ToolType != null)
        {
            // The upper-cased LocId is the translation key; an empty slot returns null instead of
            // text.
            return Tr(ToolType.LocId.ToUpper());
        }

        return null;
    }

}
