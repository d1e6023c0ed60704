/*
 * A toolbox slot that holds a tool type, shows it through a ToolIcon child, and draws its frame
 * from the selection state and an appearance setting. Update keeps the slot in step with
 * simulation data by resolving a SimToolSlot's ToolTypeId through Data.ToolTypes. It is ignored
 * while the tool is picked up, so an update cannot overwrite a slot during a drag. CanHoldToolType
 * decides what may be dropped here from the slot id's type and this slot's EquipmentSlotType. Init
 * must run before any other call, because it looks up the Slot and Icon nodes.
 */
using Godot;

namespace Atomcraft;

public partial class ToolboxSlot : Control, IToolSlot
{
    TextureRect Slot = null!;
    ToolIcon ToolIcon = null!;
    public ToolboxSlotId SlotId { get; private set; }
    public EquipmentSlotType EquipmentSlotType { get; private set; }
    public ToolType ToolType { get; set; } = null!;
    public bool IsSelected { get; private set; }

    bool IsPickedUp;
    /// <summary>
    /// Last appearance applied; SetAppearance compares against it so the texture is only reassigned
    /// when the appearance changes.
    /// </summary>
    ToolboxSlotAppearance CurrentAppearance;

    public void Init(ToolboxSlotId slotId, EquipmentSlotType equipmentSlotType)
    {
        SlotId = slotId;
        EquipmentSlotType = equipmentSlotType;
        Slot = GetNode<TextureRect>("Slot");
        ToolIcon = GetNode<ToolIcon>("Icon");
        ToolIcon.Init(null);
        ToolType = null!;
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

    public void Refresh()
    {
        ToolIcon.Refresh();
        // Showing the icon here is what undoes the Hide from OnPickUp when OnPutDown calls
        // Refresh.
        ToolIcon.Show();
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

    public void Update(SimToolSlot simToolSlot)
    {
        if (IsPickedUp)
            return;
        
        // A null simulation slot means the slot is empty, so the tool type and icon are cleared.
        if (simToolSlot == null)
        {
            // Clear slot
            SetToolType(null!);
            return;
        }

        var newToolType = Data.ToolTypes.Get(simToolSlot.ToolTypeId);
        SetToolType(newToolType);
    }

    void UpdateVisualState()
    {
        // Unselected slots multiply every colour component, alpha included, by 0.75, so white
        // becomes (0.75, 0.75, 0.75, 0.75) and the frame looks dimmer and slightly see-through.
        Slot.Modulate = IsSelected ? Colors.White : Colors.White * 0.75f;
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
        Refresh();
    }

    public string GetTooltipString()
    {
        if (ToolType == null)
        {
            return Tr("TOOL_EMPTY");    
        }

        // Upgradeable tools name each level in their LocIds array
        if (ToolType.LocIds != null && ToolType.LocIds.Length > 0)
        {
            var upgrade = Upgrades.GetUpgrade(ToolType.UpgradeName);
            // If no upgrade is registered under UpgradeName, the untranslated Name is returned, or
            // an empty string when Name is null.
            if (upgrade == null)
                return ToolType.Name ?? "";
            int level = Game.LocalPlayerSaveData.GetUpgradeLevel(ToolType.UpgradeName);
            // The saved upgrade level indexes LocIds directly; for example, level 0 uses LocIds[0]
            // and level 2 uses the third entry.
            return Tr(ToolType.LocIds[level]);
        }

        return Tr(ToolType.LocId.ToUpper());
    }

    public void SetAppearance(ToolboxSlotAppearance appearance)
    {
        if (CurrentAppearance == appearance)
            return;

        CurrentAppearance = appearance;

        // Yellow maps to the hovered texture, Light to the highlighted one, and any other value to
        // the plain slot texture.
        if (appearance == ToolboxSlotAppearance.Yellow)
        {
            Slot.Texture = Textures.ToolSlotHovered;
        }
        else if (appearance == ToolboxSlotAppearance.Light)
        {
	        Slot.Texture = Textures.ToolSlotHighlighted;
        }
        else
        {
            Slot.Texture = Textures.ToolSlot;
        }
    }

    public bool CanHoldToolType(ToolType toolType)
    {
        if (toolType == null)
        {
            GD.PrintErr("CanHoldToolType: ToolType is null");
            return false;
        }

        // Tool slots take only Toolbar tools, Gear slots take tools whose SlotType equals this
        // slot's EquipmentSlotType, Equipment slots take any non-null tool, and any other slot
        // type refuses.
        switch (SlotId.SlotType)
        {
            case ToolboxSlotType.Tool:
                return toolType.SlotType == EquipmentSlotType.Toolbar;
            case ToolboxSlotType.Gear:
                return toolType.SlotType == EquipmentSlotType;
            case ToolboxSlotType.Equipment:
                return true;
            default:
                return false;
        }
    }

    public void Process(float delta)
    {
        ToolIcon.Process(delta);
    }
}
