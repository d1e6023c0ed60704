/*
 * Drives the title screen: Init looks up the scene's buttons, logo letters and backdrop nodes,
 * wires each button press to a handler, and shows the FullGame button set while hiding the Demo
 * set. Process eases the planet from a fixed start height into the position it had in the scene,
 * and ticks the distant spaceship. Presses of the O letter count down a random budget held in
 * ClicksBeforeExplosion. Each press before zero shakes every letter, and the press that reaches
 * zero calls Explosion and sets the letters moving. Navigation handlers play a beep and ask the UI
 * to switch pages.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft;
/// <summary>
///     Front end menu. Clicking the logo's O shakes the letters a few times, then the logo blows apart and scatters the buttons.
/// </summary>
[ScriptPath("res://Scripts/UI/MainMenu.cs")]
public partial class MainMenu : UIPage
{
	public override PageId ID { get; } = PageId.MainMenu;

	BasicButton DemoButtonSinglePlayer;
	BasicButton DemoButtonMultiplayer;
	BasicButton DemoButtonSettings;
	BasicButton DemoButtonDiscord;
	BasicButton DemoButtonExit;
	BasicButton DemoButtonWishlist;

	BasicButton FullGameButtonSinglePlayer;
	BasicButton FullGameButtonSettings;
	BasicButton FullGameButtonDiscord;
	BasicButton FullGameButtonExit;

	FrontendVersionLabel FrontendVersionLabel;

	TextureRect Planet;
	/// <summary>
	/// Y the planet jumps to in Init; Process then eases it back to the Y it had in the scene.
	/// </summary>
	float Planet_Starting_Y = 100.0f;
	TextureRect Flash;
	FrontendStars Stars;
	TextureButton TextureButtonLocalization;
	Button Button_O;
	Sprite2D Logo;
	/// <summary>
	/// The letters are shown one by one in place of the combined Logo sprite; every loop over them
	/// skips null entries.
	/// </summary>
	List<LogoLetter> LogoLetters;

	DistanceSpaceship DistanceSpaceship;

	Control FullGame;
	Control Demo;

	const string LOC_ID_TITLE = "MENU_MAIN_TITLE";
	const string LOC_ID_SINGLEPLAYER = "MENU_MAIN_BUTTON_PLAY";
	const string LOC_ID_MULTIPLAYER = "MENU_MAIN_BUTTON_MULTIPLAYER";
	const string LOC_ID_DISCORD = "MENU_MAIN_BUTTON_DISCORD";
	const string LOC_ID_SETTINGS = "MENU_MAIN_BUTTON_SETTINGS";
	const string LOC_ID_EXIT = "MENU_MAIN_BUTTON_EXIT";
	const string LOC_ID_WISHLIST = "MENU_MAIN_BUTTON_WISHLIST";

	Vector2 PlanetTargetPosition;

	/// <summary>
	/// Rolled once for each menu instance; GD.RandRange with ints includes both ends, so 3 to 6
	/// presses are needed. With 3, presses one and two shake the letters, press three explodes, and
	/// later presses do nothing.
	/// </summary>
	int ClicksBeforeExplosion = GD.RandRange(3, 6);

	/// <summary>
	/// Fetches every node that OnOpen, Process and the handlers use, so it has to run before them;
	/// returns this so callers can chain it.
	/// </summary>
	public override UIPage Init()
	{
		FullGame = GetNode<Control>("FullGame");
		Demo = GetNode<Control>("Demo");

		FullGameButtonSinglePlayer = FullGame.GetNode<BasicButton>("ButtonSinglePlayer").Init(LOC_ID_SINGLEPLAYER);
		FullGameButtonSettings = FullGame.GetNode<BasicButton>("ButtonSettings").Init(LOC_ID_SETTINGS);
		FullGameButtonDiscord = FullGame.GetNode<BasicButton>("ButtonDiscord").Init(LOC_ID_DISCORD);
		FullGameButtonExit = FullGame.GetNode<BasicButton>("ButtonExit").Init(LOC_ID_EXIT);

		DemoButtonSinglePlayer = Demo.GetNode<BasicButton>("ButtonSinglePlayer").Init(LOC_ID_SINGLEPLAYER);
		DemoButtonMultiplayer = Demo.GetNode<BasicButton>("ButtonMultiplayer").Init(LOC_ID_MULTIPLAYER);
		DemoButtonSettings = Demo.GetNode<BasicButton>("ButtonSettings").Init(LOC_ID_SETTINGS);
		DemoButtonDiscord = Demo.GetNode<BasicButton>("ButtonDiscord").Init(LOC_ID_DISCORD);
		DemoButtonExit = Demo.GetNode<BasicButton>("ButtonExit").Init(LOC_ID_EXIT);
		DemoButtonWishlist = Demo.GetNode<BasicButton>("ButtonWishlist").Init(LOC_ID_WISHLIST);

		TextureButtonLocalization = GetNode<TextureButton>("TextureButtonLocalization");

		Logo = GetNode<Sprite2D>("Logo");

		Button_O = GetNode<Button>("Logo_O/Button");
		LogoLetters = new List<LogoLetter>
		{
			GetNode<LogoLetter>("Logo_A"),
			GetNode<LogoLetter>("Logo_T"),
			GetNode<LogoLetter>("Logo_O"),
			GetNode<LogoLetter>("Logo_M"),
			GetNode<LogoLetter>("Logo_C"),
			GetNode<LogoLetter>("Logo_R"),
			GetNode<LogoLetter>("Logo_A2"),
			GetNode<LogoLetter>("Logo_F"),
			GetNode<LogoLetter>("Logo_T2"),
		};

		Flash = GetNode<TextureRect>("Flash");
		FrontendVersionLabel = GetNode<FrontendVersionLabel>("FrontendVersionLabel").Init();

		DistanceSpaceship = GetNode<DistanceSpaceship>("DistanceSpaceship");

		// FullGame buttons
		FullGameButtonSinglePlayer.Connect("pressed", new Callable(this, nameof(OnButtonSinglePlayerPressed)));
		FullGameButtonSettings.Connect("pressed", new Callable(this, nameof(OnButtonSettingsPressed)));
		FullGameButtonDiscord.Pressed += Game.Instance.OpenDiscordServer;
		FullGameButtonExit.Connect("pressed", new Callable(this, nameof(OnButtonExitPressed)));

		// Demo buttons
		DemoButtonSinglePlayer.Connect("pressed", new Callable(this, nameof(OnButtonSinglePlayerPressed)));
		DemoButtonMultiplayer.Connect("pressed", new Callable(this, nameof(OnButtonMultiplayerPressed)));
		DemoButtonSettings.Connect("pressed", new Callable(this, nameof(OnButtonSettingsPressed)));
		DemoButtonDiscord.Pressed += Game.Instance.OpenDiscordServer;
		DemoButtonExit.Connect("pressed", new Callable(this, nameof(OnButtonExitPressed)));
		DemoButtonWishlist.Pressed += Game.Instance.OnButtonWishlistPressed;

		TextureButtonLocalization.Connect("pressed", new Callable(this, nameof(OnButtonLocalizationPressed)));
		Button_O.Connect("pressed", new Callable(this, nameof(OnButtonOPressed)));
		DemoButtonWishlist.SetLabelFlashing(true);

		Planet = GetNode<TextureRect>("Planet");
		Stars = GetNode<FrontendStars>("Stars").Init();

		// The scene's placement is read before the planet is moved; swapping these two lines would
		// make the target equal the start, and the planet would not slide.
		PlanetTargetPosition = Planet.GlobalPosition;
		Planet.GlobalPosition = new Vector2(0, Planet_Starting_Y);

		// Letters start visible and the Logo sprite hidden, so the O button and the shake and move
		// effects act on what is on screen.
		SetIndividualLetterVisibility(true);
		Logo.Visible = false;
		FullGame.Visible = true;
		Demo.Visible = false;

		return this;
	}
	/// <summary>
	/// Focus starts on the FullGame play button, which belongs to the set Init leaves visible.
	/// </summary>
	public override void OnOpen()
	{
		FullGameButtonSinglePlayer.GrabFocus();
	}
	public override void OnClose()
	{
	}
	public override void Process(float delta)
	{
		// Moves 5% of the remaining gap on each call: from Y 100 toward a target of 400, one call
		// gives 115, leaving a gap of 285. Only Y changes, so X stays at the 0 set in Init.
		Planet.GlobalPosition = new Vector2(Planet.GlobalPosition.X, Mathf.Lerp(Planet.GlobalPosition.Y, PlanetTargetPosition.Y, 0.05f));

		// IsInstanceValid guards against the spaceship node having been freed; in that case it is
		// skipped.
		if (IsInstanceValid(DistanceSpaceship))
		{
			DistanceSpaceship.Process(delta);
		}
	}
	private void SetIndividualLetterVisibility(bool visible)
	{
		foreach (var item in LogoLetters)
		{
			if (item != null)
			{
				item.Visible = visible;
			}
		}
	}
	/// <summary>
	/// After a language change, refreshes the four FullGame buttons and the version label.
	/// </summary>
	public override void OnLocalizationChanged()
	{
		FullGameButtonSinglePlayer.OnLocalizationChanged();
		FullGameButtonSettings.OnLocalizationChanged();
		FullGameButtonDiscord.OnLocalizationChanged();
		FullGameButtonExit.OnLocalizationChanged();

		FrontendVersionLabel.OnLocalizationChanged();
	}
	void OnButtonOPressed()
	{
		GD.Print("Button O Pressed");
		// Once the count reaches zero the logo has already exploded, so further presses return
		// here.
		if (ClicksBeforeExplosion <= 0)
		{
			return;
		}

		ClicksBeforeExplosion--;
		if (ClicksBeforeExplosion <= 0)
		{
			Explosion();
			foreach (var item in LogoLetters)
			{
				if (item != null)
				{
					item.StartMove();
				}
			}
		}
		else
		{
			foreach (var item in LogoLetters)
			{
				if (item != null)
				{
					item.StartShake();
				}
			}
		}
	}
	void Explosion()
	{
		Logo.Visible = false;
		SetIndividualLetterVisibility(true);

		Audio.Play(AudioCueTypes.EXPLOSION, true);

		// Each button shifts sideways by a random amount in [-250, 250), and below its rotation
		// grows by a random amount in [-15, 15).
		FullGameButtonSinglePlayer.Position += new Vector2(GD.Randf() * 500 - 250, 0);
		FullGameButtonSettings.Position += new Vector2(GD.Randf() * 500 - 250, 0);
		FullGameButtonDiscord.Position += new Vector2(GD.Randf() * 500 - 250, 0);
		FullGameButtonExit.Position += new Vector2(GD.Randf() * 500 - 250, 0);

		FullGameButtonSinglePlayer.Rotation += GD.Randf() * 30 - 15;
		FullGameButtonSettings.Rotation += GD.Randf() * 30 - 15;
		FullGameButtonDiscord.Rotation += GD.Randf() * 30 - 15;
		FullGameButtonExit.Rotation += GD.Randf() * 30 - 15;
	}
	void OnButtonSinglePlayerPressed()
	{
		Audio.Play(AudioCueTypes.FRONT_END_BEEP);
		// Records the single-player flow, then picks the next page by whether any saved profiles
		// exist.
		UI.SetFrontEndFlow(FrontEndFlow.SinglePlayer);

		List<SaveData_Profile> profiles = FileManager.GetProfiles();
		// A null or empty profile list sends the player to create a profile first; otherwise they
		// choose an existing one.
		if (profiles == null || profiles.Count == 0)
		{
			Game.UI.SetUIPage(PageId.NewPlayerMenu);
		}
		else
		{
			Game.UI.SetUIPage(PageId.SelectPlayerMenu);
		}
	}
	void OnButtonMultiplayerPressed()
	{
		Audio.Play(AudioCueTypes.FRONT_END_BEEP);
		Game.UI.SetUIPage(PageId.MultiplayerMenu);
	}
	void OnButtonSettingsPressed()
	{
		Audio.Play(AudioCueTypes.FRONT_END_BEEP);
		Game.UI.SetUIPage(PageId.SettingsMenu);
	}
	void OnButtonExitPressed()
	{
		// Quits straight away, with no beep, unlike the other handlers.
		GetTree().Quit();
	}
	void OnButtonLocalizationPressed()
	{
		Audio.Play(AudioCueTypes.FRONT_END_BEEP);
		// Tells the language page to come back to this menu when it closes.
		LocalizationMenu.SetBackPage(PageId.MainMenu);
		Game.UI.SetUIPage(PageId.LocalizationMenu);
	}
}
