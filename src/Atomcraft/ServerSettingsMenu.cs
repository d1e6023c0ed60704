/*
 * Godot menu page for setting up and launching a hosted online session. Init looks up the child
 * nodes by name and connects each button's Pressed signal to a handler, so it must run before
 * OnLocalizationChanged or OnOpen read those fields. OnLocalizationChanged fills every label from
 * translation keys. Start checks that a local profile exists: if it does not, it shows a popup,
 * and otherwise it hands off to the game to host.
 */
using Godot;

namespace Atomcraft;

public partial class ServerSettingsMenu : UIPage
{
    public override PageId ID { get; } = PageId.ServerSettingsMenu;

    private Label LabelTitle;
    private Button ButtonStart, ButtonBack, ButtonAllowFriends, ButtonAllowFriendsOfFriends;

    private const string LOC_ID_MENU_SERVERSETTINGS_TITLE = "MENU_SERVERSETTINGS_TITLE";
    private const string LOC_ID_MENU_SERVERSETTINGS_BUTTON_CREATE = "MENU_SERVERSETTINGS_BUTTON_START";
    private const string LOC_ID_MENU_SERVERSETTINGS_BUTTON_BACK = "MENU_SERVERSETTINGS_BUTTON_BACK";
    private const string LOC_ID_MENU_SERVERSETTINGS_BUTTON_ALLOWFRIENDS_ON = "MENU_SERVERSETTINGS_BUTTON_FRIENDS_ON";
    private const string LOC_ID_MENU_SERVERSETTINGS_BUTTON_ALLOWFRIENDS_OFF = "MENU_SERVERSETTINGS_BUTTON_FRIENDS_OFF";
    private const string LOC_ID_MENU_SERVERSETTINGS_BUTTON_FOF_ON = "MENU_SERVERSETTINGS_BUTTON_FOF_ON";
    private const string LOC_ID_MENU_SERVERSETTINGS_BUTTON_FOF_OFF = "MENU_SERVERSETTINGS_BUTTON_FOF_OFF";


    /// <summary>
    /// Returns the page itself so the caller can keep the initialized instance; each string passed
    /// to GetNode must match a child node's name in the scene.
    /// </summary>
    public override UIPage Init()
    {
        //Setting node references
        LabelTitle = GetNode<Label>("LabelTitle");
        ButtonStart = GetNode<Button>("ButtonStart");
        ButtonBack = GetNode<Button>("ButtonBack");
        ButtonAllowFriends = GetNode<Button>("ButtonAllowFriends");
        // The scene node is named ButtonFriendsOfFriends, not ButtonAllowFriendsOfFriends, so
        // renaming either side alone breaks this lookup.
        ButtonAllowFriendsOfFriends = GetNode<Button>("ButtonFriendsOfFriends");

        //Button connections
        ButtonStart.Connect(Button.SignalName.Pressed, new Callable(this, MethodName.OnButtonStartPressed));
        ButtonBack.Connect(Button.SignalName.Pressed, new Callable(this, MethodName.OnButtonBackPressed));
        ButtonAllowFriends.Connect(Button.SignalName.Pressed, new Callable(this, MethodName.OnButtonAllowFriendsPressed));
        ButtonAllowFriendsOfFriends.Connect(Button.SignalName.Pressed, new Callable(this, MethodName.OnButtonAllowFriendsOfFriendsPressed));

        return this;
    }

    public override void OnLocalizationChanged()
    {
        LabelTitle.Text = Tr(LOC_ID_MENU_SERVERSETTINGS_TITLE);
        ButtonStart.Text = Tr(LOC_ID_MENU_SERVERSETTINGS_BUTTON_CREATE);
        ButtonBack.Text = Tr(LOC_ID_MENU_SERVERSETTINGS_BUTTON_BACK);
        // Both toggle buttons get their ON text whenever the language changes, whatever was
        // pressed before.
        ButtonAllowFriends.Text = Tr(LOC_ID_MENU_SERVERSETTINGS_BUTTON_ALLOWFRIENDS_ON);
        ButtonAllowFriendsOfFriends.Text = Tr(LOC_ID_MENU_SERVERSETTINGS_BUTTON_FOF_ON);
    }

    private void OnButtonStartPressed()
    {
        // Hosting needs a local profile, so a null profile stops here and nothing starts.
        if(Game.LocalProfile == null)
        {
            GD.Print("Local profile is null");
            // The popup page is opened first, then given its message together with this page's id.
            Game.UI.SetUIPage(PageId.PopUpMenu, false);
            PopUpMenu.ApplySettings("Local profile is null", PageId.ServerSettingsMenu);
            return;
        }
        Game.StartHostSession(isOnline: true);

    }

    private void OnButtonBackPressed()
    {
        // Back always leads to the world selection page, whatever page opened this one.
        Game.UI.SetUIPage(PageId.SelectWorldMenu);
    }

    private void OnButtonAllowFriendsPressed()
    {
        GD.Print("Allow Friends Pressed");
    }

    private void OnButtonAllowFriendsOfFriendsPressed()
    {
        GD.Print("Allow Friends Of Friends Pressed");
    }

    public override void OnOpen()
    {
        // Focusing Start on open lets keyboard or controller input act on it at once.
        ButtonStart.GrabFocus();
    }

    public override void OnClose()
    {

    }

    public override void Process(float delta)
    {

    }
}
