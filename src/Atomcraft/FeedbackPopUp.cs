/*
 * Shows a localized feedback message with an OK button that closes the window. Init binds the
 * child label and button, so it must run before OnLocalizationChanged, which refreshes both texts.
 */
using Godot;

namespace Atomcraft;

public partial class FeedbackPopUp : UIWindow {
    private LocalizedLabel LabelMessage;
    private BasicButton ButtonOK;

    public override WindowId ID => WindowId.FeedbackPopUp;

    public override UIWindow Init() {
        LabelMessage = GetNode<LocalizedLabel>("LabelMessage").Init("FEEDBACK_POPUP");
        ButtonOK = GetNode<BasicButton>("ButtonOK").Init("BUTTON_OK");
        // Pressing OK closes whatever window Gameplay treats as current, then drops this window's
        // focus.
        ButtonOK.Pressed += ClosePopUp;
        return this;
    }

    private void ClosePopUp() {
        Gameplay.CloseCurrentWindow();
        ReleaseFocus();
    }

    public override void OnOpen() {
        GD.Print("FeedbackPopUp: Opened.");
    }

    public override void OnClose() { }

    public override void OnLocalizationChanged() {
        LabelMessage.OnLocalizationChanged();
        ButtonOK.OnLocalizationChanged();
    }

    public override void Process(float delta) { }
}
