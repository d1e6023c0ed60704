/*
 * Confirmation page for erasing a player profile. Init binds the title and both buttons to their
 * localization keys, connects each button's pressed signal to a handler, and hides the profile
 * button, which is only a display. SetPlayerToDelete then fills that button and shows it. Erase
 * deletes the profile the button holds and returns to player selection. Back hands control to the
 * UI's general back handling.
 */
using Godot;

namespace Atomcraft;
public partial class DeletePlayerConfirmation : UIPage
{
    private LocalizedLabel LabelTitle;
    private BasicButton ButtonBack;
    private BasicButton ButtonErase;
    private ProfileButton ProfileButton;
    private FrontendStars Stars;
    public static DeletePlayerConfirmation Instance { get; private set; }

    public override PageId ID { get; } = PageId.DeletePlayerConfirmation;

    private const string LOC_ID_MENU_DELETEPLAYER_TITLE = "MENU_DELETEPLAYER_TITLE";
    private const string LOC_ID_MENU_DELETEPLAYER_BUTTON_BACK = "MENU_DELETEPLAYER_BUTTON_BACK";
    private const string LOC_ID_MENU_DELETEPLAYER_BUTTON_ERASE = "MENU_DELETEPLAYER_BUTTON_ERASE";

    public override UIPage Init()
    {
        Instance = this;

        LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init(LOC_ID_MENU_DELETEPLAYER_TITLE);
        ButtonBack = GetNode<BasicButton>("ButtonBack").Init(LOC_ID_MENU_DELETEPLAYER_BUTTON_BACK);
        ButtonErase = GetNode<BasicButton>("ButtonErase").Init(LOC_ID_MENU_DELETEPLAYER_BUTTON_ERASE);

        // The handlers are bound by method name, so renaming either handler breaks the link
        // without any compile error.
        ButtonBack.Connect("pressed", new Callable(this, "OnButtonBackPressed"));
        ButtonErase.Connect("pressed", new Callable(this, "OnButtonErasePressed"));

        ProfileButton = GetNode<ProfileButton>("ProfileButton");
        ProfileButton.Init(false);
        ProfileButton.Hide();

        Stars = GetNode<FrontendStars>("Stars").Init();

        return this;
    }

    public void SetPlayerToDelete(ProfileButton profileButton)
    {
        // Only the Profile is copied over from the caller's button, so this page keeps no
        // reference to that button.
        ProfileButton.SetProfile(profileButton.Profile);
        ProfileButton.Show();
    }

    public override void OnOpen()
    {
        // Focus starts on Back, so a confirm press made straight after opening does not erase
        // anything.
        ButtonBack.GrabFocus();
    }
    public override void OnClose()
    {
    }

    public override void Process(float delta)
    {
    }

    public override void OnLocalizationChanged()
    {
        LabelTitle.OnLocalizationChanged();
        ButtonBack.OnLocalizationChanged();
        ButtonErase.OnLocalizationChanged();
        ProfileButton.OnLocalizationChanged();
    }

    private void OnButtonBackPressed()
    {
        Game.UI.OnPressedBack();
    }
    private void OnButtonErasePressed()
    {
        // The profile erased is the one last passed to SetPlayerToDelete.
        FileManager.ErasePlayer(ProfileButton.Profile);
        Game.UI.SetUIPage(PageId.SelectPlayerMenu, false);
    }
}
