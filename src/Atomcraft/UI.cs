/*
 * Owns the full-screen UI pages, keyed by PageId, and switches between them. Init registers the
 * pages from named child nodes, initializes the Console, then forces the Gameplay page open.
 * SetUIPage is the one place a page change happens: it updates the static CurrentPageId, shows
 * only the target page, and calls OnOpen on it and OnClose on the page it replaces. The start,
 * escape and back handlers choose a destination from the current page, and Process runs the
 * current page each tick, plus Gameplay when it is not current. Init must run before Process,
 * because Process reads the Gameplay page from Pages.
 */
using Godot;
using System;
using System.Collections.Generic;
using static SteamNativeWrapper;
using static DiscordWrapper;
using static System.Runtime.CompilerServices.RuntimeHelpers;

namespace Atomcraft
{
    public partial class UI : Control
    {
        #region Nodes

        /// <summary>
        /// Set from the "Console" child node in Init, so it is null until Init has run.
        /// </summary>
        public Console Console { get; private set; }

        /// <summary>
        /// Filled only by AddUIPages and keyed by each page's own ID, not by its node name, so the
        /// node name and the PageId can differ.
        /// </summary>
        public Dictionary<PageId, UIPage> Pages { get; private set; } = new Dictionary<PageId, UIPage>();

        public UIPage CurrentPage
        {
            get
            {
                // When the lookup misses, an error is logged and null is returned on every access,
                // so callers must allow for null, as Process does with ?.
                if (Pages.TryGetValue(CurrentPageId, out var uiPage))
                {
                    return uiPage;
                }
                else
                {
                    GD.PrintErr($"UI: CurrentPageId {CurrentPageId} not found in Pages dictionary.");
                    return null;
                }
            }
        }

        public UIPage GetUIPage(PageId pageId)
        {
            // Returns null after logging when the id was never registered, so a caller that
            // dereferences the result directly throws instead.
            if (Pages.TryGetValue(pageId, out var uiPage))
            {
                return uiPage;
            }
            else
            {
                GD.PrintErr($"UI: PageId {pageId} not found in Pages dictionary.");
                return null;
            }
        }

        // FrontEndFlow refers to the extent to which the player has advanced through the
        // initial screens that allow them to set up the game.
        public static void SetFrontEndFlow(FrontEndFlow flow)
        {
            // The only other writer is SetUIPage, which resets the flow to None whenever MainMenu
            // opens.
            FrontEndFlow = flow;
        }

        public static bool IsInMenus
        {
            get
            {
                // Any PageId not listed here counts as not in menus, e.g. Gameplay and
                // DemoCompletionScreen, so a newly added menu page must also be added to this
                // list.
                if (
                    UI.CurrentPageId == PageId.MainMenu ||
                    UI.CurrentPageId == PageId.Loading ||
                    UI.CurrentPageId == PageId.InGameMenu ||
                    UI.CurrentPageId == PageId.LocalizationMenu ||
                    UI.CurrentPageId == PageId.JoinGameMenu ||
                    UI.CurrentPageId == PageId.MultiplayerMenu ||
                    UI.CurrentPageId == PageId.NewPlayerMenu ||
                    UI.CurrentPageId == PageId.NewWorldMenu ||
                    UI.CurrentPageId == PageId.SelectPlayerMenu ||
                    UI.CurrentPageId == PageId.SelectWorldMenu ||
                    UI.CurrentPageId == PageId.DeletePlayerConfirmation ||
                    UI.CurrentPageId == PageId.DeleteWorldConfirmation ||
                    UI.CurrentPageId == PageId.SettingsMenu ||
                    UI.CurrentPageId == PageId.SessionStatusScreen ||
                    UI.CurrentPageId == PageId.PopUpMenu ||
                    UI.CurrentPageId == PageId.QuestNPCScreen ||
                    UI.CurrentPageId == PageId.SpaceshipInterior ||
                    UI.CurrentPageId == PageId.SpaceshipNavigation ||
                    UI.CurrentPageId == PageId.SpaceshipInventory ||
                    UI.CurrentPageId == PageId.InterplanetaryTravel ||
                    UI.CurrentPageId == PageId.Encyclopedia ||
                    UI.CurrentPageId == PageId.ServerSettingsMenu ||
                    UI.CurrentPageId == PageId.CreditsScreen ||
                    UI.CurrentPageId == PageId.SafetyNotice ||
                    UI.CurrentPageId == PageId.LocalizationIntro
                )
                {
                    return true;
                }

                return false;
            }
        }
        #endregion

        #region State

        /// <summary>
        /// Static and written only by SetUIPage, so code without a UI instance can read the current
        /// page.
        /// </summary>
        public static PageId CurrentPageId { get; private set; }

        public static FrontEndFlow FrontEndFlow { get; private set; }

        /// <summary>
        /// Pages must be registered before SetUIPage runs, because SetUIPage sets visibility and
        /// calls OnOpen only on entries in Pages. force: true makes Gameplay open even if
        /// CurrentPageId already equals Gameplay, so its OnOpen still runs and every other page is
        /// hidden.
        /// </summary>
        public void Init()
        {
            AddUIPages(new string[] {
                "Gameplay",
                "DemoCompletionScreen",
                "InGameMenu",
                "Encyclopedia",
                "JoinGameMenu",
                "LocalizationMenu",
                "MainMenu",
                "MultiplayerMenu",
                "NewPlayerMenu",
                "NewWorldMenu",
                "PopUpMenu",
                "SelectPlayerMenu",
                "SelectWorldMenu",
                "ServerSettingsMenu",
                "SessionStatusScreen",
                "SettingsMenu",
                "LoadingScreen",
                "DeletePlayerConfirmation",
                "DeleteWorldConfirmation",
                "SpaceshipInterior",
                "SpaceshipInventory",
                "SpaceshipNavigation",
                "InterplanetaryTravel",
                "QuestNPCScreen",
                "CreditsScreen",
                "SafetyNotice",
                "LocalizationIntro"
            });

            Console = GetNode<Console>("Console");
            Console.Init();

            SetUIPage(PageId.Gameplay, force: true);
        }

        /// <summary>
        /// Each name must match a child node path. A page that is missing, or whose Init returns
        /// null, is logged and skipped, and the rest are still added.
        /// </summary>
        private void AddUIPages(string[] nodeNames)
        {
            foreach (var uiPageNode in nodeNames)
            {
                var uiPage = GetNode<UIPage>(uiPageNode)?.Init();
                if (uiPage != null)
                {
                    // Dictionary.Add throws if two pages report the same ID, which stops the loop
                    // and leaves the remaining names unregistered.
                    Pages.Add(uiPage.ID, uiPage);
                }
                else
                {
                    GD.PrintErr("UI: Could not find UI page " + uiPageNode);
                }
            }
        }

        public void SetUIPage(PageId pageId, bool force = false)
        {
            // Asking for the page that is already current does nothing unless force is set. With
            // force on the same page, OnOpen runs again but OnClose does not, because of the oldID
            // != pageId check below.
            if (CurrentPageId == pageId && !force) return;

            var oldID = CurrentPageId;
            CurrentPageId = pageId;

            if (CurrentPageId == PageId.MainMenu)
            {
                // After a return to the main menu, a later back press from SelectPlayerMenu goes
                // to MultiplayerMenu unless SetFrontEndFlow(SinglePlayer) has been called in
                // between.
                FrontEndFlow = FrontEndFlow.None;
            }

            // If there are multiple UIPages (not counting Gameplay), then only one
            // can be visible at a time. If PageId is Gameplay, then the pause menu could
            // still potentially be visible while actually rendering the gameplay.
            foreach (var entry in Pages)
            {
                // If pageId has no registered page, every page ends up hidden.
                entry.Value.Visible = entry.Key == pageId;
            }

            // Visibility is set in its own pass first, so every page's visibility is already final
            // when any OnOpen or OnClose below runs.
            foreach (var entry in Pages)
            {
                var uiPage = entry.Value;

                if (entry.Key == pageId)
                {
                    uiPage.OnOpen();

                    // InterplanetaryTravel also gets the overload that takes
                    // Game.UpcomingPlanetID, after its parameterless OnOpen. The cast throws if
                    // the page registered under this ID is not an InterplanetaryTravel.
                    if (pageId == PageId.InterplanetaryTravel)
                    {
                        ((InterplanetaryTravel)uiPage).OnOpen(Game.UpcomingPlanetID);
                    }
                }
                // OnClose is called only when the page really changed. The calls follow dictionary
                // enumeration order, so the new page may open before or after the old one closes,
                // and neither order should be relied on.
                if (entry.Key == oldID && oldID != pageId)
                {
                    uiPage.OnClose();
                }
            }
        }
        #endregion

        #region EventHandlers

        // This handler is called by both a keyboard event and a gamepad event.
        public void OnPressedStart()
        {
            // Start toggles between Gameplay and InGameMenu only; on any other page it does
            // nothing.
            switch (CurrentPageId)
            {
                case PageId.Gameplay:
                    {
                        SetUIPage(PageId.InGameMenu);
                        break;
                    }
                case PageId.InGameMenu:
                    {
                        SetUIPage(PageId.Gameplay);
                        break;
                    }
            }
        }

        // This handler is called by both a keyboard event and a gamepad event.
        public void OnPressedEscape()
        {
            switch (CurrentPageId)
            {
                case PageId.Gameplay:
                    {
                        // On Gameplay, the first escape closes an open gameplay window, and the
                        // in-game menu opens only when no window is open.
                        if (Gameplay.WindowIsOpen)
                        {
                            Gameplay.CloseCurrentWindow();
                        }
                        else if (CurrentPageId != PageId.InGameMenu)
                        {
                            SetUIPage(PageId.InGameMenu);
                        }
                        break;
                    }
                default:
                    {
                        // On every other page, escape acts exactly like back. For example, on
                        // InGameMenu it returns to Gameplay.
                        OnPressedBack();
                        break;
                    }
            }
        }

        // This handler is called by both a keyboard event and a gamepad event.
        public void OnPressedBack()
        {
            // Moves from each page to its parent. For example, NewWorldMenu goes to
            // SelectWorldMenu, then to SelectPlayerMenu, then to MainMenu or MultiplayerMenu
            // depending on FrontEndFlow.
            switch (CurrentPageId)
            {
                case PageId.InGameMenu:
                    {
                        SetUIPage(PageId.Gameplay);
                        break;
                    }
                case PageId.DemoCompletionScreen:
                    {
                        SetUIPage(PageId.Gameplay);
                        break;
                    }
                case PageId.Encyclopedia:
                    {
                        SetUIPage(PageId.Gameplay);
                        break;
                    }
                case PageId.LocalizationMenu:
                    {
                        // The destination is read from LocalizationMenu.BackPageId rather than
                        // fixed here.
                        SetUIPage(LocalizationMenu.BackPageId);
                        break;
                    }
                case PageId.QuestNPCScreen:
                    {
                        SetUIPage(PageId.Gameplay);
                        break;
                    }
                case PageId.SpaceshipInterior:
                    {
                        SetUIPage(PageId.Gameplay);
                        break;
                    }
                case PageId.SpaceshipInventory:
                    {
                        // While the transfer dialogue is open, back only closes it and the page
                        // stays; a second back press returns to SpaceshipInterior.
                        if (SpaceshipInventory.IsSpecificTransferDialogueOpen)
                        {
                            SpaceshipInventory.CloseSpecificTransferDialogue();
                            break;
                        }

                        SetUIPage(PageId.SpaceshipInterior);
                        break;
                    }
                case PageId.MultiplayerMenu:
                    {
                        SetUIPage(PageId.MainMenu);
                        break;
                    }
                case PageId.SelectPlayerMenu:
                    {
                        // Only SinglePlayer returns to MainMenu; any other flow value, including
                        // None, goes to MultiplayerMenu.
                        if (FrontEndFlow == FrontEndFlow.SinglePlayer)
                        {
                            SetUIPage(PageId.MainMenu);
                        }
                        else
                        {
                            SetUIPage(PageId.MultiplayerMenu);
                        }
                        break;
                    }
                case PageId.DeletePlayerConfirmation:
                    {
                        SetUIPage(PageId.SelectPlayerMenu);
                        break;
                    }
                case PageId.DeleteWorldConfirmation:
                    {
                        SetUIPage(PageId.SelectWorldMenu);
                        break;
                    }
                case PageId.NewPlayerMenu:
                    {
                        SetUIPage(PageId.SelectPlayerMenu);
                        break;
                    }
                case PageId.SelectWorldMenu:
                    {
                        SetUIPage(PageId.SelectPlayerMenu);
                        break;
                    }
                case PageId.NewWorldMenu:
                    {
                        SetUIPage(PageId.SelectWorldMenu);
                        break;
                    }
                case PageId.ServerSettingsMenu:
                    {
                        SetUIPage(PageId.SelectWorldMenu);
                        break;
                    }
                case PageId.SettingsMenu:
                    {
                        // The same settings page returns to InGameMenu during a session and to
                        // MainMenu outside one.
                        if (Game.InSession)
                        {
                            Game.UI.SetUIPage(PageId.InGameMenu);
                        }
                        else
                        {
                            Game.UI.SetUIPage(PageId.MainMenu);
                        }
                        break;
                    }
                case PageId.CreditsScreen:
                    {
                        SetUIPage(PageId.MainMenu);
                        break;
                    }
                case PageId.SafetyNotice:
                    {
                        SetUIPage(PageId.MainMenu);
                        break;
                    }
                // In these cases no action is taken...
                case PageId.JoinGameMenu:
                case PageId.MainMenu:
                case PageId.PopUpMenu:
                case PageId.SessionStatusScreen:
                case PageId.SpaceshipNavigation:
                case PageId.InterplanetaryTravel:
                case PageId.Loading:
                case PageId.LocalizationIntro:
                    {
                        break;
                    }
                default:
                    {
                        // Pages not named in any case, such as Gameplay, also fall through to
                        // here, so back does nothing on them.
                        break;
                    }
            }
        }

        public void OnPressedToggleHelpBook()
        {
            // If the help guide is the current window, it is closed; otherwise it replaces
            // whatever gameplay window is open, or opens if none is.
            if (Gameplay.CurrentWindowId == WindowId.HelpGuideSystem)
            {
                Gameplay.CloseCurrentWindow();
            }
            else
            {
                Gameplay.SetCurrentWindowId(WindowId.HelpGuideSystem);
            }
        }

        public void OnPressedFeedbackWindow()
        {
            if (Gameplay.CurrentWindowId == WindowId.FeedbackWindow)
            {
                Gameplay.CloseCurrentWindow();
            }
            else
            {
                Gameplay.SetCurrentWindowId(WindowId.FeedbackWindow);
            }
        }

        public void OnPressedToggleHubWindow()
        {
            // The hub key closes the hub, the NPC window or the material selection window when one
            // of them is current. The hub opens only when another window, or no window, is
            // current.
            if (Gameplay.CurrentWindowId == WindowId.HubWindow)
            {
                Gameplay.CloseCurrentWindow();
            }
            else if (Gameplay.CurrentWindowId == WindowId.NpcWindow)
            {
                Gameplay.CloseCurrentWindow();
            }
            else if (Gameplay.CurrentWindowId == WindowId.SelectMaterialWindow)
            {
                Gameplay.CloseCurrentWindow();
            }
            else
            {
                Gameplay.SetCurrentWindowId(WindowId.HubWindow);
            }
        }

        public void OnPressedToggleHubWindow(HubTab tab)
        {
            // Pressing the key for the tab already shown closes the hub. Any other tab, or a
            // closed hub, opens the hub on the requested tab.
            if (Gameplay.CurrentWindowId == WindowId.HubWindow)
            {
                if (HubWindow.CurrentTab == tab)
                {
                    Gameplay.CloseCurrentWindow();
                }
                else
                {
                    Gameplay.OpenHubWindowToTab(tab);
                }
            }
            else
            {
                Gameplay.OpenHubWindowToTab(tab);
            }
        }

        public void OnPressedOpenNpcWindow()
        {
            GD.Print("Opening NPC Window");
            // Unlike the handlers above, this always opens the NPC window and never closes it.
            Gameplay.SetCurrentWindowId(WindowId.NpcWindow);
        }

        public void OnLocalizationChanged()
        {
            // Every registered page is re-localized, whether or not it is visible.
            foreach (var entry in Pages)
            {
                entry.Value.OnLocalizationChanged();
            }
        }

        public void OnLocalPlayerDied(string causeOfDeath)
        {
            Banner.OnLocalPlayerDied(causeOfDeath);
        }

        public void OnClientBeginsSyncing(string playerName)
        {
            Banner.OnClientBeginsSyncing(playerName);
        }

        public void OnLocalPlayerRespawned()
        {
            // Clears whatever banner is showing, such as the one set by OnLocalPlayerDied.
            Banner.SetBannerId(BannerId.None);
        }

        public void ShowConnectingScreen()
        {
            Game.UI.SetUIPage(PageId.SessionStatusScreen);
            // The status is set after the page switch, so the screen's OnOpen runs before the new
            // status text arrives.
            SessionStatusScreen.SetStatus("SESSION_STATUS_CONNECTING_TO_LOBBY");
        }

        public void ShowJoiningGameScreen()
        {
            Game.UI.SetUIPage(PageId.SessionStatusScreen);
            SessionStatusScreen.SetStatus("SESSION_STATUS_JOINING_GAME");
        }
        #endregion

        #region ClientServerCommands
        public void Process(float delta, int tick)
        {
            // The current page is processed first. If it is missing, CurrentPage logs an error and
            // processing is skipped on every tick.
            CurrentPage?.Process(delta);

            // Always process the Gameplay UI page unless
            // we are in the condition "if (CurrentPageId == PageId.Gameplay)", because
            // that would lead to this Process() function being called twice per tick.
            switch (CurrentPageId)
            {
                case PageId.Gameplay:
                    break;
                default:
                    {
                        // Throws if no Gameplay page was registered, because GetUIPage returns
                        // null in that case.
                        GetUIPage(PageId.Gameplay).Process(delta);
                        break;
                    }
            }

            // Page processing above also runs in the menus outside a session; the banner, console,
            // event log and spaceship updates below run only during a session.
            if (!Game.InSession)
            {
                return;
            }

            Banner.Process(delta, tick);
            // Calls the static Process on the Console type, not a method on the Console property.
            Atomcraft.Console.Process(delta);
            Eventlog.Process(delta);

            if (Game.ALLOW_ENTERING_SPACESHIP)
            {
                // Runs only when the Game.ALLOW_ENTERING_SPACESHIP flag is on, and relies on
                // Game.World and its Spaceship existing while in session.
                Game.World.Spaceship.UpdateFrameVisibility();
            }
        }

        // This function is executed on the server *after* the authoritative state has been
        // generated for the tick.
        public void PostServer(int tick)
        {
            // Forwards the tick straight to Gameplay, which does the post-server work.
            Gameplay.PostServer(tick);
        }
        #endregion
    }
}
