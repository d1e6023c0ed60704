/*
 * Hosts a settings screen of six tab buttons, each paired with a sub-page, and shows one sub-page
 * at a time. Init gathers the sub-pages and buttons into two lists in matching order, wires each
 * button's Pressed signal to a callback that calls SwitchPage, and opens the Display page. The
 * pages list and the current page are static, so every instance of the menu shares them. Open,
 * close, per-frame and localization events pass from the menu to the current page (for
 * localization, to all pages and buttons).
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft;

public partial class SettingsMenu : UIPage
{
    public override PageId ID { get; } = PageId.SettingsMenu;

    private BasicButton ButtonDisplay;
    private BasicButton ButtonAudio;
    private BasicButton ButtonControls;
    private BasicButton ButtonGameplay;
    private BasicButton ButtonSimulation;
    private BasicButton ButtonLocalization;
    private ColorRect TabSelector;
    private List<BasicButton> TabButtons;
    private TextureButton TextureButtonClose;

    /// <summary>
    /// Indexed by casting a SettingsPageId to int, so this list's order has to match the enum's
    /// values.
    /// </summary>
    private static List<SettingsPage> SettingsPages;
    private static SettingsPage CurrentPage;
    public SettingsPage GetSettingsPage(SettingsPageId pageId) => SettingsPages[(int)pageId];

    public override UIPage Init()
	{
		// Each sub-page is initialized here and stored with the result of its Init call.
		SettingsPages = new() { 
			GetNode<SettingsPageDisplay>("Display").Init(), 
			GetNode<SettingsPageAudio>("Audio").Init(), 
			GetNode<SettingsPageControls>("Controls").Init(), 
			GetNode<SettingsPageSimulation>("Simulation").Init(), 
			GetNode<SettingsPageGameplay>("Gameplay").Init(), 
			GetNode<SettingsPageLocalization>("Localization").Init(), 
		};

		ButtonDisplay = GetNode<BasicButton>("ButtonDisplay").Init("MENU_SETTINGS_BUTTON_DISPLAY");
		ButtonAudio = GetNode<BasicButton>("ButtonAudio").Init("MENU_SETTINGS_BUTTON_AUDIO");
		ButtonControls = GetNode<BasicButton>("ButtonControls").Init("MENU_SETTINGS_BUTTON_CONTROLS");
		ButtonSimulation = GetNode<BasicButton>("ButtonSimulation").Init("MENU_SETTINGS_BUTTON_SIMULATION");
		ButtonLocalization = GetNode<BasicButton>("ButtonLocalization").Init("MENU_SETTINGS_BUTTON_LOCALIZATION");
		ButtonGameplay = GetNode<BasicButton>("ButtonGameplay").Init("MENU_SETTINGS_BUTTON_GAMEPLAY");
		TextureButtonClose = GetNode<TextureButton>("TextureButtonClose");


		// Same order as SettingsPages (Display, Audio, Controls, Simulation, Gameplay,
		// Localization), so the same integer picks a page and its tab.
		TabButtons = new() {
			ButtonDisplay,
			ButtonAudio,
			ButtonControls,
			ButtonSimulation,
			ButtonGameplay,
			ButtonLocalization,
		};

		TabSelector = GetNode<ColorRect>("TabSelector");
		// Stays hidden until SwitchPage first moves it under a tab.
		TabSelector.Visible = false;

		ButtonDisplay.Connect(BaseButton.SignalName.Pressed, new Callable(this, MethodName.OnButtonDisplayPressed));
        ButtonAudio.Connect(BaseButton.SignalName.Pressed, new Callable(this, MethodName.OnButtonAudioPressed));
        ButtonControls.Connect(BaseButton.SignalName.Pressed, new Callable(this, MethodName.OnButtonControlsPressed));
        ButtonGameplay.Connect(BaseButton.SignalName.Pressed, new Callable(this, MethodName.OnButtonGameplayPressed));
        ButtonSimulation.Connect(BaseButton.SignalName.Pressed, new Callable(this, MethodName.OnButtonSimulationPressed));
        ButtonLocalization.Connect(BaseButton.SignalName.Pressed, new Callable(this, MethodName.OnButtonLocalizationPressed));

		TextureButtonClose.Connect(BaseButton.SignalName.Pressed, new Callable(this, MethodName.OnButtonClosePressed));

		// Display opens first, so CurrentPage is set once Init returns; the others start hidden.
		foreach (var page in SettingsPages) page.Hide();
		SwitchPage(SettingsPageId.Display);

		return this;
	}

	public override void OnOpen()
	{
		// CurrentPage is null only if SwitchPage has never run, and then the Display tab takes
		// focus.
		if(CurrentPage is not null) {
            CurrentPage.OnOpen();
            // Focus goes to the tab whose page type matches the open page, so reopening the menu
            // lands on the last tab used.
            switch (CurrentPage) {
                case SettingsPageDisplay: ButtonDisplay.GrabFocus(); break;
                case SettingsPageAudio: ButtonAudio.GrabFocus(); break;
                case SettingsPageControls: ButtonControls.GrabFocus(); break;
                case SettingsPageSimulation: ButtonSimulation.GrabFocus(); break;
                case SettingsPageGameplay: ButtonGameplay.GrabFocus(); break;
                case SettingsPageLocalization: ButtonLocalization.GrabFocus(); break;
                default: break;
            }
            // These down-neighbor links are set only here, from whichever page is current when the
            // menu opens.
            ApplyFocusNeighborBottomToAllTabButtons();
        }
		else {
			ButtonDisplay.GrabFocus();
        }
    }

	private void ApplyFocusNeighborBottomToAllTabButtons()
	{
        // Pressing down from any tab moves focus to the current page's topmost control.
        ButtonDisplay.FocusNeighborBottom = CurrentPage.GetTopmostControl().GetPath();
        ButtonAudio.FocusNeighborBottom = CurrentPage.GetTopmostControl().GetPath();
        ButtonControls.FocusNeighborBottom = CurrentPage.GetTopmostControl().GetPath();
        ButtonSimulation.FocusNeighborBottom = CurrentPage.GetTopmostControl().GetPath();
        ButtonGameplay.FocusNeighborBottom = CurrentPage.GetTopmostControl().GetPath();
        ButtonLocalization.FocusNeighborBottom = CurrentPage.GetTopmostControl().GetPath();
    }

	public override void OnClose()
	{
		if(CurrentPage is not null) CurrentPage.OnClose();
	}

	public override void OnLocalizationChanged()
	{
		// Tab labels and all six pages are refreshed, not just the visible page, so hidden pages
		// are up to date when shown.
		foreach(var button in TabButtons)
		{
			button.OnLocalizationChanged();
		}
		foreach(var page in SettingsPages)
		{
			page.OnLocalizationChanged();
		}
    }

	// BUTTON CALLBACKS:

	public void OnButtonDisplayPressed()
	{
		SwitchPage(SettingsPageId.Display);
    }

    public void OnButtonAudioPressed()
	{
        SwitchPage(SettingsPageId.Audio);
    }

    public void OnButtonControlsPressed()
	{
        SwitchPage(SettingsPageId.Controls);
    }

    public void OnButtonGameplayPressed()
	{
        SwitchPage(SettingsPageId.Gameplay);
    }

    public void OnButtonSimulationPressed()
	{
        SwitchPage(SettingsPageId.Simulation);
    }

    public void OnButtonLocalizationPressed()
	{
        SwitchPage(SettingsPageId.Localization);
    }

    public void OnButtonClosePressed()
    {
        // Closing returns to the gameplay page during a session and to the main menu otherwise.
        if (Game.InSession)
        {
            Game.UI.SetUIPage(PageId.Gameplay, false);
        }
        else
        {
            Game.UI.SetUIPage(PageId.MainMenu, false);
        }
    }

	// PAGE SWITCHING:

	public void SwitchPage(SettingsPageId pageId)
	{
        // The old page closes before it is hidden, and the new page is shown before its OnOpen
        // runs.
        if (CurrentPage is not null)
        {
            CurrentPage.OnClose();
			CurrentPage.Hide();
        }

        // The same index is used to pick the tab that the selector moves to.
        CurrentPage = SettingsPages[(int)pageId];
        CurrentPage.Show();
        CurrentPage.OnOpen();

        TabSelector.Visible = true;
        // The selector sits 5 units left of and above the chosen tab's position, so it frames the
        // button.
        TabSelector.Position = TabButtons[(int)pageId].Position + new Vector2(-5f, -5f);
    }

	public override void Process(float delta)
	{
		// Per-frame updates reach only the visible page.
		if(CurrentPage is not null) CurrentPage.Process(delta);
	}
}
