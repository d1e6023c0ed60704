/*
 * Drives the lower HUD toolbar, which has a nine-slot material hotbar, a blueprint bar and a
 * particle accelerator bar; only one of the three is visible at a time, chosen by the hub window
 * tab or the current tool. Init must run first: it fetches the child nodes, fills the static Slots
 * and SlotButtons arrays and wires the row buttons, and most other members index these without
 * null checks. Process is called with a frame delta; it handles slot tooltips, clicks and lock
 * toggles, then calls Update to refresh slots and the selected-material label. The selected index
 * and bar references are static, so every Inventory instance shares them, while the material belt
 * row lives in the local player's save data and cycles through ten rows.
 */
using Godot;
using System;
using System.Linq;

namespace Atomcraft;

public partial class Inventory : Control
{
    private Godot.Control MaterialBarHUD;
    /// <summary>
    /// Holds the Button child of each slot at the same index as Slots; it is used only to drop
    /// keyboard focus after a slot is clicked.
    /// </summary>
    private static Button[] SlotButtons;

    /// <summary>
    /// Init fills this from nodes Slot_0 to Slot_8 in order, so each array index equals the index
    /// passed to that slot's Init.
    /// </summary>
    public static HUDInventorySlot[] Slots { get; private set; }

    public const int MAX_HOTBAR_SLOTS = 9;
    /// <summary>
    /// Throws if Init has not run or the index is out of range; SetCurrentSlotIndex and the
    /// wrapping in NextSlot and PrevSlot keep the index within 0 to MAX_SLOT_INDEX.
    /// </summary>
    private static HUDInventorySlot CurrentSlot => Slots[CurrentSlotIndex];
    public static int CurrentSlotIndex { get; private set; }
    
    // We track this value in the Inventory node because it needs to be 
    // maintained even if the script using it is no longer running because 
    // the material has been completely spent.
    private int MostRecentInventorySlotId;

    // Get it from the current material, if not available fall back on MostRecentInventorySlot.
    public int CurrentInventorySlotId  
    {
        // Returns -1 for an out-of-range index or a missing local snapshot. Otherwise it asks the
        // snapshot for the first inventory slot holding the selected material and caches a hit. On
        // a miss it returns the cached id, which is 0 until the first hit.
        get
        {
            if (CurrentSlotIndex < 0 || CurrentSlotIndex >= Slots.Length) { return -1; }
            var localPlayerSnapshot = Game.LocalPlayerSnapshot;
            if (localPlayerSnapshot == null) { return -1; }
            
            var gotSlotId = localPlayerSnapshot.GetFirstInventorySlotIdWithMaterial(CurrentMaterialTypeId);
            if (gotSlotId != -1)
            {
                MostRecentInventorySlotId = gotSlotId;
                return gotSlotId;
            }
            return MostRecentInventorySlotId;
        }
    }

    public void SetCurrentSlotIndex(int index)
    {
        // Out-of-range values are ignored without error; for example, 9 leaves the selection
        // unchanged.
        if (index < 0 || index >= MAX_HOTBAR_SLOTS) { return; }
        CurrentSlotIndex = index;
        UpdateSelectedSlot();
    }

    /// <summary>
    /// Equals 8, the last valid hotbar index and the target when PrevSlot wraps below zero.
    /// </summary>
    public const int MAX_SLOT_INDEX = MAX_HOTBAR_SLOTS - 1;


    private TextureButton TextureButtonUp;
    private TextureButton TextureButtonDown;
    private LocalizedLabel LabelMaterialRow;

    public short CurrentMaterialTypeId
    {
        get
        {
            // Gives -1 when the selection is out of range; otherwise it returns whatever the
            // selected slot reports.
            if (CurrentSlotIndex < 0 || CurrentSlotIndex >= Slots.Length) { return -1; }
            var material = Slots[CurrentSlotIndex];
            return material.GetMaterialIdInSlot();
        }
    }
    
    /// <summary>
    /// Reads through Game.Inventory instead of this instance. Returns false when nothing is
    /// selected or the id maps to no material, and true only for a known material whose BuildsInto
    /// has no value.
    /// </summary>
    public static bool NonBuildableMaterialSelected()
    {
        var currentMaterialId = Game.Inventory.CurrentMaterialTypeId;
        if (currentMaterialId < 0) { return false; }
        var material = Utils.ToMaterial(currentMaterialId);
        if (material == null) { return false; }
        return !material.BuildsInto.HasValue;
    }

    public static BlueprintBarHUD BlueprintBarHUD { get; private set; }
    
    public static bool IsBlueprintSelected
    {
        get
        {
            // Each link is checked in turn, so this returns false instead of throwing when Init
            // has not set the bar, no slot is current or the slot holds no blueprint.
            if (BlueprintBarHUD == null) { return false; }
            if (BlueprintBarHUD.CurrentSlot == null) { return false; }
            if (BlueprintBarHUD.CurrentSlot.CurrentBlueprint == null) { return false; }
            return true;
        }
    }

    public Blueprint GetCurrentBlueprint()
    {
        // Unlike IsBlueprintSelected, this method and the two after it do not check
        // BlueprintBarHUD itself, so Init must have run.
        if (BlueprintBarHUD.CurrentSlot == null) { return null; }
        return BlueprintBarHUD.CurrentSlot.CurrentBlueprint;
    }

    public bool ClearCurrentBlueprintSlot()
    {
        if (BlueprintBarHUD.CurrentSlot == null) { return false; }
        BlueprintBarHUD.ClearBlueprint();
        return true;
    }

    public void AssignBlueprintToCurrentSlot(Blueprint blueprint)
    {
        if (BlueprintBarHUD.CurrentSlot == null) { return; }
        BlueprintBarHUD.AssignBlueprintToCurrentSlot(blueprint);
    }

    public static ParticleAcceleratorBarHUD ParticleAcceleratorBarHUD;
    private static MaterialLabel SelectedMaterialLabel;
    
    public static void RefreshSelectedMaterialLabel()
    {
        // The three checks compare one enum value, so at most one label text is written; the label
        // is made visible even if none matched.
        if (CurrentLowerToolbarType == LowerToolBarType.Blueprints)
        {
            SelectedMaterialLabel.ShowStringForBlueprintSlot(BlueprintBarHUD.CurrentSlot);
        }
        if (CurrentLowerToolbarType == LowerToolBarType.Materials)
        {
            SelectedMaterialLabel.ShowStringForInventorySlot(CurrentSlot);
        }
        if (CurrentLowerToolbarType == LowerToolBarType.ParticleAccelerator)
        {
            SelectedMaterialLabel.ShowStringForParticleAcceleratorSlot(ParticleAcceleratorBarHUD.CurrentSlot);
        }
        SelectedMaterialLabel.Visible = true;
    }

    /// <summary>
    /// Starts as Materials and changes only through RefreshLowerToolbarType.
    /// </summary>
    private static LowerToolBarType CurrentLowerToolbarType = LowerToolBarType.Materials;
    
    private static ToolbarHUD ToolbarHUD;

    public Inventory Init()
    {
        ToolbarHUD = GetNode<ToolbarHUD>("ToolbarHUD");
        ToolbarHUD.Init();
        SelectedMaterialLabel = GetNode<MaterialLabel>("SelectedMaterialLabel").Init();
        
        MaterialBarHUD = GetNode<Control>("MaterialBarHUD");

        // The array must exist before UpdateSelectedSlot runs below, because that method iterates
        // it.
        Slots = new HUDInventorySlot[MAX_HOTBAR_SLOTS];
        for (int i = 0; i < MAX_HOTBAR_SLOTS; ++i)
        {
            Slots[i] = MaterialBarHUD.GetNode<HUDInventorySlot>("Slot_" + i);
            Slots[i].Init(true, i);
        }

        BlueprintBarHUD = GetNode<BlueprintBarHUD>("BlueprintBarHUD").Init();
        ParticleAcceleratorBarHUD = GetNode<ParticleAcceleratorBarHUD>("ParticleAcceleratorBarHUD").Init();
        
        SlotButtons = new Button[MAX_HOTBAR_SLOTS];
        for(int i = 0; i < MAX_HOTBAR_SLOTS; ++i)
        {
            Button button = MaterialBarHUD.GetNode<Button>("Slot_" + i + "/Button");
            SlotButtons[i] = button;
        }

        // Each Init resets the material selection to the first slot.
        CurrentSlotIndex = 0;
        UpdateSelectedSlot();
        
        
        // wire up the button
        TextureButtonUp = MaterialBarHUD.GetNode<TextureButton>("TextureButtonUp");
        TextureButtonDown = MaterialBarHUD.GetNode<TextureButton>("TextureButtonDown");
        LabelMaterialRow = MaterialBarHUD.GetNode<LocalizedLabel>("LabelMaterialRow").Init("");
        TextureButtonUp.Pressed += OnButtonUpPressed;
        TextureButtonDown.Pressed += OnButtonDownPressed;

        return this;
    }

    public void OnButtonUpPressed()
    {
        PrevRow();
        TextureButtonUp.ReleaseFocus(); // prevents easily getting focus by keyboard
    }

    public void OnButtonDownPressed()
    {
        NextRow();
        TextureButtonDown.ReleaseFocus(); // prevents easily getting focus by keyboard
    }

    public void OnLocalizationChanged()
    {
        SelectedMaterialLabel.OnLocalizationChanged();
        for (int i = 0; i < MAX_HOTBAR_SLOTS; ++i)
        {
            Slots[i].OnLocalizationChanged();
        }
    }

    /// <summary>
    /// The local helper sets the type and the three bar visibilities together, so exactly the
    /// matching bar is shown. With the hub window open, the Blueprint tab selects the blueprint bar
    /// and any other tab selects materials. Otherwise the current tool decides, and with no tool
    /// the type stays as it was.
    /// </summary>
    public void RefreshLowerToolbarType()
    {
        void setCurrentLowerToolbarType(LowerToolBarType type) 
        {
            CurrentLowerToolbarType = type;
            MaterialBarHUD.Visible = CurrentLowerToolbarType == LowerToolBarType.Materials;
            BlueprintBarHUD.Visible = CurrentLowerToolbarType == LowerToolBarType.Blueprints;
            ParticleAcceleratorBarHUD.Visible = CurrentLowerToolbarType == LowerToolBarType.ParticleAccelerator;
        }
        if (Gameplay.CurrentWindowId == WindowId.HubWindow)
        {
            if (HubWindow.CurrentTab == HubTab.Blueprint)
            {
                setCurrentLowerToolbarType(LowerToolBarType.Blueprints);
            }
            else
            {
                setCurrentLowerToolbarType(LowerToolBarType.Materials);
            }
        }
        else if (ToolbarHUD.CurrentToolType != null)
        {
            // Tools are matched by their Name strings; any tool other than these two falls back to
            // the material bar.
            if (ToolbarHUD.CurrentToolType.Name == "Blueprint")
            {
                setCurrentLowerToolbarType(LowerToolBarType.Blueprints);
            }
            else if (ToolbarHUD.CurrentToolType.Name == "Particle Accelerator")
            {
                setCurrentLowerToolbarType(LowerToolBarType.ParticleAccelerator);
            }
            else
            {
                setCurrentLowerToolbarType(LowerToolBarType.Materials);
            }
        }
    }

    public void ApplyMaterialTypeIdToInventorySlot(int hudSlotIndex, short materialTypeId, Vector2? flyInFromPosition = null)
    {
        // A last item is currently fixed to some material type. Now, a new material type
        // (from a different type) gets loaded into the slot. If that new material type was already
        // in a different slot, we need to empty that other slot (because that scenario should 
        // not happen with the sim). It occurs on the client because the client predicts 
        // initial slot assignment.
        GD.Print($"Inventory->ApplyMaterialTypeIdToInventorySlot: HUD slot {hudSlotIndex} -> material type {materialTypeId}");
        // An invalid target index returns before any slot is cleared.
        if (hudSlotIndex < 0 || hudSlotIndex >= MAX_HOTBAR_SLOTS) { return; }
        // Example: material 5 shown in slot 2 and applied to slot 4 causes slot 2 to be cleared
        // with -1 first, then slot 4 to receive 5.
        for (var otherHudSlotIndex = 0; otherHudSlotIndex < MAX_HOTBAR_SLOTS; otherHudSlotIndex++)
        {
            if (otherHudSlotIndex == hudSlotIndex) { continue; }

            if (Slots[otherHudSlotIndex].GetMaterialIdInSlot() == materialTypeId)
            {
                // Clear the other slot - a specific material type can only exist once in the inventory bar.
                Slots[otherHudSlotIndex].Update(-1);
            }
        }
        
        // Apply the new material type
        Slots[hudSlotIndex].Update(materialTypeId, flyInFromPosition);
    }

    public void DisplayPlayerGrabResult(PlayerGrabResult playerGrabResult)
    {
        // Only the keys are used and the amounts are ignored; each grabbed material goes through
        // the same first-free-slot placement.
        foreach (var keyValuePair in playerGrabResult.MaterialIndexToAmount)
        {
            var materialTypeId = keyValuePair.Key;
            DisplayOnFirstAvailableSlot(materialTypeId);
        }
    }

    /// <summary>
    /// Nothing changes when the material is already shown or when no slot is empty.
    /// </summary>
    public void DisplayOnFirstAvailableSlot(short materialTypeId)
    {
        // Exit early if material type id is already displayed on an existing slot
        for (int i = 0; i < MAX_HOTBAR_SLOTS; i++)
        {
            if (Slots[i].GetMaterialIdInSlot() == materialTypeId) { return; }
        }
        
        // Find first available slot and display the material type id 
        for (int i = 0; i < MAX_HOTBAR_SLOTS; i++)
        {
            if (Slots[i].IsEmpty())
            {
                Slots[i].Update(materialTypeId);
                return;
            }
        }
    }

    public void NextSlot()
    {
        // Slot stepping is delegated to the visible bar; only the material bar's index is kept
        // here, wrapping from 8 back to 0.
        if (CurrentLowerToolbarType == LowerToolBarType.ParticleAccelerator) { ParticleAcceleratorBarHUD.OnNextSlotButtonPressed(); }
        if (CurrentLowerToolbarType == LowerToolBarType.Blueprints) { BlueprintBarHUD.OnNextSlotButtonPressed(); }
        if (CurrentLowerToolbarType == LowerToolBarType.Materials)
        {
            CurrentSlotIndex += 1;
            if (CurrentSlotIndex > MAX_SLOT_INDEX) { CurrentSlotIndex = 0; }
            UpdateSelectedSlot();
        }
        // Runs for every bar type, so slot contents and the selected-material label are refreshed
        // after any step.
        Update();
    }

    public void PrevSlot()
    {
        if (CurrentLowerToolbarType == LowerToolBarType.ParticleAccelerator) { ParticleAcceleratorBarHUD.OnPrevSlotButtonPressed(); }
        if (CurrentLowerToolbarType == LowerToolBarType.Blueprints) { BlueprintBarHUD.OnPrevSlotButtonPressed(); }
        if (CurrentLowerToolbarType == LowerToolBarType.Materials)
        {
            CurrentSlotIndex -= 1;
            // Wraps from 0 to MAX_SLOT_INDEX.
            if (CurrentSlotIndex < 0) { CurrentSlotIndex = MAX_SLOT_INDEX; }
            UpdateSelectedSlot();
        }
        Update();
    }
    
    public void NextRow()
    {
        // The row is stored in the player save data and cycles through rows 0 to 9; for example, 9
        // becomes 0.
        var newRow = (Game.LocalPlayerSaveData.CurrentMaterialBeltRow + 1) % 10;
        Game.LocalPlayerSaveData.CurrentMaterialBeltRow = newRow;
        Update();
    }

    public void PrevRow()
    {
        // Adding 10 before the modulo keeps the result non-negative: row 0 gives (0 - 1 + 10) % 10
        // = 9, whereas C# would yield -1 without it.
        var newRow = (Game.LocalPlayerSaveData.CurrentMaterialBeltRow - 1 + 10) % 10;
        Game.LocalPlayerSaveData.CurrentMaterialBeltRow = newRow;
        Update();
    }

    private void UpdateSelectedSlot()
    {
        for (int i = 0; i < MAX_HOTBAR_SLOTS; ++i)
        {
            // Marks exactly the slot at CurrentSlotIndex as selected and clears every other.
            Slots[i].SetSelected(i == CurrentSlotIndex);
        }
    }

    public void Flash()
    {
        for (int i = 0; i < MAX_HOTBAR_SLOTS; ++i)
        {
            Slots[i].Flash();
        }
    }

    /// <summary>
    /// Refreshes every slot. The row label is updated only while the material bar is active and is
    /// shown 1-based, so row 0 displays "1".
    /// </summary>
    public void Update()
    {
        for (int i = 0; i < Slots.Length; ++i)
        {
            Slots[i].Refresh();
        }

        if (CurrentLowerToolbarType == LowerToolBarType.Materials)
        {
            var row = Game.LocalPlayerSaveData.CurrentMaterialBeltRow;
            LabelMaterialRow.Text = (row + 1).ToString();
        }
        RefreshSelectedMaterialLabel();
    }

    public void Process(float delta)
    {
        ToolbarHUD.Process(delta);

        // Without the MaterialBelt upgrade the row buttons and label are hidden, though the row
        // value itself is kept.
        var materialBeltUnlocked = Utils.HasUpgrade("MaterialBelt");
        TextureButtonUp.Visible = materialBeltUnlocked;
        TextureButtonDown.Visible = materialBeltUnlocked;
        LabelMaterialRow.Visible = materialBeltUnlocked;
        
        if (CurrentLowerToolbarType == LowerToolBarType.Materials)
        {
            // Set tooltip, for unlocked upgrade only
            if (TextureButtonUp.IsHovered())
            {
                // Previews the row the up button leads to, using the same formula as PrevRow; from
                // row 0 the tooltip shows 10.
                var newRow = (Game.LocalPlayerSaveData.CurrentMaterialBeltRow - 1 + 10) % 10;
                var tooltip = Tr("TOOLTIP_ROW_MATERIALS").Replace("%1", (newRow + 1).ToString());
                Gameplay.Tooltip.Show(tooltip, GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
            }
            if (TextureButtonDown.IsHovered())
            {
                var newRow = (Game.LocalPlayerSaveData.CurrentMaterialBeltRow + 1) % 10;
                var tooltip = Tr("TOOLTIP_ROW_MATERIALS").Replace("%1", (newRow + 1).ToString());
                Gameplay.Tooltip.Show(tooltip, GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
            }
            
            // Records whether a slot is hovered so a lock toggle can fall back to the selected
            // slot below.
            var wasAnySlotHovered = false;
            foreach (var slot in Slots)
            {
                if (slot.IsHovered)
                {
                    wasAnySlotHovered = true;
                    var tooltip = slot.GetTooltipString();
                    
                    if (!string.IsNullOrEmpty(tooltip))
                    {
                        var tooltipOffset = slot.IsEmpty() ? new Vector2(0, -32) : new Vector2(0, -96); // tweaked to make the tooltip point to the 'body' of the slot when possible
                        Gameplay.Tooltip.Show(tooltip,
                            GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET + tooltipOffset);
                    }
                    else
                    {
                        Gameplay.Tooltip.Hide();
                    }

                    // If the hub window is open on its guide tab and the MaterialGuide upgrade is
                    // owned, a click on a slot holding a known material opens the guide to it. The
                    // click then selects the slot in every case.
                    if (Input.IsActionJustPressed("LMB"))
                    {
                        if (HubWindow.IsOpen && HubWindow.IsGuideTabActive())
                        {
                            var materialTypeId = slot.GetMaterialIdInSlot();
                            var material = Utils.ToMaterial(materialTypeId);
                            var unlockedMaterialGuide = Game.LocalPlayerSaveData.HasUpgrade("MaterialGuide");
                            if (material != null && unlockedMaterialGuide)
                            {
                                GuideWindow.OpenToMaterial(materialTypeId);
                            }
                        }
                        SetCurrentSlotIndex(slot.SlotIndex);
                        SlotButtons[slot.SlotIndex].ReleaseFocus(); // prevents easily getting focus by keyboard
                    }

                    if (Input.IsActionJustPressed("RMB"))
                    {
                        // A right click empties the hovered slot by applying -1.
                        Slots[slot.SlotIndex].Update(-1);
                    }

                    // Ignored while the user is typing in a line edit, so the key can still be
                    // entered as text.
                    if (Input.IsActionJustPressed("ToggleLockState") && !InputManager.IsTypingInLineEdit)
                    {
                        Slots[slot.SlotIndex].ToggleLockState();
                    }
                }
            }

            // If ToggleLockState is pressed while not hovering over any slot, toggle the lock-state of the SELECTED slot
            if (!wasAnySlotHovered && Input.IsActionJustPressed("ToggleLockState") && !InputManager.IsTypingInLineEdit)
            {
                Slots[CurrentSlotIndex].ToggleLockState();
            }
        }
        
        // The slots are refreshed only when the simulation holds a snapshot for the local player;
        // the snapshot returned here is not used further.
        if (Simulation.CurrentState.GetPlayerSnapshot(Avatars.LocalPlayerId, out var localPlayerSnapshot))
        {
            Update();
        }
    }
}
