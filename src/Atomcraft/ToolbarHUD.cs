/*
 * Keeps one static toolbar of eight slots that mirrors the local player's tool slots for the
 * current toolbelt row, out of five rows. Init must run once to register the instance, collect the
 * slot and button nodes and wire the row buttons; the static methods rely on Slots and Instance
 * being set by it. Refresh rebuilds every slot from the player snapshot and reapplies the current
 * index, and Process calls it each frame before handling tooltips and slot clicks. Slot changes go
 * through SetCurrentSlotIndex, which updates the selected tool, and then SelectSlot, which updates
 * highlights and the inventory's lower toolbar.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft;

public partial class ToolbarHUD : Control
{
    public static ToolbarHUD Instance { get; private set; }
    /// <summary>
    /// Last tool taken from a non-empty slot; it stays set when an empty slot is selected.
    /// </summary>
    public static ToolType SelectedToolType;

    public static List<ToolbarSlot> Slots { get; private set; }

    public static int CurrentSlotIndex { get; private set; }
    public static void SetCurrentSlotIndex(int index)
    {
        if (index < 0 || index >= 8)
        {
            GD.PrintErr($"Invalid slot index: {index}");
            return;
        }
        CurrentSlotIndex = index;
        // Selecting an empty slot leaves SelectedToolType unchanged, so the held tool stays the
        // same.
        if (Slots[CurrentSlotIndex].ToolType != null)
        {
            SelectedToolType = Slots[CurrentSlotIndex].ToolType;
        }
        SelectSlot(CurrentSlotIndex);
    }

    public static ToolType CurrentToolType
    {
        get
        {
            if (SelectedToolType == null)
            {
                // Falls back to the Hand tool when no slot tool has been picked yet.
                return Data.ToolTypes.Get("Hand");
            }
            return SelectedToolType;
        }
    }


    public static bool IsHovered()
    {
        if (Instance == null)
        {
            GD.PrintErr("ToolbarHUD: Instance is null. Cannot check if hovered.");
            return false;
        }

        return Instance.GetGlobalRect().HasPoint(Instance.GetGlobalMousePosition());
    }

    public static TextureButton TextureButtonUp;
    public static TextureButton TextureButtonDown;

    public static void NextToolSlot()
    {
        if (Game.LocalPlayerSnapshot == null)
        {
            GD.PrintErr("ToolbarHUD->NextToolSlot: LocalPlayerSnapshot is null!");
            return;
        }

        // Wraps past the last slot, e.g. from 7 to 0.
        int nextIndex = (CurrentSlotIndex + 1) % 8;

        // Skips slots whose tool id is -1 in the current row; if every other slot is empty, the
        // loop comes back to the current index and selects it again.
        while (Game.LocalPlayerSnapshot.GetToolSlot(nextIndex, Game.LocalPlayerSaveData.CurrentToolbeltRow).ToolTypeId == -1)
        {
            nextIndex = (nextIndex + 1) % 8;
            if (nextIndex == CurrentSlotIndex)
            {
                break;
            }
        }

        if (InputManager.UsingGamepad) InputManager.ResetCursorPosition();

        SetCurrentSlotIndex(nextIndex);
    }

    public static void PrevToolSlot()
    {
        if (Game.LocalPlayerSnapshot == null)
        {
            GD.PrintErr("ToolbarHUD->PrevToolSlot: LocalPlayerSnapshot is null!");
            return;
        }

        // Adding 8 before the modulo keeps the index non-negative, e.g. 0 goes to 7, since C# %
        // keeps the sign of a negative operand.
        int prevIndex = (CurrentSlotIndex - 1 + 8) % 8;

        while (Game.LocalPlayerSnapshot.GetToolSlot(prevIndex, Game.LocalPlayerSaveData.CurrentToolbeltRow).ToolTypeId == -1)
        {
            prevIndex = (prevIndex - 1 + 8) % 8;
            if (prevIndex == CurrentSlotIndex)
            {
                break;
            }
        }

        if (InputManager.UsingGamepad) InputManager.ResetCursorPosition();

        SetCurrentSlotIndex(prevIndex);
    }

    public static ToolbarSlot GetLaserSlot()
    {
        // Returns the first slot holding the Laser tool type, or null when no slot holds it.
        return Slots.Find(slot => slot.ToolType == Data.ToolTypes.Get("Laser"));
    }

    public void Init()
    {
        // A second Init replaces the old instance and queues the old node for freeing.
        if (Instance != null)
        {
            GD.PrintErr("ToolbarHUD: Instance already exists. Destroying duplicate.");
            Instance.QueueFree();
        }
        Instance = this;

        Slots = new List<ToolbarSlot>();
        for (int i = 0; i < 8; ++i)
        {
            // Slot nodes are found by the names ToolbarSlot_0 to ToolbarSlot_7, and each is given
            // its index.
            ToolbarSlot slot = GetNode<ToolbarSlot>($"ToolbarSlot_{i}");
            slot.Init(i);
            Slots.Add(slot);
        }

        SlotButtons = new List<Button>();
        for (int i = 0; i < 8; ++i)
        {
            Button button = GetNode<Button>($"ToolbarSlot_{i}/Button");
            SlotButtons.Add(button);
        }

        // Runs after Slots is filled, since SelectSlot checks the index against Slots.Count.
        SelectSlot(0);

        TextureButtonUp = GetNode<TextureButton>("TextureButtonUp");
        TextureButtonDown = GetNode<TextureButton>("TextureButtonDown");
        TextureButtonUp.Pressed += OnButtonUpPressed;
        TextureButtonDown.Pressed += OnButtonDownPressed;
    }

    void OnButtonUpPressed()
    {
        PrevRow();
        TextureButtonUp.ReleaseFocus();
    }

    void OnButtonDownPressed()
    {
        NextRow();
        TextureButtonDown.ReleaseFocus();
    }

    public static void NextRow()
    {
        // Rows wrap over five, e.g. 4 goes back to 0; Refresh then reloads the slots for the new
        // row.
        Game.LocalPlayerSaveData.CurrentToolbeltRow = (Game.LocalPlayerSaveData.CurrentToolbeltRow + 1) % 5;

        Refresh();
    }

    public static void PrevRow()
    {
        // Adding 5 avoids a negative remainder, so row 0 goes to 4.
        Game.LocalPlayerSaveData.CurrentToolbeltRow = (Game.LocalPlayerSaveData.CurrentToolbeltRow - 1 + 5) % 5;

        Refresh();
    }

    public static void OnPutDown()
    {
        foreach (ToolbarSlot slot in Slots)
        {
            slot.OnPutDown();
        }
    }

    public static void Refresh()
    {
        // Returns early outside the gameplay page or a session, so the slots keep their last
        // contents then.
        if (UI.CurrentPageId != PageId.Gameplay)
        {
            return;
        }

        if (!Game.InSession)
        {
            return;
        }
        if (ToolbarHUD.Instance == null)
        {
            GD.PrintErr("ToolbarHUD: Instance is null. Cannot refresh.");
            return;
        }

        // All slots are cleared first, so if the snapshot lookup below fails they stay empty
        // rather than showing the previous row's tools.
        for (int i = 0; i < 8; ++i)
        {
            Slots[i].ClearToolType();
        }

        SimPlayerSnapshot csp = Game.LocalPlayerSnapshot;
        if (csp == null)
        {
            GD.PrintErr("ToolbarHUD->Refresh: failed to get local player snapshot!");
            return;
        }
        for (int i = 0; i < 8; ++i)
        {
            // Slots past the snapshot's ToolSlots length get no tool.
            if (i >= csp.ToolSlots.Length)
            {
                Slots[i].SetToolType(null);
                continue;
            }
            SimToolSlot ts = csp.GetToolSlot(i, Game.LocalPlayerSaveData.CurrentToolbeltRow);
            if (ts == null)
            {
                GD.PrintErr($"ToolbarHUD->Refresh: failed to get tool slot for index {i} and toolbelt row {Game.LocalPlayerSaveData.CurrentToolbeltRow}!");
                Slots[i].SetToolType(null);
                continue;
            }


            ToolType toolType = Data.ToolTypes.Get(ts.ToolTypeId);
            Slots[i].SetToolType(toolType);
        }

        foreach (ToolbarSlot toolbarSlot in Slots)
        {
            toolbarSlot.Refresh();
        }

        // Reapplies the current index so SelectedToolType and the highlight follow the new slot
        // contents.
        SetCurrentSlotIndex(CurrentSlotIndex);

        if (CurrentToolType != null)
        {
            if (GodotObject.IsInstanceValid(Avatars.LocalAvatar))
                Avatars.LocalAvatar.UpdateVisibleTool(CurrentToolType.Name);
        }

        // The row buttons are shown only when the ToolBelt upgrade is owned.
        bool toolBeltUpgraded = Utils.HasUpgrade("ToolBelt");
        TextureButtonUp.Visible = toolBeltUpgraded;
        TextureButtonDown.Visible = toolBeltUpgraded;
    }

    /// <summary>
    /// Init replaces this list with the Button children of the eight slots, in slot order.
    /// </summary>
    static List<Button> SlotButtons = new List<Button>();

    public static void SelectSlot(int index)
    {
        if (index < 0 || index >= Slots.Count)
        {
            GD.PrintErr($"Invalid slot index: {index}");
            return;
        }
        // Unlike SetCurrentSlotIndex, this changes only the index, the highlights and the
        // inventory toolbar, not SelectedToolType.
        CurrentSlotIndex = index;
        for (int i = 0; i < Slots.Count; ++i)
        {
            Slots[i].Deselect();
        }
        Slots[index].Select();

        if (Game.Inventory != null)
        {
            Game.Inventory.RefreshLowerToolbarType();
        }
    }

    public void Process(float delta)
    {
        // Refresh runs every frame, so the slot contents follow the snapshot and the current row
        // each frame.
        Refresh();

        if (TextureButtonUp.IsHovered())
        {
            int currentRow = Game.LocalPlayerSaveData.CurrentToolbeltRow;
            // The tooltip names the row the button would switch to, counted from 1; from row 0 the
            // up button names row 5.
            int prevRow = (currentRow - 1 + 5) % 5;
            string text = Tr("TOOLTIP_ROW_TOOLS").Replace("%1", (prevRow + 1).ToString());
            Gameplay.Tooltip.Show(text, GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET, null);
        }

        if (TextureButtonDown.IsHovered())
        {
            int currentRow = Game.LocalPlayerSaveData.CurrentToolbeltRow;
            // In the same way, from row 4 the down button names row 1.
            int nextRow = (currentRow + 1) % 5;
            string text = Tr("TOOLTIP_ROW_TOOLS").Replace("%1", (nextRow + 1).ToString());
            Gameplay.Tooltip.Show(text, GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET, null);
        }

        foreach (ToolbarSlot slot in Slots)
        {
            if (slot.IsHovered)
            {
                // Hovering an empty slot hides the tooltip.
                if (slot.ToolType != null)
                    Gameplay.Tooltip.Show(slot.ToolType.GetTooltipString(), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET, null);
                else
                    Gameplay.Tooltip.Hide();

                if (Input.IsActionJustPressed("LMB"))
                {
                    // NOTE: if the toolbox is open, it handles closing the window and then reporting the item index
                    if (!HubWindow.IsOpen || !HubWindow.IsToolboxTabActive())
                    {
                        SetCurrentSlotIndex(slot.SlotIndex);
                        // NOTE: Focus can be grabbed from the TextureButtonUp and TextureButtonDown nodes, which can 
                        // cause ToolbarHUD->Process to think that *this* Button is no longer hovered and hide the 
                        // tooltip that was informing the user that they'd switch toolbelt rows. So we explicitly 
                        // release the focus and make another call to IsHovered later in ToolbarHUD->Process.
                        SlotButtons[slot.SlotIndex].ReleaseFocus();
                    }
                }
            }
            // Every slot gets Process each frame, whether hovered or not.
            slot.Process(delta);
        }
    }
}
