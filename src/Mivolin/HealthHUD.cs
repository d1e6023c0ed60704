/*
 * Draws five heart icons for health, plays heal or hurt cues when the shown half-heart count
 * changes, and can briefly outline every heart in a flash. All state is static and shared, so Init
 * must run on the node first: it loads the textures and collects the icons that UpdateHealth,
 * Flash and Process use. Flash swaps in the outline texture and starts a timer, and Process counts
 * that timer down before turning outlined hearts back to full ones. Hovering the control reports
 * it to HoverSystem.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft;

// Hud which can be hovered over to display extra info
public partial class HealthHUD : Control
{
    private static List<TextureRect> Icons;
    private static Texture2D FullHeartIcon;
    private static Texture2D HalfHeartIcon;
    private static Texture2D EmptyHeartIcon;
    private static Texture2D HeartFlashOutlineIcon;

    private const int ICON_COUNT = 5;
    private const int HALF_HEART_COUNT = ICON_COUNT * 2;

    /// <summary>
    /// Half-heart count from the last update that showed hearts. It starts at 0 and death resets it
    /// to 0, so the next such update with any health plays the heal cue.
    /// </summary>
    private static int PreviousHalfHearts = 0;

    private static float RemainingFlashTime = 0f;

    public HealthHUD Init()
    {
        Icons = new List<TextureRect>();

        FullHeartIcon = ResourceLoader.Load<Texture2D>("res://Art/heart_full.png", null);
        HalfHeartIcon = ResourceLoader.Load<Texture2D>("res://Art/heart_half.png", null);
        EmptyHeartIcon = ResourceLoader.Load<Texture2D>("res://Art/heart_empty.png", null);
        HeartFlashOutlineIcon = ResourceLoader.Load<Texture2D>("res://Art/heart_full_flash_outline.png", null);

        for (int i = 1; i <= ICON_COUNT; i++)
        {
            // Child nodes must be named Icon_1 to Icon_5, and their list order decides which icon
            // stands for which pair of half hearts.
            var iconNode = GetNode<TextureRect>($"Icon_{i}");
            Icons.Add(iconNode);
        }

        MouseEntered += OnMouseEntered;
        MouseExited += OnMouseExited;

        return this;
    }

    private void OnMouseEntered()
    {
        HoverSystem.SetHoveredControl(this);
    }

    private void OnMouseExited()
    {
        HoverSystem.UnhoverControl(this);
    }

    public static void Flash()
    {
        RemainingFlashTime = 0.3f; // 300ms

        foreach (var icon in Icons)
        {
            icon.Texture = HeartFlashOutlineIcon;
        }
    }

    public static void UpdateHealth(int hp, int maxHp)
    {
        hp = Mathf.Clamp(hp, 0, maxHp);
        float ratio = (float)hp / maxHp;

        // Round down
        int fullHearts = Mathf.FloorToInt(ratio * ICON_COUNT);
        // For example, hp 7 of maxHp 10 gives ratio 0.7, fullHearts 3 and halfHearts 7, so icons 0
        // to 2 are full, icon 3 is half and icon 4 is empty.
        int halfHearts = Mathf.FloorToInt(ratio * HALF_HEART_COUNT);

        if (hp <= 0)
        {
            // 1ms later the avatar gets destroyed so just set it to hidden
            for (int i = 0; i < ICON_COUNT; i++)
            {
                Icons[i].Visible = false;
            }

            PreviousHalfHearts = 0;
            return;
        }

        for (int i = 0; i < ICON_COUNT; i++)
        {
            if (fullHearts >= i + 1)
            {
                Icons[i].Texture = FullHeartIcon;
                Icons[i].Visible = true;
            }
            else if (halfHearts == (i * 2) + 1)
            {
                Icons[i].Texture = HalfHeartIcon;
                Icons[i].Visible = halfHearts == (i * 2) + 1;
            }
            else
            {
                Icons[i].Texture = EmptyHeartIcon;
                Icons[i].Visible = true;
            }
        }

        // Calls that leave the half-heart count unchanged play no sound, even if hp moved within
        // one half heart.
        if (halfHearts != PreviousHalfHearts)
        {
            int change = halfHearts - PreviousHalfHearts;
            if (change > 0)
            {
                Audio.Play(AudioCueTypes.HEAL, true);
            }

            if (change < 0)
            {
                Audio.Play(AudioCueTypes.HURT, true);
            }

            PreviousHalfHearts = halfHearts;
        }
    }

    public void Process(float delta)
    {
        if (RemainingFlashTime > 0)
        {
            RemainingFlashTime -= delta;

            if (RemainingFlashTime <= 0)
            {
                RemainingFlashTime = 0;

                foreach (var icon in Icons)
                {
                    // Textures that UpdateHealth set during the flash are left as they are.
                    icon.Texture = icon.Texture == HeartFlashOutlineIcon ? FullHeartIcon : icon.Texture;
                }
            }
        }
    }
}
