/*
 * Credits page whose only control is a back button. Pressing it asks Game.UI to switch to
 * whichever page SetBackPage last stored, which is MainMenu by default.
 */
namespace Atomcraft;

using Godot;

public partial class CreditsScreen : UIPage
{
    public override PageId ID => PageId.CreditsScreen;

    private LocalizedLabel LabelCredits;
    private BasicButton ButtonBack;
    private FrontendStars Stars;
    /// <summary>
    /// Static, so a back target set before opening stays in place across instances and later
    /// openings until it is changed.
    /// </summary>
    public static PageId BackPageId { get; private set; } = PageId.MainMenu;

    public override UIPage Init()
    {
        ButtonBack = GetNode<BasicButton>("ButtonBack").Init("MENU_LOCALIZATION_BUTTON_BACK");
        ButtonBack.Connect("pressed", new Callable(this, "OnButtonBackPressed"));

        Stars = GetNode<FrontendStars>("Stars").Init();

        return this;
    }

    private void OnButtonBackPressed()
    {
        Game.UI.SetUIPage(BackPageId);
    }

    public override void OnOpen()
    {
        // Focus goes to the back button so keyboard or gamepad navigation starts on it.
        ButtonBack.GrabFocus();
    }

    public static void SetBackPage(PageId pageId)
    {
        BackPageId = pageId;
    }

    public override void OnLocalizationChanged()
    {
        ButtonBack.OnLocalizationChanged();
    }

    public override void OnClose()
    {
    }

    public override void Process(float delta)
    {
    }
}
