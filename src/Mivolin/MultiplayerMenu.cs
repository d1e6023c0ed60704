/*
 * Runs the multiplayer menu page. Init finds the title label and three buttons, localizes them,
 * and connects each button's pressed signal to a handler by method name. The join and host
 * handlers first check that the Steam client is initialized. If it is not, they show the pop-up
 * page with a message, passing this page's ID, and return. If it is, they record a front-end flow
 * and move to player selection. Back returns to the main menu, and localization changes
 * re-translate the title and let each button refresh its own text.
 */
using Godot;

namespace Atomcraft
{
    public partial class MultiplayerMenu : UIPage
    {
        public override PageId ID { get; } = PageId.MultiplayerMenu;

        private Label LabelTitle;
        private BasicButton ButtonJoinGame;
        private BasicButton ButtonHostAndPlay;
        private BasicButton ButtonBack;

        private const string LOC_ID_TITLE = "MENU_MULTIPLAYER_TITLE";
        private const string LOC_ID_JOINGAME = "MENU_MULTIPLAYER_BUTTON_JOINGAME";
        private const string LOC_ID_HOSTANDPLAY = "MENU_MULTIPLAYER_BUTTON_HOSTANDPLAY";
        private const string LOC_ID_BACK = "MENU_MULTIPLAYER_BUTTON_BACK";

        /// <summary>
        /// Init must run before OnOpen or OnLocalizationChanged, because both use the fields
        /// assigned here. It returns this so the caller can chain calls.
        /// </summary>
        public override UIPage Init()
        {
            // Labels
            LabelTitle = GetNode<Label>("LabelTitle");
            LabelTitle.Text = Tr(LOC_ID_TITLE);

            // Buttons
            ButtonJoinGame = GetNode<BasicButton>("ButtonJoinGame").Init(LOC_ID_JOINGAME);
            ButtonHostAndPlay = GetNode<BasicButton>("ButtonHostAndPlay").Init(LOC_ID_HOSTANDPLAY);
            ButtonBack = GetNode<BasicButton>("ButtonBack").Init(LOC_ID_BACK);
            // The Callable strings must match the handler method names exactly, so renaming a
            // handler without changing its string leaves the button disconnected.
            ButtonJoinGame.Connect("pressed", new Callable(this, "OnButtonJoinGamePressed"));
            ButtonHostAndPlay.Connect("pressed", new Callable(this, "OnButtonHostAndPlayPressed"));
            ButtonBack.Connect("pressed", new Callable(this, "OnButtonBackPressed"));

            return this;
        }

        public override void OnOpen()
        {
            ButtonJoinGame.GrabFocus();
        }

        public override void OnClose()
        {

        }

        private void OnButtonJoinGamePressed()
        {
            if (!Game.SteamClientIsInitialized())
            {
                GD.Print("SteamClient is NOT initialized!!!");
                // The pop-up page is switched to before ApplySettings is called with the message
                // and this menu's page ID.
                Game.UI.SetUIPage(PageId.PopUpMenu, false);
                PopUpMenu.ApplySettings("SteamClient is NOT initialized!!!", PageId.MultiplayerMenu);
                return;
            }

            // Join and host differ only in the flow they record here, because both then open the
            // same SelectPlayerMenu page.
            UI.SetFrontEndFlow(FrontEndFlow.MultiplayerJoinGame);
            Game.UI.SetUIPage(PageId.SelectPlayerMenu, false);
        }

        private void OnButtonHostAndPlayPressed()
        {
            if (!Game.SteamClientIsInitialized())
            {
                GD.Print("SteamClient is NOT initialized!!!");
                Game.UI.SetUIPage(PageId.PopUpMenu, false);
                PopUpMenu.ApplySettings("SteamClient is NOT initialized!!!", PageId.MultiplayerMenu);
                return;
            }

            UI.SetFrontEndFlow(FrontEndFlow.MultiplayerHostAndPlay);
            Game.UI.SetUIPage(PageId.SelectPlayerMenu, false);
        }

        private void OnButtonBackPressed()
        {
            Game.UI.SetUIPage(PageId.MainMenu, false);
        }

        public override void OnLocalizationChanged()
        {
            LabelTitle.Text = Tr(LOC_ID_TITLE);
            ButtonJoinGame.OnLocalizationChanged();
            ButtonHostAndPlay.OnLocalizationChanged();
            ButtonBack.OnLocalizationChanged();
        }

        public override void Process(float delta)
        {

        }
    }
}
