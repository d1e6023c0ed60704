using Godot;

namespace Atomcraft;

public partial class HUDInventorySlot : TextureRect
{
    private TileMapLayer TileMap;
    private const int TILEMAPWIDTH = 8;
    public const int MAX_DISPLAY_PIXELS = 64;

    // The image we create internally
    public Image Image { get; private set; }

    // The image x/y position in the inventory
    public int SlotIndex { get; private set; }
    /// <summary>
    /// Each belt row holds 9 slots, so row 2, slot 3 maps to saved index 21; every save/snapshot
    /// lookup goes through this index, not SlotIndex.
    /// </summary>
    private int EffectiveSlotIndex => (int)(SlotIndex + Game.LocalPlayerSaveData.CurrentMaterialBeltRow * 9);

    private ImageTexture ImageTexture;
    private Sprite2D PrevSprite2D;
    private Sprite2D Sprite2D;
    private LocalizedLabel LabelBelow;
    private LocalizedLabel LabelOnTop;
    private LockState LockState;

    // The material type in this slot
    public short MaterialTypeId { get; private set; }

    /// <summary>
    /// Returns -1 for a slot with no material unless creative mode or a lock keeps the material
    /// type shown.
    /// </summary>
    public short GetMaterialIdInSlot()
    {
        // An empty slot, nothing to see here
        if (Amount == 0 && !Game.IsInCreativeMode && !IsLocked)
        {
            return -1;
        }

        return MaterialTypeId;
    }

    // Get how many of this material this player has.
    public int Amount { get; private set; }

    public bool IsEmpty()
    {
        // Same emptiness rule as GetMaterialIdInSlot, plus a slot with no assigned material.
        return MaterialTypeId == -1 || (Amount == 0 && !Game.IsInCreativeMode && !IsLocked);
    }

    // Whether this is being hovered over
    public bool IsHovered
    {
        get
        {
            // With a gamepad the mouse position is meaningless, so hover is never reported.
            if (InputManager.UsingGamepad)
            {
                return false;
            }

            var localMousePos = GetGlobalMousePosition();
            return GetGlobalRect().HasPoint(localMousePos);
        }
    }

    // How long the flash should last, in seconds
    private const float FLASH_TIME = 0.2f;

    // How long until the current timer will elapse, 0 if not flashing now
    private float FlashDurationRemaining;

    // Whether this is an inventory slot in the pop-up material belt, or one in the HUD hotbar
    private bool IsHUDHotBarSlot;
    private bool IsPickedUp;
    private bool ShowNumbers;

    public void Init(bool isHUDHotBarSlot, int slotIndex)
    {
        LabelBelow = GetNodeOrNull<LocalizedLabel>("LabelBelow").Init("");
        LabelOnTop = GetNodeOrNull<LocalizedLabel>("LabelOnTop").Init("");
        PrevSprite2D = GetNode<Sprite2D>("PrevSprite2D");
        Sprite2D = GetNode<Sprite2D>("Sprite2D");

        SlotIndex = slotIndex;
        // 8x8 RGBA8 needs 4 bytes per pixel, 256 bytes in all, starting fully transparent.
        Image = Image.CreateFromData(8, 8, false, Image.Format.Rgba8, new byte[8 * 8 * 4]);

        ImageTexture = ImageTexture.CreateFromImage(Image);
        Sprite2D.Texture = ImageTexture;

        MaterialTypeId = -1;
        Amount = 0;
        IsHUDHotBarSlot = isHUDHotBarSlot;
        if (LabelOnTop != null)
        {
            LabelOnTop.Visible = isHUDHotBarSlot == false;
        }

        if (LabelBelow != null)
        {
            LabelBelow.Visible = isHUDHotBarSlot;
        }

        // LockState is used without null checks in ToggleLockState and _Process, so the node must
        // exist.
        LockState = GetNodeOrNull<LockState>("LockState").Init();

        ClearPixels();
        SetShowNumbers(false);
    }

    public void SetShowNumbers(bool show)
    {
        ShowNumbers = show;
        if (LabelOnTop != null)
        {
            // The top label only shows in the pop-up belt and only while numbers are turned on.
            LabelOnTop.Visible = IsHUDHotBarSlot == false && show == true;
        }
    }

    private void RefreshPixels(Vector2? flyInFromPosition = null)
    {
        // One pixel per unit of material, capped by the 64 cells of the 8x8 image; creative mode
        // always paints a full slot.
        int amountRemainingToPaint = Game.IsInCreativeMode ? MAX_DISPLAY_PIXELS : Amount;

        if (flyInFromPosition.HasValue)
        {
            // Snapshot the old pattern into PrevSprite2D before repainting, because Sprite2D's
            // texture is updated in place below and the old look would otherwise be lost during
            // the fly-in.
            PrevSprite2D.Texture = (ImageTexture)Sprite2D.Texture.Duplicate();
            PrevSprite2D.Show();
        }

        // Every material is manually painted into a specific 8x8 pattern
        // defined in MaterialColorIndex via TryGetColor's x and y.
        // The 8x8 pattern may optionally be animated.
        for (int y = 7; y >= 0; y--)
        {
            for (int x = 0; x < 8; x++)
            {
                if (amountRemainingToPaint > 0)
                {
                    if (MaterialColorIndex.TryGetColor(MaterialTypeId, x, y, Gameplay.AnimTick, out var color))
                    {
                        Image.SetPixel(x, y, color);
                    }
                    else
                    {
                        // No material (or some weird error). Just set the color and let someone else deal with it
                        Image.SetPixel(x, y, Colors.Transparent);
                    }
                    amountRemainingToPaint--;
                }
                else
                {
                    // No more material to paint. Pad the rest with transparent
                    Image.SetPixel(x, y, Colors.Transparent);
                }
            }
        }

        (Sprite2D.Texture as ImageTexture).Update(Image);

        if (flyInFromPosition.HasValue)
        {
            Sprite2D.GlobalPosition = flyInFromPosition.Value;
            Sprite2D.Scale = SourceScale;
            FlyInAnimationRemaining = FLY_IN_DURATION;
        }
    }

    public void ClearPixels()
    {
        // Refresh the image with all transparent pixels
        for (int y = 0; y < 8; y++)
        {
            for (int x = 0; x < 8; x++)
            {
                Image.SetPixel(x, y, Colors.Transparent);
            }
        }

        (Sprite2D.Texture as ImageTexture).Update(Image);

        if (PrevSprite2D != null && PrevSprite2D.Texture != null)
        {
            (PrevSprite2D.Texture as ImageTexture).Update(Image);
        }
    }

    private string GetAmountString()
    {
        // Amounts use integer division, so they round down: 1,999,999 shows "1M", 15,999 shows
        // "15K", 1,250 shows "1.2K".
        if (Amount >= 1000000)
        {
            // 1.0M, 2.0M, etc
            return (Amount / 1000000).ToString() + "M";
        } else if (Amount >= 10000)
        {
            // 10K, 20K, etc
            return (Amount / 1000).ToString() + "K";
        } else if (Amount >= 1100)
        {
            // 1.1K, 1.2K, etc
            return (Amount / 1000).ToString() + "." + (Amount % 1000 / 100).ToString() + "K";
        } else if (Amount >= 1000 && Amount < 1100)
        {
            // Just 1K
            return "1K";
        }
        
        // 0-999, just show it
        return Amount.ToString();
    }

    public void Update(short materialTypeId, Vector2? flyInFromPosition = null)
    {
        var material = materialTypeId.ToMaterial(); 
        var materialName = material != null ? material.Name : null;

        if (Game.LocalPlayerSaveData == null)
        {
            GD.PrintErr("HUDInventorySlot->Update: Game.LocalPlayerSaveData is null");
            return;
        }

        // Update the saved name for this material, so the next update will show the correct thing
        Game.LocalPlayerSaveData.SetMaterialHUDSetting(EffectiveSlotIndex, materialName);

        // Also update the current state, just to be safe
        Simulation.CurrentState.GetPlayerSnapshot(Avatars.LocalPlayerId, out var localSim);
        if (localSim != null)
        {
            // Keeps the live simulation snapshot in step with the save data for the same slot.
            localSim.InventorySlotMaterialNames[EffectiveSlotIndex] = materialName;
        }

        // Show the new material
        Refresh(flyInFromPosition);
    }

    public void OnLocalizationChanged()
    {
        if (LabelBelow != null)
        {
            LabelBelow.OnLocalizationChanged();
        }

        if (LabelOnTop != null)
        {
            LabelOnTop.OnLocalizationChanged();
        }
    }

    public void Refresh(Vector2? flyInFromPosition = null)
    {
        // Get the material
        var materialName = Game.LocalPlayerSaveData.GetMaterialHUDSetting(EffectiveSlotIndex);
        if (materialName == null)
        {
            MaterialTypeId = -1;
        }
        else
        {
            MaterialTypeId = Materials.GetBaseMaterialId(materialName);
        }

        Simulation.CurrentState.GetPlayerSnapshot(Avatars.LocalPlayerId, out var localPlayer);
        if (localPlayer == null)
        {
            // We shouldn't be here. We'll be OK, we'll get a call to Refresh again when appropriate
            return;
        }

        // Creative mode ignores the amount entirely, always drawing a full slot with no number.
        if (Game.IsInCreativeMode)
        {
            RefreshPixels(flyInFromPosition);

            if (IsHUDHotBarSlot)
            {
                if (LabelBelow != null)
                {
                    LabelBelow.Text = "";
                }
            } else
            {
                if (LabelOnTop != null)
                {
                    LabelOnTop.Text = "";
                }
            }
            return;
        }

        Amount = localPlayer.GetAmountOfMaterial(MaterialTypeId);
        if (Amount == 0)
        {
            // No material in this slot
            if (!Game.LocalPlayerSaveData.GetMaterialHUDLockStatus(EffectiveSlotIndex))
            {
                MaterialTypeId = -1;
            }

            // Zero material still clears both sprites, including the previous sprite used by the
            // fly-in.
            ClearPixels();

            if (IsHUDHotBarSlot)
            {
                if (LabelBelow != null)
                {
                    // The hotbar shows an explicit "0", while the pop-up belt leaves its label
                    // blank.
                    LabelBelow.Text = "0";
                }
            }
            else
            {
                if (LabelOnTop != null)
                {
                    LabelOnTop.Text = "";
                }
            }
            return;
        }

        RefreshPixels(flyInFromPosition);

        // Update the label
        if (IsHUDHotBarSlot)
        {
            if (LabelBelow != null)
            {
                LabelBelow.Text = GetAmountString();
            }
        } else
        {
            if (LabelOnTop != null)
            {
                LabelOnTop.Text = GetAmountString();
            }
        }
    }

    private Vector2 SourceScale = Vector2.One * 4;
    private Vector2 TargetScale = Vector2.One * 5.2f;

    private const float FLY_IN_DURATION = 1.5f;
    private float FlyInAnimationRemaining = 0f;

    private bool IsSelected = false;
    public void SetSelected(bool isSelected)
    {
        IsSelected = isSelected;
    }

    /// <summary>
    /// Start the flash to red
    /// </summary>
    public void Flash()
    {
        FlashDurationRemaining = FLASH_TIME;
        SelfModulate = new Color(1, 0, 0, 1);
    }

    public bool IsLocked
    {
        get
        {
            if (Game.LocalPlayerSaveData == null)
            {
                return false;
            }
            return Game.LocalPlayerSaveData.GetMaterialHUDLockStatus(EffectiveSlotIndex);
        }
    }

    public void ToggleLockState()
    {
        // The new state is derived from the saved lock status, so the save data is the one source
        // of truth.
        bool state = !IsLocked;
        Game.LocalPlayerSaveData.SetMaterialHUDLockStatus(EffectiveSlotIndex, state);

        // Also update the current state, just to be safe
        Simulation.CurrentState.GetPlayerSnapshot(Avatars.LocalPlayerId, out var localSim);
        if (localSim != null)
        {
            localSim.InventorySlotLockStatuses[EffectiveSlotIndex] = state;
        }

        LockState.SetState(state);

        if (state)
        {
            Audio.Play(AudioCueTypes.CLICK_ON);
        } else
        {
            Audio.Play(AudioCueTypes.CLICK_OFF);
        }
    }

    public override void _Process(double delta)
    {
        float deltaFloat = (float)delta;
        // Captured before the subtraction, so the last frame of the flash still draws red even if
        // the timer drops below zero.
        bool isFlashing = FlashDurationRemaining > 0;
        if (isFlashing)
        {
            FlashDurationRemaining -= deltaFloat;
        }

        if (IsHUDHotBarSlot)
        {
            // Show a different background when this slot is selected, unless we're flashing red
            SelfModulate = isFlashing ? Colors.Red : (IsSelected ? Colors.White : new Color(1, 1, 1, 0.5f));
        } else
        {
            // Normal rendering with red flash
            SelfModulate = isFlashing ? Colors.Red : Colors.White;
        }

        // See if it's flying in
        if (FlyInAnimationRemaining > 0)
        {
            FlyInAnimationRemaining -= deltaFloat;
            float progress = 1 - FlyInAnimationRemaining / FLY_IN_DURATION;
            progress = Mathf.Clamp(progress, 0, 1);
            // Lerps from the current position each frame rather than from a fixed start, so
            // movement eases out; progress 0.5 moves halfway of the remaining distance that frame.
            Sprite2D.GlobalPosition = Sprite2D.GlobalPosition.Lerp(PrevSprite2D.GlobalPosition, progress);
            
            // Scale finishes in the first half of the animation: progress 0.25 gives scaleProgress
            // 0.5, and from progress 0.5 on the scale stays at TargetScale.
            float scaleProgress = Mathf.Clamp(progress * 2, 0, 1);
            Sprite2D.Scale = SourceScale.Lerp(TargetScale, scaleProgress);
            
            // Once the incoming sprite is within 32 pixels of the slot, the old pattern is hidden
            // so both don't show at once.
            if (Sprite2D.GlobalPosition.DistanceTo(PrevSprite2D.GlobalPosition) < 32)
            {
                PrevSprite2D.Hide();
            }

            // Snap to the exact end values, since the lerp above may stop short when the timer
            // runs out.
            if (FlyInAnimationRemaining <= 0)
            {
                Sprite2D.GlobalPosition = PrevSprite2D.GlobalPosition;
                Sprite2D.Scale = TargetScale;
            }
        }

        LockState.Process(deltaFloat);
    }

    public string GetTooltipString()
    {
        if (IsEmpty())
        {
            return Tr("HUD_INVENTORY_SLOT_EMPTY");
        }

        var mat = MaterialTypeId.ToMaterial();
        if (mat == null)
        {
            return Tr("HUD_INVENTORY_SLOT_UNKNOWN");
        }

        // Locked slots add a second line to the tooltip; the amount can be 0 here, since a locked
        // slot isn't empty.
        if (IsLocked)
        {
            return Tr("HUD_INVENTORY_SLOT").Replace("%1", mat.GetLocalizedNameWithBackup()).Replace("%2", Amount.ToString()) + "\n" + Tr("TOOLTIP_LOCKED");
        }

        return Tr("HUD_INVENTORY_SLOT").Replace("%1", mat.GetLocalizedNameWithBackup()).Replace("%2", Amount.ToString());
    }
}
