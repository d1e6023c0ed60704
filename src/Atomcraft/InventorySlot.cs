using Godot;

namespace Atomcraft;

public partial class InventorySlot : TextureRect
{
    TileMapLayer TileMap;
    const int TILEMAPWIDTH = 8; // Width of the tile map (this should match the tile map width)

    public const int MAX_DISPLAY_PIXELS = 64;
    public int SlotId { get; private set; }
    public int InventorySlotId { get; private set; } // ID of this inventory slot that this display refers to - if the display is linked to the HUD it will have its bar index as its slot id
    public Image Image { get; private set; }
    ImageTexture ImageTexture;
    Sprite2D Sprite2D;
    LocalizedLabel LabelBelow; // shown if our hud hotbar slot
    LocalizedLabel LabelOnTop; // shown if not our hud hotbar slot
    public short MaterialTypeId { get; private set; }
    public int Amount { get; private set; }
    const float FLASH_TIME = 0.2f; // How long to flash the slot when full
    float FlashDurationRemaining = 0.0f;
    bool IsHUDHotBarSlot = false;
    bool IsPickedUp = false; // Whether this inventory slot is currently picked up (not it's displayed in the grid) but not in actual inventory
    bool ShowNumbers = false; // Whether to show the number of items in the inventory slot
    bool IsSelected = false; // Whether this slot is currently selected in the hud

    public void Init(int slotIndex, bool isHUDHotBarSlot)
    {
        SlotId = slotIndex;
        InventorySlotId = slotIndex; // Default to slot id, can be changed later
        LabelBelow = GetNodeOrNull<LocalizedLabel>("LabelBelow");
        LabelOnTop = GetNodeOrNull<LocalizedLabel>("LabelOnTop");
        Sprite2D = GetNode<Sprite2D>("Sprite2D");
        // The backing image is 8 wide and 64 / 8 = 8 tall, so one pixel per unit up to
        // MAX_DISPLAY_PIXELS; the byte array is 64 * 4 because Rgba8 uses four bytes per pixel.
        Image = Image.CreateFromData(TILEMAPWIDTH, MAX_DISPLAY_PIXELS / TILEMAPWIDTH, false, Image.Format.Rgba8, new byte[MAX_DISPLAY_PIXELS * 4]);
        ImageTexture = ImageTexture.CreateFromImage(Image);
        Sprite2D.Texture = ImageTexture;
        MaterialTypeId = -1; // No material
        Amount = 0; // Empty slot
        IsHUDHotBarSlot = isHUDHotBarSlot;

        if (LabelOnTop != null)
        {
            LabelOnTop.Visible = !isHUDHotBarSlot;
        }
        if (LabelBelow != null)
        {
            LabelBelow.Visible = isHUDHotBarSlot;
        }

        ClearPixels();

        SetShowNumbers(false);
    }

    public void SetShowNumbers(bool show)
    {
        ShowNumbers = show;
        if (LabelOnTop != null)
        {
            LabelOnTop.Visible = !IsHUDHotBarSlot && show;
        }
    }

    void RefreshPixels()
    {
        int amount = Amount;

        // Rows are filled from the bottom up and left to right, so units stack like a pile; y uses
        // TILEMAPWIDTH as the height, which holds only while the image stays square.
        for (int y = TILEMAPWIDTH - 1; y >= 0; y--)
        {
            for (int x = 0; x < TILEMAPWIDTH; x++)
            {
                // Amounts above 64 still fill just the 64 pixels; the remainder never shows in the
                // grid and appears only in the label.
                if (amount > 0)
                {
                    if (MaterialTypeId.ToMaterial() != null)
                    {
                        // Set the pixel color based on the material
                        if (MaterialColorIndex.TryGetColor(MaterialTypeId, x, y, Gameplay.AnimTick, out Color color))
                        {
                            Image.SetPixel(x, y, color);
                        }
                        else
                        {
                            Image.SetPixel(x, y, Colors.Transparent); // Fallback to transparent if color not found
                        }
                    }
                    else
                    {
                        Image.SetPixel(x, y, Colors.Transparent); // Fallback to transparent if material not found
                    }

                    amount--;
                }
                else
                {
                    Image.SetPixel(x, y, Colors.Transparent); // Fill remaining space with transparent
                }
            }
        }

        (Sprite2D.Texture as ImageTexture).Update(Image); // Update the texture with the new image
    }

    public void ClearPixels()
    {
        // Clear all the pixels in the inventory slot
        for (int x = 0; x < TILEMAPWIDTH; x++)
        {
            for (int y = 0; y < TILEMAPWIDTH; y++)
            {
                Image.SetPixel(x, y, Colors.Transparent);
            }
        }

        (Sprite2D.Texture as ImageTexture).Update(Image); // Update the texture with the new image
    }

    /// <summary>
    /// While picked up, incoming state is ignored entirely, so material and amount keep their
    /// values from before the pick-up and OnPutDown redraws those.
    /// </summary>
    public void Update(SimInventorySlot simInventorySlot)
    {
        if (IsPickedUp)
        {
            return; // Don't update if the slot is picked up, as it will be updated when put down
        }

        // Update the local vars
        MaterialTypeId = simInventorySlot.MaterialTypeId;
        Amount = simInventorySlot.Amount;

        // -1 marks an empty slot; hotbar slots then show "0" while grid slots show nothing.
        if (MaterialTypeId == -1)
        {
            // Empty slot
            ClearPixels();

            if (IsHUDHotBarSlot)
            {
                if (LabelBelow != null)
                {
                    LabelBelow.Text = "0"; // Show zero for below label
                }
            }
            else
            {
                if (LabelOnTop != null)
                {
                    LabelOnTop.Text = ""; // Show empty string for on top label
                }
            }
        }
        else
        {
            // Update the inventory slot with the new item data
            RefreshPixels();

            if (IsHUDHotBarSlot)
            {
                if (LabelBelow != null)
                {
                    // This overload formats the amount through Utils.GetMaterialAmountString,
                    // while the (materialTypeId, amount) overload writes the raw number.
                    LabelBelow.Text = Utils.GetMaterialAmountString(Amount); // Update the number of items in the inventory slot
                }
            }
            else
            {
                if (LabelOnTop != null)
                {
                    LabelOnTop.Text = Utils.GetMaterialAmountString(Amount); // Update the number of items in the inventory slot
                }
            }
        }
    }

    /// <summary>
    /// The id is stored before the lookup, so it changes even though a picked-up slot skips the
    /// rest of the refresh.
    /// </summary>
    public void Update(int inventorySlotId)
    {
        // Fetch the updated value
        InventorySlotId = inventorySlotId; // Set the inventory slot id so we can refer to it later
        // The index must be valid for the local player's InventorySlots or the lookup throws.
        Simulation.CurrentState.GetPlayerSnapshot(Avatars.LocalPlayerId, out SimPlayerSnapshot simPlayerSnapshot);
        Update(simPlayerSnapshot.InventorySlots[inventorySlotId]);
    }

    public void Update(short materialTypeId, int amount)
    {
        if (IsPickedUp)
        {
            return; // Don't update if the slot is picked up, as it will be updated when put down
        }
        // Update the local vars
        MaterialTypeId = materialTypeId;
        Amount = amount;

        if (MaterialTypeId == -1)
        {
            // Empty slot
            ClearPixels();

            if (IsHUDHotBarSlot)
            {
                if (LabelBelow != null)
                {
                    LabelBelow.Text = "0"; // Show zero for below label
                }
            }
            else
            {
                if (LabelOnTop != null)
                {
                    LabelOnTop.Text = ""; // Show empty string for on top label
                }
            }
        }
        else
        {
            // Update the inventory slot with the new item data
            RefreshPixels();

            if (IsHUDHotBarSlot)
            {
                if (LabelBelow != null)
                {
                    LabelBelow.Text = Amount.ToString(); // Update the number of items in the inventory slot
                }
            }
            else
            {
                if (LabelOnTop != null)
                {
                    LabelOnTop.Text = Amount.ToString(); // Update the number of items in the inventory slot
                }
            }
        }
    }

    public void SetSelected(bool isSelected)
    {
        IsSelected = isSelected; // Set the selected state
    }

    public void Flash()
    {
        // The red set here lasts only until the next _Process, which sets the colour every frame
        // from the remaining time.
        FlashDurationRemaining = FLASH_TIME;
        // Flash the inventory slot with a color
        SelfModulate = new Color(1, 0, 0, 1); // Set to red to indicate flashing
    }

    public override void _Process(double delta)
    {
        float fDelta = (float)delta;
        // Flashing is decided before the timer is reduced, so the frame that crosses zero still
        // draws red.
        bool isFlashing = FlashDurationRemaining > 0;

        if (isFlashing)
        {
            FlashDurationRemaining -= fDelta;
        }

        if (IsHUDHotBarSlot)
        {
            // Hotbar slots dim to half opacity when not selected; grid slots ignore selection.
            SelfModulate = isFlashing ? Colors.Red : IsSelected ? Colors.White : new Color(1, 1, 1, 0.5f);
        }
        else
        {
            SelfModulate = isFlashing ? Colors.Red : Colors.White;
        }
    }

    public void OnLocalizationChanged()
    {
        // Only the label made visible for this slot kind is refreshed.
        if (IsHUDHotBarSlot)
        {
            if (LabelBelow != null)
            {
                LabelBelow.OnLocalizationChanged(); // Update the label text
            }
        }
        else
        {
            if (LabelOnTop != null)
            {
                LabelOnTop.OnLocalizationChanged(); // Update the label text
            }
        }
    }

    public string GetTooltipString()
    {
        if (MaterialTypeId == -1)
        {
            return "Empty"; // If the slot is empty, return "Empty"
        }

        BaseMaterial baseMaterial = MaterialTypeId.ToMaterial();
        if (baseMaterial == null)
        {
            return "Unknown Material"; // If the material type is unknown, return "Unknown Material"
        }

        // The formula's digits are turned into subscripts for display; name, formula and amount go
        // on separate lines.
        return $"{baseMaterial.Name}\n{baseMaterial.Formula.ReplaceDigitsWithSubscript()}\nAmount: {Amount}"; // Return the material name and amount
    }

    public void OnPickUp()
    {
        if (Game.VERBOSE)
        {
            GD.Print("Clicked inventory slot: " + MaterialTypeId.ToString());
        }

        // Set before clearing so updates arriving while held cannot redraw the pixels.
        IsPickedUp = true;

        ClearPixels();

        // Play the sound for picking up the inventory slot
        Audio.Play(AudioCueTypes.HUB_INVENTORY_PICKUP);
    }

    public void OnPutDown()
    {
        IsPickedUp = false;
        // Redraws from the values held at pick-up, not from current inventory state; labels are
        // left unchanged.
        RefreshPixels();

        // Play the sound for putting down the inventory slot
        Audio.Play(AudioCueTypes.HUB_INVENTORY_DROP);
    }
}
