/*
 * Manages a bar of five blueprint slots, each a child node "Slot_i" with its own "Button". Init
 * must run before any other member, because it fills the slot and button arrays and selects slot
 * 0. Every change of selection goes through SetSelectedSlot, which highlights one slot and
 * notifies Inventory and BlueprintStateHUD. The other actions (assigning, clearing) act on
 * whichever slot is selected.
 */
using Godot;

namespace Atomcraft;

public partial class BlueprintBarHUD : Control
{
    public const int MAX_BLUEPRINT_SLOTS = 5;

    private HUDBlueprintSlot[] Slots;
    private Button[] SlotButtons;
    /// <summary>
    /// -1 means no slot is selected yet, so CurrentSlot returns null until Init selects slot 0.
    /// </summary>
    public int CurrentSlotIndex { get; private set; } = -1;

    public HUDBlueprintSlot CurrentSlot =>
        CurrentSlotIndex < 0 || CurrentSlotIndex >= Slots.Length ? null : Slots[CurrentSlotIndex];

    public BlueprintBarHUD Init()
    {
        Slots = new HUDBlueprintSlot[MAX_BLUEPRINT_SLOTS];
        for (int i = 0; i < MAX_BLUEPRINT_SLOTS; i++)
        {
            Slots[i] = GetNode<HUDBlueprintSlot>($"Slot_{i}");
            Slots[i].Init();
        }

        SlotButtons = new Button[MAX_BLUEPRINT_SLOTS];
        for (int i = 0; i < MAX_BLUEPRINT_SLOTS; i++)
        {
            SlotButtons[i] = GetNode<Button>($"Slot_{i}/Button");
            // The for-loop variable is shared across iterations, so each handler needs its own
            // copy; otherwise every button would report index 5.
            int index = i;
            SlotButtons[i].Pressed += () => OnSlotButtonPressed(index);
        }

        // Only slots 0 to 2 get starting blueprints here; slots 3 and 4 keep whatever their own
        // Init set.
        SetSelectedSlot(0);

        Slots[0].ApplyBlueprint(Blueprints.GetBlueprintByName("Simple Forge"));
        Slots[1].ApplyBlueprint(Blueprints.GetBlueprintByName("Runoff Forge"));
        Slots[2].ApplyBlueprint(Blueprints.GetBlueprintByName("Glass Bottle"));

        return this;
    }

    public void Update()
    {
        // update slots
        for (int i = 0; i < Slots.Length; i++)
        {
            Slots[i].Refresh();
        }
    }

    public void OnNextSlotButtonPressed()
    {
        // Wraps forward, for example from slot 4: 4 + 1 = 5, which resets to 0.
        int selectedIndex = CurrentSlotIndex + 1;
        if (selectedIndex >= MAX_BLUEPRINT_SLOTS)
        {
            selectedIndex = 0;
        }

        SetSelectedSlot(selectedIndex);
    }

    public void OnPrevSlotButtonPressed()
    {
        // Wraps backward, for example from slot 0: 0 - 1 = -1, which becomes 4.
        int selectedIndex = CurrentSlotIndex - 1;
        if (selectedIndex < 0)
        {
            selectedIndex = MAX_BLUEPRINT_SLOTS - 1;
        }

        SetSelectedSlot(selectedIndex);
    }

    public void SetSelectedSlot(int index)
    {
        // An out-of-range index leaves the selection unchanged and sends no notifications.
        if (index < 0 || index >= MAX_BLUEPRINT_SLOTS)
        {
            return;
        }

        CurrentSlotIndex = index;
		
        for (int i = 0; i < MAX_BLUEPRINT_SLOTS; i++)
        {
            Slots[i].SetSelected(i == CurrentSlotIndex);
        }

        Inventory.RefreshSelectedMaterialLabel();
        BlueprintStateHUD.OnChangedSelectedBlueprintSlot();
    }

    public void AssignBlueprintToCurrentSlot(Blueprint blueprint)
    {
        if (CurrentSlot == null)
        {
            return;
        }

        CurrentSlot.ApplyBlueprint(blueprint);
    }

    /// <summary>
    /// Returns false only when no slot is selected; otherwise it empties the current slot by
    /// applying a null blueprint.
    /// </summary>
    public bool ClearBlueprint()
    {
        if (CurrentSlot == null)
        {
            return false;
        }

        CurrentSlot.ApplyBlueprint(null);
        return true;
    }

    private void OnSlotButtonPressed(int index)
    {
        if (index < 0 || index >= MAX_BLUEPRINT_SLOTS)
        {
            return;
        }

        SetSelectedSlot(index);
    }
}
