/*
 * Runs the in-game pause menu page. Init looks up its buttons and help labels once, hooks each
 * button's press to a handler that switches UI pages, stops the session or quits, and stores the
 * page in the static Instance. OnOpen pauses the local server only when the game is not online,
 * and OnClose resumes it under the same condition. Every open re-applies translated text. The
 * static OnInputDeviceChanged reaches the help panels through Instance, so it depends on Init
 * having run first.
 */
using Godot;

namespace Atomcraft;
public partial class InGameMenu : UIPage
{
	/// <summary>
	/// Assigned only in Init. It stays null until then, so calling OnInputDeviceChanged earlier
	/// would throw a NullReferenceException.
	/// </summary>
	public static InGameMenu Instance { get; private set; }

	public override PageId ID { get; } = PageId.InGameMenu;

	BasicButton ButtonSettings;
	BasicButton ButtonExitToMainMenu;
	BasicButton ButtonQuit;
	/// <summary>
	/// Hidden at the end of Init. Its press is routed straight to Game.Instance instead of to a
	/// handler on this page.
	/// </summary>
	BasicButton ButtonWishlist;

	TextureButton TextureButtonLocalization;

	// Help panels.
	Control Help_Keyboard;
	Control Help_Joypad;
	LocalizedLabel Label_Spacebar;
	LocalizedLabel Label_Tab;
	LocalizedLabel Label_LShift;
	LocalizedLabel Label_Ctrl;
	LocalizedLabel Label_Mouse; 
	LocalizedLabel Label_PrevTool;
	LocalizedLabel Label_NextTool;
	LocalizedLabel Label_Movement;
	LocalizedLabel Label_ZoomIn;
	LocalizedLabel Label_ZoomOut;
	LocalizedLabel Label_Joypad_Jump;
	LocalizedLabel Label_Joypad_Movement;
	LocalizedLabel Label_Joypad_Cursor;
	LocalizedLabel Label_Joypad_RightTrigger;
	LocalizedLabel Label_Joypad_LeftTrigger;
	LocalizedLabel Label_Joypad_Crafting;
	LocalizedLabel Label_Joypad_Interact;
	LocalizedLabel Label_Joypad_Arrows;
	LocalizedLabel Label_Joypad_LShift;

	// Button labels.
	LocalizedLabel LabelButtonSettings;
	LocalizedLabel LabelButtonExitToMainMenu;
	LocalizedLabel LabelButtonQuit;
	LocalizedLabel LabelButtonWishlist;

	/// <summary>
	/// Node paths are relative to this page, so renaming or moving a node in the scene makes the
	/// matching GetNode call throw. Returning this lets the caller use the result of Init in the
	/// same expression.
	/// </summary>
	public override UIPage Init()
	{
		Instance = this;

		// Get nodes.
		ButtonSettings = GetNode<BasicButton>("ButtonSettings");
		ButtonSettings.Init("BUTTON_SETTINGS");
		ButtonSettings.Connect("pressed", new Callable(this, nameof(OnButtonSettingsPressed)));
		ButtonExitToMainMenu = GetNode<BasicButton>("ButtonExitToMenu");
		ButtonExitToMainMenu.Init("BUTTON_EXIT_TO_MAIN_MENU");
		ButtonExitToMainMenu.Connect("pressed", new Callable(this, nameof(OnButtonExitToMainMenuPressed)));
		ButtonQuit = GetNode<BasicButton>("ButtonQuit");
		ButtonQuit.Init("BUTTON_QUIT");
		ButtonQuit.Connect("pressed", new Callable(this, nameof(OnButtonQuitPressed)));
		ButtonWishlist = GetNode<BasicButton>("ButtonWishlist");
		ButtonWishlist.Init("BUTTON_WISHLIST");
		// This uses a C# event rather than a string-named Connect. Game.Instance must already
		// exist when Init runs, or this line dereferences null.
		ButtonWishlist.Pressed += Game.Instance.OnButtonWishlistPressed;

		// Help panels.
		Help_Keyboard = GetNode<Control>("Help/Keyboard");
		Help_Joypad = GetNode<Control>("Help/Joypad");
		// Each label gets its translation key here. OnLocalizationChanged later refreshes the
		// shown text for that key.
		Label_Spacebar = Help_Keyboard.GetNode<LocalizedLabel>("Label_Spacebar").Init("IN_GAME_MENU_HELP_KEYBOARD_SPACEBAR");
		Label_Tab = Help_Keyboard.GetNode<LocalizedLabel>("Label_Tab").Init("IN_GAME_MENU_HELP_KEYBOARD_TAB");
		Label_LShift = Help_Keyboard.GetNode<LocalizedLabel>("Label_LShift").Init("IN_GAME_MENU_HELP_KEYBOARD_LSHIFT");
		Label_Ctrl = Help_Keyboard.GetNode<LocalizedLabel>("Label_Ctrl").Init("IN_GAME_MENU_HELP_KEYBOARD_CTRL");
		Label_Mouse = Help_Keyboard.GetNode<LocalizedLabel>("Label_Mouse").Init("IN_GAME_MENU_HELP_KEYBOARD_MOUSE");
		Label_PrevTool = Help_Keyboard.GetNode<LocalizedLabel>("Label_PrevTool").Init("IN_GAME_MENU_HELP_KEYBOARD_PREV_TOOL");
		Label_NextTool = Help_Keyboard.GetNode<LocalizedLabel>("Label_NextTool").Init("IN_GAME_MENU_HELP_KEYBOARD_NEXT_TOOL");
		Label_Movement = Help_Keyboard.GetNode<LocalizedLabel>("Label_Movement").Init("IN_GAME_MENU_HELP_KEYBOARD_MOVEMENT");
		Label_ZoomIn = Help_Keyboard.GetNode<LocalizedLabel>("Label_ZoomIn").Init("IN_GAME_MENU_HELP_KEYBOARD_ZOOM_IN");
		Label_ZoomOut = Help_Keyboard.GetNode<LocalizedLabel>("Label_ZoomOut").Init("IN_GAME_MENU_HELP_KEYBOARD_ZOOM_OUT");
		// Joypad child names such as Label_Movement and Label_LShift repeat names in the keyboard
		// panel. Only the panel that GetNode is called on tells them apart.
		Label_Joypad_Jump = Help_Joypad.GetNode<LocalizedLabel>("Label_Jump").Init("IN_GAME_MENU_HELP_JOYPAD_JUMP");
		Label_Joypad_Movement = Help_Joypad.GetNode<LocalizedLabel>("Label_Movement").Init("IN_GAME_MENU_HELP_JOYPAD_MOVEMENT");
		Label_Joypad_Cursor = Help_Joypad.GetNode<LocalizedLabel>("Label_Cursor").Init("IN_GAME_MENU_HELP_JOYPAD_CURSOR");
		Label_Joypad_RightTrigger = Help_Joypad.GetNode<LocalizedLabel>("Label_RightTrigger").Init("IN_GAME_MENU_HELP_JOYPAD_RIGHT_TRIGGER");
		Label_Joypad_LeftTrigger = Help_Joypad.GetNode<LocalizedLabel>("Label_LeftTrigger").Init("IN_GAME_MENU_HELP_JOYPAD_LEFT_TRIGGER");
		Label_Joypad_Crafting = Help_Joypad.GetNode<LocalizedLabel>("Label_Crafting").Init("IN_GAME_MENU_HELP_JOYPAD_CRAFTING");
		Label_Joypad_Interact = Help_Joypad.GetNode<LocalizedLabel>("Label_Interact").Init("IN_GAME_MENU_HELP_JOYPAD_INTERACT");
		Label_Joypad_Arrows = Help_Joypad.GetNode<LocalizedLabel>("Label_Arrows").Init("IN_GAME_MENU_HELP_JOYPAD_ARROWS");
		Label_Joypad_LShift = Help_Joypad.GetNode<LocalizedLabel>("Label_LShift").Init("IN_GAME_MENU_HELP_JOYPAD_LSHIFT");

		TextureButtonLocalization = GetNode<TextureButton>("TextureButtonLocalization");
		TextureButtonLocalization.Connect("pressed", new Callable(this, nameof(OnButtonLocalizationPressed)));

		// Hide the wishlist button by default.
		ButtonWishlist.Visible = false;

		return this;
	}

	void OnButtonSettingsPressed()
	{
		GD.Print("Settings button pressed");
		Game.UI.SetUIPage(PageId.SettingsMenu);
	}

	void OnButtonExitToMainMenuPressed()
	{
		GD.Print("Exit to main menu button pressed");
		// The session is stopped first, then the main menu is shown, then frontend music starts.
		Game.StopSession();
		Game.UI.SetUIPage(PageId.MainMenu);

		FrontendMusicPlayer.OnEnterFrontend();
	}

	void OnButtonLocalizationPressed()
	{
		// The back page is set before switching, so the localization menu returns to this page.
		LocalizationMenu.SetBackPage(PageId.InGameMenu);
		Game.UI.SetUIPage(PageId.LocalizationMenu);
	}

	void OnButtonQuitPressed()
	{
		GD.Print("Quit button pressed");
		GetTree().Quit();
	}

	/// <summary>
	/// Focus goes to the settings button so a gamepad can navigate the menu right away without a
	/// mouse.
	/// </summary>
	public override void OnOpen()
	{
		// Pause the server in single player.
		if (!Game.IsOnline)
		{
			// In online play the server keeps running while this menu is open.
			Game.Server.SetPaused(true);
		}

		// Update all translated strings.
		OnLocalizationChanged();

		// Prepare for gamepad input.
		ButtonSettings.GrabFocus();
	}

	public override void OnClose()
	{
		// Unpause the server in single player.
		if (!Game.IsOnline)
		{
			Game.Server.SetPaused(false);
		}
	}

	/// <summary>
	/// Refreshes every help label and all four buttons, including the hidden wishlist button. A
	/// label or button added to the page must also be listed here, or its text is not updated on
	/// open.
	/// </summary>
	public override void OnLocalizationChanged()
	{
		Label_Spacebar.OnLocalizationChanged();
		Label_Tab.OnLocalizationChanged();
		Label_LShift.OnLocalizationChanged();
		Label_Ctrl.OnLocalizationChanged();
		Label_Mouse.OnLocalizationChanged();
		Label_PrevTool.OnLocalizationChanged();
		Label_NextTool.OnLocalizationChanged();
		Label_Movement.OnLocalizationChanged();
		Label_ZoomIn.OnLocalizationChanged();
		Label_ZoomOut.OnLocalizationChanged();
		Label_Joypad_Jump.OnLocalizationChanged();
		Label_Joypad_Movement.OnLocalizationChanged();
		Label_Joypad_Cursor.OnLocalizationChanged();
		Label_Joypad_RightTrigger.OnLocalizationChanged();
		Label_Joypad_LeftTrigger.OnLocalizationChanged();
		Label_Joypad_Crafting.OnLocalizationChanged();
		Label_Joypad_Interact.OnLocalizationChanged();
		Label_Joypad_Arrows.OnLocalizationChanged();
		Label_Joypad_LShift.OnLocalizationChanged();
		ButtonSettings.OnLocalizationChanged();
		ButtonExitToMainMenu.OnLocalizationChanged();
		ButtonQuit.OnLocalizationChanged();
		ButtonWishlist.OnLocalizationChanged();
	}

	public static void OnInputDeviceChanged()
	{
		// Each panel is shown only for its own device. If Device is neither value, both panels
		// stay hidden.
		Instance.Help_Keyboard.Visible = InputManager.Device == InputDevice.MouseAndKeyboard;
		Instance.Help_Joypad.Visible = InputManager.Device == InputDevice.Gamepad;
	}

	/// <summary>
	/// Nothing happens per frame. The page reacts only to button signals and to open, close and
	/// localization calls.
	/// </summary>
	public override void Process(float delta)
	{

	}
}
