/*
 * Builds the world-selection page from the saved worlds, one WorldButton per world, in the same
 * way as the player page. Init resolves the nodes and publishes the page's Tooltip through a
 * static property. Each OnOpen replaces the world buttons and sets the starting focus. Every
 * frame, Process scrolls the list with the right stick, hides the tooltip, and then lets only the
 * hovered world button run its own Process. Back and New hand control to Game.UI.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Atomcraft;

public partial class SelectWorldMenu : UIPage {
    private ScrollContainer ScrollContainer;
    private VBoxContainer VBoxContainer;
    private LocalizedLabel LabelTitle;
    private BasicButton ButtonBack;
    private BasicButton ButtonNew;
    private List<WorldButton> WorldButtons;
    private FrontendStars Stars;
    /// <summary>
    /// This is static, so other code can reach the single tooltip through SelectWorldMenu.Tooltip.
    /// It is reassigned whenever Init runs.
    /// </summary>
    public static Tooltip Tooltip { get; private set; }

    public override PageId ID { get; } = PageId.SelectWorldMenu;

    private const string LOC_ID_MENU_SELECTWORLD_TITLE = "MENU_SELECTWORLD_TITLE";
    private const string LOC_ID_MENU_SELECTWORLD_BUTTON_BACK = "MENU_SELECTWORLD_BUTTON_BACK";
    private const string LOC_ID_MENU_SELECTWORLD_BUTTON_NEW = "MENU_SELECTWORLD_BUTTON_NEW";

    public override UIPage Init() {
		LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init(LOC_ID_MENU_SELECTWORLD_TITLE);
		ButtonBack = GetNode<BasicButton>("ButtonBack").Init(LOC_ID_MENU_SELECTWORLD_BUTTON_BACK);
		ButtonNew = GetNode<BasicButton>("ButtonNew").Init(LOC_ID_MENU_SELECTWORLD_BUTTON_NEW);
        ButtonBack.Connect("pressed", new Callable(this, "OnButtonBackPressed"));
        ButtonNew.Connect("pressed", new Callable(this, "OnButtonNewPressed"));
        ScrollContainer = GetNode<ScrollContainer>("ScrollContainer");
        VBoxContainer = GetNode<VBoxContainer>("ScrollContainer/MarginContainer/VBoxContainer");
        Stars = GetNode<FrontendStars>("Stars").Init();
        Tooltip = GetNode<Tooltip>("Tooltip").Init();
        return this;
    }

    public override void OnOpen() {
        WorldButtons = new List<WorldButton>();
        // Old buttons are detached before QueueFree so they leave the layout immediately. Other
        // children stay.
        foreach (Node node in VBoxContainer.GetChildren(false)) {
            if (node is WorldButton worldButton) {
                VBoxContainer.RemoveChild(worldButton);
                worldButton.QueueFree();
            }
        }
        List<SaveData_World> worlds = FileManager.GetWorlds(-1);
        // When loading fails, WorldButtons stays an empty list, so the hover loop in Process finds
        // nothing.
        if (worlds == null) {
            GD.PrintErr("Failed to load worlds.");
            return;
        }
        for (int i = 0; i < worlds.Count; i++) {
            WorldButton worldButton;
            if (i < WorldButtons.Count) {
                worldButton = WorldButtons[i];
            } else {
                worldButton = Prefabs.WorldButton.Instantiate<WorldButton>();
                VBoxContainer.AddChild(worldButton);
                WorldButtons.Add(worldButton);
            }
            worldButton.Init(true);
            worldButton.SetWorld(worlds[i]);
            worldButton.Show();
        }
        // With no worlds, focus goes to ButtonNew so controller navigation still has a target.
        if (worlds.Count > 0) {
            WorldButtons[0].GrabFocus();
        } else {
            ButtonNew.GrabFocus();
        }
    }

    public override void OnClose() {}

    public override void Process(float delta) {
        float axis = Input.GetAxis("JoypadRightYPositive", "JoypadRightYNegative");
        if (Mathf.Abs(axis) > 0.1f) {
            // The speed is 600 pixels per second at full tilt, truncated to whole pixels. For
            // example, axis 0.5 at delta 1/60 gives 5 pixels.
            ScrollContainer.ScrollVertical += (int)(axis * 600f * delta);
        }
        // Process world tooltips
        Tooltip.Hide();
        // The tooltip is hidden first every frame. Only the first hovered button then gets
        // Process, and break stops the search there. If nothing is hovered, the tooltip stays
        // hidden.
        foreach (WorldButton worldButton in WorldButtons) {
            if (worldButton.IsHovered()) {
                worldButton.Process(delta);
                break;
            }
        }
    }

    public override void OnLocalizationChanged() {
        LabelTitle.OnLocalizationChanged([]);
        ButtonBack.OnLocalizationChanged();
        ButtonNew.OnLocalizationChanged();
        // The shared tooltip is relocalized here as well as the buttons.
        Tooltip.OnLocalizationChanged();
        if (WorldButtons != null) {
            foreach (WorldButton worldButton in WorldButtons) {
                worldButton.OnLocalizationChanged();
            }
        }
    }

    private void OnButtonBackPressed() {
        Game.UI.OnPressedBack();
    }

    private void OnButtonNewPressed() {
		Game.UI.SetUIPage(PageId.NewWorldMenu);
    }
}
