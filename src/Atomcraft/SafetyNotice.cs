/*
 * Shows a safety notice page with a localized title, body text and an OK button. Pressing OK, or
 * closing the page any other way, switches the UI to the main menu and calls the frontend music
 * player's enter hook.
 */
using Atomcraft;
using Godot;

namespace Atomcraft;

public partial class SafetyNotice : UIPage
{
    public override PageId ID { get; } = PageId.SafetyNotice;
    public static PageId BackPageId { get; private set; } = PageId.MainMenu;
    private LocalizedLabel LabelTitle;
    private LocalizedLabel LabelContent;
    private BasicButton ButtonOK;
    private FrontendStars Stars;

    public override UIPage Init()
    {
        LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init("MENU_SAFETY_NOTICE_TITLE");
        LabelContent = GetNode<LocalizedLabel>("LabelContent").Init("MENU_SAFETY_NOTICE_CONTENT");
        ButtonOK = GetNode<BasicButton>("ButtonOK").Init("BUTTON_OK");
        ButtonOK.Connect(BasicButton.SignalName.Pressed, Callable.From(OnButtonOkPressed));
        Stars = GetNode<FrontendStars>("Stars").Init();
        return this;
    }

    private void OnButtonOkPressed()
    {
        Game.UI.SetUIPage(PageId.MainMenu);
        FrontendMusicPlayer.OnEnterFrontend();
    }

    public override void OnOpen()
    {
        // Focus goes to OK so a keyboard or gamepad user can dismiss the notice right away.
        ButtonOK.GrabFocus();
    }

    public override void OnClose()
    {
        // Closing reuses the OK handler, so every way out of this page lands on the main menu.
        OnButtonOkPressed();
    }

    public override void OnLocalizationChanged()
    {
        LabelTitle.OnLocalizationChanged();
        LabelContent.OnLocalizationChanged();
        ButtonOK.OnLocalizationChanged();
    }

    public override void Process(float delta)
    {

    }
}
