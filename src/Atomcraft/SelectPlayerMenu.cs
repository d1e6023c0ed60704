/*
 * Builds the player-selection page from the saved profiles. Init resolves the child nodes once,
 * localizes the title and both buttons and wires their pressed signals, so it must run before
 * anything else. Each OnOpen rebuilds the profile buttons from disk and sets the starting focus.
 * Process scrolls the list with the right joypad stick, and OnLocalizationChanged passes a
 * language change to every label and button, profile buttons included. Back and New each play a
 * front-end beep before handing control to Game.UI.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Atomcraft;

public partial class SelectPlayerMenu : UIPage {
    private VBoxContainer VBoxContainer;
    private LocalizedLabel LabelTitle;
    private BasicButton ButtonBack;
    private BasicButton ButtonNew;
    private ScrollContainer ScrollContainer;
    /// <summary>
    /// Buttons created by the latest OnOpen. This stays null until the first OnOpen, which is why
    /// OnLocalizationChanged checks it.
    /// </summary>
    private List<ProfileButton> ProfileButtons;
    private FrontendStars Stars;

    public override PageId ID { get; } = PageId.SelectPlayerMenu;

    private const string LOC_ID_MENU_SELECTPLAYER_TITLE = "MENU_SELECTPLAYER_TITLE";
    private const string LOC_ID_MENU_SELECTPLAYER_BUTTON_BACK = "MENU_SELECTPLAYER_BUTTON_BACK";
    private const string LOC_ID_MENU_SELECTPLAYER_BUTTON_NEW = "MENU_SELECTPLAYER_BUTTON_NEW";

    public override UIPage Init() {
		LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init(LOC_ID_MENU_SELECTPLAYER_TITLE);
		ButtonBack = GetNode<BasicButton>("ButtonBack").Init(LOC_ID_MENU_SELECTPLAYER_BUTTON_BACK);
		ButtonNew = GetNode<BasicButton>("ButtonNew").Init(LOC_ID_MENU_SELECTPLAYER_BUTTON_NEW);
        // Signals are bound by method name, so renaming OnButtonBackPressed or OnButtonNewPressed
        // breaks these bindings without a compile error.
        ButtonBack.Connect("pressed", new Callable(this, "OnButtonBackPressed"));
        ButtonNew.Connect("pressed", new Callable(this, "OnButtonNewPressed"));
        ScrollContainer = GetNode<ScrollContainer>("ScrollContainer");
        // This path is resolved relative to ScrollContainer, not to the page.
        VBoxContainer = ScrollContainer.GetNode<VBoxContainer>("MarginContainer/VBoxContainer");
        Stars = GetNode<FrontendStars>("Stars").Init();
        return this;
    }

    public override void OnOpen() {
        ProfileButtons = new List<ProfileButton>();
        // Buttons from an earlier opening are detached before QueueFree so they leave the layout
        // at once instead of lingering until the frame ends. Children that are not ProfileButtons
        // are kept.
        foreach (Node node in VBoxContainer.GetChildren(false)) {
            if (node is ProfileButton profileButton) {
                VBoxContainer.RemoveChild(profileButton);
                profileButton.QueueFree();
            }
        }
        List<SaveData_Profile> profiles = FileManager.GetProfiles(-1);
        // When loading fails, the page is left with no profile buttons and no focus grabbed.
        if (profiles == null) {
            GD.PrintErr("Failed to load profiles.");
            return;
        }
        for (int i = 0; i < profiles.Count; i++) {
            ProfileButton profileButton;
            if (i < ProfileButtons.Count) {
                profileButton = ProfileButtons[i];
            } else {
                profileButton = Prefabs.ProfileButton.Instantiate<ProfileButton>();
                VBoxContainer.AddChild(profileButton);
                ProfileButtons.Add(profileButton);
            }
            // Init(true) runs on each button before SetProfile fills it from the save data.
            profileButton.Init(true);
            profileButton.SetProfile(profiles[i]);
            profileButton.Show();
        }
        // Buttons beyond the profile count are hidden rather than freed.
        for (int i = 0; i < ProfileButtons.Count; i++) {
            ProfileButton profileButton = ProfileButtons[i];
            if (i < profiles.Count) {
                profileButton.SetProfile(profiles[i]);
                profileButton.Show();
            } else {
                profileButton.Hide();
            }
        }
        // Focus gives joypad and keyboard navigation a starting point. With no profiles it falls
        // to ButtonNew.
        if (profiles.Count > 0) {
            ProfileButtons[0].GrabFocus();
        } else {
            ButtonNew.GrabFocus();
        }
    }

    public override void OnClose() {}

    public override void Process(float delta) {
        // GetAxis returns the second action's strength minus the first's, in the range -1 to 1.
        // Values within 0.1 of zero are treated as stick drift and ignored.
        float axis = Input.GetAxis("JoypadRightYPositive", "JoypadRightYNegative");
        if (Mathf.Abs(axis) > 0.1f) {
            // Speed is 600 pixels per second at full tilt, truncated to whole pixels. For example,
            // axis 0.5 at delta 1/60 gives 5 pixels. Axis 0.2 at delta 1/144 gives about 0.83,
            // which truncates to 0, so no scroll happens.
            ScrollContainer.ScrollVertical += (int)(axis * 600f * delta);
        }
    }

    public override void OnLocalizationChanged() {
        LabelTitle.OnLocalizationChanged([]);
        ButtonBack.OnLocalizationChanged();
        ButtonNew.OnLocalizationChanged();
        if (ProfileButtons != null) {
            foreach (ProfileButton profileButton in ProfileButtons) {
                profileButton.OnLocalizationChanged();
            }
        }
    }

    private void OnButtonBackPressed() {
        Audio.Play(AudioCueTypes.FRONT_END_BEEP);
        Game.UI.OnPressedBack();
    }

    private void OnButtonNewPressed() {
        Audio.Play(AudioCueTypes.FRONT_END_BEEP);
		Game.UI.SetUIPage(PageId.NewPlayerMenu);
    }
}
