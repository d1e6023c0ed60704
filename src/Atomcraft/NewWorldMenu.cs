/*
 * Runs the new-world screen. Init looks up and localizes its child controls, keeps them in static
 * fields, wires the buttons and pre-fills a random name, so it must run before any other member
 * uses those fields, including the static OnSpotlightPlanetChanged. The UI passes OnOpen and
 * Process on to the planet carousel, and OnLocalizationChanged to the labels and option buttons.
 * Create reads the name, the enemy and mode choices and the carousel's spotlight planet into a new
 * SaveData_World, saves its header through FileManager and returns to world selection. Back
 * chooses player or world selection depending on whether any worlds are saved.
 */
using Godot;
using Godot.Bridge;

using System.Collections.Generic;
using System.Linq;

namespace Atomcraft;

public partial class NewWorldMenu : UIPage
{
	private static LocalizedLabel LabelTitle;
	private static BasicButton ButtonBack;
	private static BasicButton ButtonCreate;
	private static LocalizedLineEdit LineEditWorldName;
	private static TextureButton ButtonRandomizeName;
	private static LocalizedLabel LabelEnemies;
	private static LocalizedLabel LabelMode;
	private static LocalizedLabel LabelSize;
	private static LocalizedOptionButton OptionButtonEnemySetting;
	private static LocalizedOptionButton OptionButtonModeSetting;
	private static LocalizedOptionButton OptionButtonSizeSetting;
	private static FrontendStars Stars;
	public override PageId ID => PageId.NewWorldMenu;
	public static PlanetCarousel PlanetCarousel { get; private set; }

	public override UIPage Init()
	{
		LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init("MENU_NEWWORLD_TITLE");
		LabelTitle.Text = Tr("MENU_NEWWORLD_TITLE");
		ButtonBack = GetNode<BasicButton>("ButtonBack").Init("MENU_NEWWORLD_BUTTON_BACK");
		ButtonCreate = GetNode<BasicButton>("ButtonCreate").Init("MENU_NEWWORLD_BUTTON_CREATE");
		LineEditWorldName = GetNode<LocalizedLineEdit>("Name/LineEdit").Init("");
		// Caps typed or pasted names at 26 characters. The names GetRandomWorldName produces fit
		// well under this limit.
		LineEditWorldName.MaxLength = 26;
		ButtonRandomizeName = GetNode<TextureButton>("Name/TextureButtonRandomize");
		// Wired with a C# event, while Back and Create are connected below by method name.
		ButtonRandomizeName.Pressed += OnPressedRandomizeNameButton;
		Control enemy = GetNode<HBoxContainer>("Enemies/HBoxContainer");
		LabelEnemies = enemy.GetNode<LocalizedLabel>("LabelEnemies").Init("MENU_NEWWORLD_LABEL_ENEMIES");
		OptionButtonEnemySetting = enemy.GetNode<LocalizedOptionButton>("OptionButton").Init();
		Control mode = GetNode<HBoxContainer>("Mode/HBoxContainer");
		LabelMode = mode.GetNode<LocalizedLabel>("LabelMode").Init("MENU_NEWWORLD_LABEL_MODE");
		OptionButtonModeSetting = mode.GetNode<LocalizedOptionButton>("OptionButton").Init();
		Control size = GetNode<HBoxContainer>("Size/HBoxContainer");
		LabelSize = size.GetNode<LocalizedLabel>("LabelSize").Init("MENU_NEWWORLD_LABEL_SIZE");
		OptionButtonSizeSetting = size.GetNode<LocalizedOptionButton>("OptionButton").Init();
		Stars = GetNode<FrontendStars>("Stars").Init();
		PlanetCarousel = GetNode<PlanetCarousel>("PlanetCarousel").Init();

		// These Callables look up the handler by its string name, so renaming OnButtonBackPressed
		// or OnButtonCreatePressed without updating these strings leaves the buttons doing
		// nothing.
		ButtonBack.Connect("pressed", new Callable(this, "OnButtonBackPressed"));
		ButtonCreate.Connect("pressed", new Callable(this, "OnButtonCreatePressed"));

		// Gives the name field a value straight away, so the screen never opens with a blank name.
		OnPressedRandomizeNameButton();

		return this;
	}

	//called by UI when opened
	public override void OnOpen()
	{
		// Create gets the initial focus, so pressing accept right away creates a world with the
		// random name.
		ButtonCreate.GrabFocus();
		PlanetCarousel.OnOpen();
	}
	public override void OnClose()
	{

	}

	public override void Process(float delta)
	{
		PlanetCarousel.Process(delta);
	}

	public override void OnLocalizationChanged()
	{
		LabelTitle.OnLocalizationChanged();
		ButtonBack.OnLocalizationChanged();
		ButtonCreate.OnLocalizationChanged();
		LabelEnemies.OnLocalizationChanged();
		OptionButtonEnemySetting.OnLocalizationChanged();
		// The item indices are positional: 0 and 1 here must match the order of the items in the
		// option button, or the labels will sit on the wrong choices.
		OptionButtonEnemySetting.SetItemText(0, Tr("MENU_NEWWORLD_LABEL_ENEMIES_SOME"));
		OptionButtonEnemySetting.SetItemText(1, Tr("MENU_NEWWORLD_LABEL_ENEMIES_NONE"));
		LabelMode.OnLocalizationChanged();
		OptionButtonModeSetting.OnLocalizationChanged();
		OptionButtonModeSetting.SetItemText(0, Tr("MENU_NEWWORLD_LABEL_MODE_SURVIVAL"));
		OptionButtonModeSetting.SetItemText(1, Tr("MENU_NEWWORLD_LABEL_MODE_CREATIVE"));
		LabelSize.OnLocalizationChanged();
		OptionButtonSizeSetting.OnLocalizationChanged();
		OptionButtonSizeSetting.SetItemText(0, Tr("MENU_NEWWORLD_LABEL_SIZE_NORMAL"));
		OptionButtonSizeSetting.SetItemText(1, Tr("MENU_NEWWORLD_LABEL_SIZE_LARGE"));
		OptionButtonSizeSetting.SetItemText(2, Tr("MENU_NEWWORLD_LABEL_SIZE_MEGA"));
	}

	private void OnPressedRandomizeNameButton()
	{
		LineEditWorldName.Text = GetRandomWorldName();
	}

	private static bool ShouldBlockForDemo => (PlanetCarousel.SpotlightPlanetType.IsDemoBlocked && false);

	private static bool ShouldBlockForComingSoon => PlanetCarousel.SpotlightPlanetType.IsComingSoon;

	/// <summary>
	/// Reads the carousel's current spotlight rather than the argument, and enables Create only
	/// when neither block check holds, e.g. a coming-soon planet disables it.
	/// </summary>
	public static void OnSpotlightPlanetChanged(PlanetType planetType)
	{
		ButtonCreate.SetEnabled(!(ShouldBlockForDemo || ShouldBlockForComingSoon));
	}

	private void OnButtonBackPressed()
	{
		// A null result is treated like an empty list.
		List<SaveData_World> worlds = FileManager.GetWorlds();

		//no worlds, go back to player select menu as there is nothing to select
		if (worlds == null || worlds.Count == 0)
		{
			Game.UI.SetUIPage(PageId.SelectPlayerMenu);
			return;
		}

		//it goes from selectworldmenu to create/edit and back to it
		Game.UI.SetUIPage(PageId.SelectWorldMenu);	// only go back to select world menu
	}

	private void OnButtonCreatePressed()
	{
		if (ShouldBlockForDemo)
		{
			GD.Print("Planet is demo blocked, cannot create world");
			return;
		}
		else if (ShouldBlockForComingSoon)
		{
			GD.Print("Planet is coming soon, cannot create world");
			return;
		}

		string name = LineEditWorldName.Text;
		if (name.Length > 64)
		{
			name = name.Substring(0, 26);
		}

		SaveData_World newWorld = new SaveData_World();
		newWorld.Name = name;
		// The selected item's id is cast directly to the enum, so each item id must equal the
		// numeric value of the setting it stands for.
		newWorld.EnemySetting = (WorldEnemySetting)OptionButtonEnemySetting.GetSelectedId();
		newWorld.Mode = (WorldMode)OptionButtonModeSetting.GetSelectedId();
		
		// The starting planet is recorded by base name and also seeded as the only entry in
		// PlanetsDiscovered.
		newWorld.PlanetTypeBaseName = PlanetCarousel.SpotlightPlanetType.BaseName;	// landing on base name to get things to work
		newWorld.PlanetsDiscovered = new List<string>();
		newWorld.PlanetsDiscovered.Add(newWorld.PlanetTypeBaseName);
		newWorld.Spaceship = new SaveData_Spaceship();
		// Only the header is written here; the page then returns to world selection, where the new
		// world can be chosen.
		FileManager.SaveWorldHeader(newWorld);

		Game.UI.SetUIPage(PageId.SelectWorldMenu);
	}

	private string GetRandomWorldName()
	{
		// Generate a new world name.
		string[] nouns = {
			"Ancient", "Amazing", "Desolate", "Distant", "Echoing", "Enchanted", "Eternal", "Fantastic",
			"Final", "Forgotten", "Hidden", "Infinite", "Inspiring", "Majestic", "Mysterious", "Lost", "Shattered",
			"Silent", "Radiant", "Verdant", "Vibrant", "Whispering"
		};
		string[] verbs = {
			"Domain", "Expanse", "Horizon", "Journey", "Land", "Odyssey", "Orb", "Planet", "Realm", "Saga", "Vista",
			"Wasteland", "World"
		};

		// Godot's integer RandRange includes both ends, hence Length - 1; with 22 nouns and 13
		// verbs there are 286 possible names, e.g. indices 0 and 12 give "Ancient World".
		return nouns[GD.RandRange(0, nouns.Length - 1)] + " " + verbs[GD.RandRange(0, verbs.Length - 1)];
	}
}
