/*
 * Lets a player build a new profile from a name, a species, a hair style and four colours, then
 * saves it and moves on to the next front-end page. Init looks up the child controls, stores them
 * in static fields and wires their signals; OnOpen then fills in the colour pickers, the hair icon
 * and a random name. The species and look being edited live in the AvatarCarousel, and each
 * handler updates it with a copy of its spotlight avatar settings. The static species index
 * chooses both the species label and the pool used for random names. Process runs each frame to
 * drive the carousel and the hover tooltips.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft;

public partial class NewPlayerMenu : UIPage {
	public override PageId ID { get; } = PageId.NewPlayerMenu;

	/// <summary>
	/// The controls are static so the static handlers below and UpdateColorButtons can reach them;
	/// they stay null until Init has run, and each later Init replaces them.
	/// </summary>
	static LocalizedLabel 		LabelTitle;
	static LocalizedLabel		LabelEnterName;
	static LocalizedLabel		LabelSpecies;
	static LocalizedLineEdit 	LineEdit;
	static BasicButton			ButtonBack;
	static BasicButton 			ButtonCreate;
	static Godot.Button 		ButtonToggleHelmet;
	static Godot.Button			ButtonHelmet;
	static Godot.Button 		ButtonSpacesuit;
	static Godot.Button 		ButtonHair;
	static Godot.Button			ButtonSkin;
	static Godot.Button			ButtonHairLeft;
	static Godot.Button			ButtonHairRight;
	static Godot.Button			ButtonCharacterLeft;
	static Godot.Button 		ButtonCharacterRight;
	static ColorPickerButton	ColorPickerButtonHelmet;
	static ColorPickerButton	ColorPickerButtonSpacesuit;
	static ColorPickerButton	ColorPickerButtonHair;
	static ColorPickerButton	ColorPickerButtonSkin;
	static TextureButton		TextureButtonRandomizeName;
	static Avatar				Avatar;
	static AvatarCarousel		AvatarCarousel;
	static Tooltip				Tooltip;

	static FrontendStars Stars;

	/// <summary>
	/// Index into HairStyles, kept between 0 and HairStyles.Count - 1 by the wrap-around in the
	/// hair arrow handlers.
	/// </summary>
	int HairId = 0;
	
	/// <summary>
	/// Static, so the chosen species outlasts the page instance; it selects both the species label
	/// key and the name pool.
	/// </summary>
	static CharacterTypeIndex CharacterTypeIndex = CharacterTypeIndex.Human;

	// Localization
	const string LOC_ID_MENU_NEWPLAYER_TITLE = "MENU_NEWPLAYER_TITLE";
	const string LOC_ID_MENU_NEWPLAYER_BUTTON_BACK = "MENU_NEWPLAYER_BUTTON_BACK";
	const string LOC_ID_MENU_NEWPLAYER_BUTTON_CREATE = "MENU_NEWPLAYER_BUTTON_CREATE";
	const string LOC_ID_MENU_NEWPLAYER_ENTER_NAME = "MENU_NEWPLAYER_ENTER_NAME";

// Godot methods ---------------------------------------------------------------------------------------------

	public override UIPage Init() {
		LabelTitle		= GetNode<LocalizedLabel>("LabelTitle").Init(LOC_ID_MENU_NEWPLAYER_TITLE);
		LabelEnterName	= GetNode<LocalizedLabel>("LabelEnterName").Init(LOC_ID_MENU_NEWPLAYER_ENTER_NAME);
		LabelSpecies	= GetNode<LocalizedLabel>("LabelSpecies").Init("");

		// The species label shows a translated description key rather than a localization ID of
		// its own, so it is set here and again whenever the species or language changes.
		LabelSpecies.Text = Tr(CharacterTypeDescriptions[CharacterTypeIndex]);

		LineEdit	                        = GetNode<LocalizedLineEdit>("LineEdit").Init("");
		// Caps typed input at 26 characters.
		LineEdit.MaxLength                  = 26;
		LineEdit.Text                       = "";
		LineEdit.TextChanged               += OnUserChangedPlayerName;

		ButtonBack	= GetNode<BasicButton>("ButtonBack").Init(LOC_ID_MENU_NEWPLAYER_BUTTON_BACK);
		ButtonCreate= GetNode<BasicButton>("ButtonCreate").Init(LOC_ID_MENU_NEWPLAYER_BUTTON_CREATE);

        ButtonToggleHelmet              = GetNode<Godot.Button>("ButtonToggleHelmet");
        ButtonHelmet                    = GetNode<Godot.Button>("ButtonHelmet");
        ButtonSpacesuit                 = GetNode<Godot.Button>("ButtonSpacesuit");
        ButtonHair                      = GetNode<Godot.Button>("ButtonHair");
        ButtonSkin                      = GetNode<Godot.Button>("ButtonSkin");

        // These connections name their handlers by string, so each string must match a method name
        // in this class exactly; renaming a handler without changing its string leaves the button
        // unconnected.
        ButtonToggleHelmet.Connect("pressed", new Callable(this, "OnButtonToggleHelmetPressed"));
        ButtonHelmet.Connect("pressed", new Callable(this, "OnButtonHelmetPressed"));
        ButtonHair.Connect("pressed", new Callable(this, "OnButtonHairPressed"));
        ButtonSkin.Connect("pressed", new Callable(this, "OnButtonSkinPressed"));

        ButtonHairLeft                  = GetNode<Godot.Button>("ButtonHairLeft");
        ButtonHairRight                 = GetNode<Godot.Button>("ButtonHairRight");

        ButtonHairLeft.Connect("pressed", new Callable(this, "OnButtonHairLeftPressed"));
        ButtonHairRight.Connect("pressed", new Callable(this, "OnButtonHairRightPressed"));

        ButtonCharacterLeft     = GetNode<Godot.Button>("ButtonCharacterLeft");
        ButtonCharacterRight    = GetNode<Godot.Button>("ButtonCharacterRight");
        
		ButtonCharacterLeft.Connect("pressed", new Callable(this, "OnButtonCharacterLeftPressed"));
        ButtonCharacterRight.Connect("pressed", new Callable(this, "OnButtonCharacterRightPressed"));

        ColorPickerButtonHelmet = GetNode<ColorPickerButton>("ColorPickerButtonHelmet");
        ColorPickerButtonSpacesuit = GetNode<ColorPickerButton>("ColorPickerButtonSpacesuit");
		ColorPickerButtonHair = GetNode<ColorPickerButton>("ColorPickerButtonHair");
		ColorPickerButtonSkin = GetNode<ColorPickerButton>("ColorPickerButtonSkin");

		// The color_changed signal passes the picked Color to the matching OnSet handler.
		ColorPickerButtonHelmet.Connect("color_changed", new Callable(this, "OnSetHelmetColor"));
		ColorPickerButtonSpacesuit.Connect("color_changed", new Callable(this, "OnSetSpacesuitColor"));
		ColorPickerButtonHair.Connect("color_changed", new Callable(this, "OnSetHairColor"));
		ColorPickerButtonSkin.Connect("color_changed", new Callable(this, "OnSetSkinColor"));

		TextureButtonRandomizeName = GetNode<TextureButton>("TextureButtonRandomizeName");
		TextureButtonRandomizeName.Pressed += OnPressedRandomizeNameButton;

		Stars = GetNode<FrontendStars>("Stars").Init();

		AvatarCarousel = GetNode<AvatarCarousel>("AvatarCarousel").Init();

		Tooltip	= GetNode<Tooltip>("Tooltip").Init();

		ButtonBack.Connect("pressed", new Callable(this, "OnButtonBackPressed"));
		ButtonCreate.Connect("pressed", new Callable(this, "OnButtonCreatePressed"));
		return this;
	}

	/// <summary>
	/// Each opening pushes this page's stored colours and hair style back into the controls, then
	/// picks a fresh name for the current species.
	/// </summary>
	public override void OnOpen() {
		ColorPickerButtonHelmet.Color = HelmetColor;
		ColorPickerButtonSpacesuit.Color = SpacesuitColor;
		ColorPickerButtonHair.Color = HairColor;
		ColorPickerButtonSkin.Color = SkinColor;

		ButtonHair.Icon = HairStyles.GetButtonTexture(HairId);

		// Besides filling in a name, this clears the flag that marks the name as typed by the
		// user, so later species changes go on replacing it.
		OnPressedRandomizeNameButton();

		// Focus lands on Create so the page can be confirmed straight away.
		ButtonCreate.GrabFocus();
	}
	public override void OnClose() {

	}
	public override void Process(float delta){
		AvatarCarousel.Process(delta);

		// The tooltip is hidden first every frame and shown again only while a control is hovered;
		// if more than one check passes, the last Show call sets the text and position.
		Tooltip.Hide();

        if (ButtonToggleHelmet.IsHovered()) {
			Tooltip.Show(
				text: Game.Instance.Tr("TOOLTIP_TOGGLE_HELMET"),
				position: GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET
			);
        }

		if(TextureButtonRandomizeName.IsHovered()){
			Tooltip.Show(
				text: Game.Instance.Tr("TOOLTIP_RANDOM_NAME"),
				position: GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET
			);
		}

        if (ColorPickerButtonHelmet.IsHovered()) {
            Tooltip.Show(
                text: Game.Instance.Tr("TOOLTIP_COLOR_HELMET"),
                position: GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET
            );
        }

        if (ColorPickerButtonSkin.IsHovered()) {
            Tooltip.Show(
                text: Game.Instance.Tr("TOOLTIP_COLOR_SKIN"),
                position: GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET
            );
        }

		if(ColorPickerButtonSpacesuit.IsHovered()){
			Tooltip.Show(
				text: Game.Instance.Tr("TOOLTIP_COLOR_SPACESUIT"),
				position: GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET
			);
		}
	}

	/// <summary>
	/// Helmet visibility is toggled on the carousel, not stored on this page.
	/// </summary>
	void OnButtonToggleHelmetPressed() {
		
		AvatarCarousel.ToggleHelmet();
    }

	void OnButtonHelmetPressed() {

	}

	void OnButtonHairPressed() {

	}

	void OnButtonSkinPressed() {

	}

	/// <summary>
	/// The flag is cleared after the text is set, so a generated name is never counted as one the
	/// user entered.
	/// </summary>
	static void OnPressedRandomizeNameButton() {
        LineEdit.Text = GetRandomPlayerName();
        UserHasChangedPlayerName = false;
    }

	/// <summary>
	/// One name pool per species; GetRandomPlayerName picks the pool from CharacterTypeIndex.
	/// </summary>
	static readonly string[]
		HumanNames = [
			"Ludo",
			"Zara",
			"Kai",
			"Mira",
			"Leo",
			"Eva",
			"Finn",
			"Lia",
			"Jax",
			"Nia",
			"Rex",
			"Tia"
		],
		SlugNames = [
			"Slippy",
			"Gloop",
			"Mucus",
			"Slimey",
			"Globby",
			"Squelch",
			"Drip",
			"Ooze",
			"Blob",
			"Squish"
		],
		RobotNames = [
			"Robo",
			"Zeta",
			"Bolt",
			"Circuit",
			"Gizmo",
			"Byte",
			"Nova",
			"Pixel",
			"Servo"
		],
		FireNames = [
			"Blaze",
			"Ember",
			"Flare",
			"Spark",
			"Inferno",
			"Cinder",
			"Pyro",
			"Ash",
			"Flicker",
			"Scorch"
		],
		MushroomNames = [
			"Shroomy",
			"Fungi",
			"Spore",
			"Cap",
			"Myco",
			"Mossy",
			"Truffle",
			"Button",
			"Gill",
			"Stipe"
		],
		SnowmanNames = [
			"Frosty",
			"Chilly",
			"Icy",
			"Snowy",
			"Glacier",
			"Blizzard",
			"Flurry",
			"Crystal",
			"Hail",
			"Winter"
		],
		DogNames = [
			"Buddy",
			"Max",
			"Bella",
			"Charlie",
			"Lucy",
			"Cooper",
			"Daisy",
			"Molly",
			"Bailey",
			"Sadie"
		],
		BeeNames = [
			"Buzz",
			"Honey",
			"Sting",
			"Pollen",
			"Nectar",
			"Hive",
			"Waggle",
			"Drone",
			"Queen",
			"Worker"
		],
		ReaperNames = [
			"Grim",
			"Shadow",
			"Reap",
			"Soul",
			"Scythe",
			"Dark",
			"Eclipse",
			"Phantom",
			"Wraith",
			"Doom"
		];

	/// <summary>
	/// Draws from the array until the result differs from existingName, so repeated presses give a
	/// new name. For example, with the 12 human names a draw of 25 gives index 25 % 12 = 1, which
	/// is "Zara", unless that is already the text.
	/// </summary>
	static string GetNewRandomName(string[] array, string existingName){
		string name;
		do { name = array[GD.Randi() % array.Length]; }
		while (name == existingName);
		return name;
	}

	/// <summary>
	/// The current text is passed in so the new name differs from it; a species missing from the
	/// switch gets "Ludo".
	/// </summary>
	static string GetRandomPlayerName(){
	 	switch (CharacterTypeIndex) {
            case CharacterTypeIndex.Human:      return GetNewRandomName(HumanNames, LineEdit.Text);
            case CharacterTypeIndex.Slug:       return GetNewRandomName(SlugNames, LineEdit.Text);
            case CharacterTypeIndex.Robot:      return GetNewRandomName(RobotNames, LineEdit.Text);
            case CharacterTypeIndex.Fire:       return GetNewRandomName(FireNames, LineEdit.Text);
            case CharacterTypeIndex.Mushroom:   return GetNewRandomName(MushroomNames, LineEdit.Text);
            case CharacterTypeIndex.Snowman:    return GetNewRandomName(SnowmanNames, LineEdit.Text);
            case CharacterTypeIndex.Dog:        return GetNewRandomName(DogNames, LineEdit.Text);
            case CharacterTypeIndex.Bee:        return GetNewRandomName(BeeNames, LineEdit.Text);
            case CharacterTypeIndex.Reaper:     return GetNewRandomName(ReaperNames, LineEdit.Text);
            default: return "Ludo";
        }
	}

	/// <summary>
	/// Steps back through the hair styles, wrapping from 0 to the last one, HairStyles.Count - 1.
	/// </summary>
	void OnButtonHairLeftPressed() {
		SetHairId(HairId == 0 ? HairStyles.Count - 1 : HairId - 1);
		// The helmet is taken off the spotlight avatar so the new hair is visible.
		AvatarCarousel.SpotlightCarouselAvatar.Avatar.SetHelmetOn(false);
	}

	void OnButtonHairRightPressed() {
		SetHairId(HairId == HairStyles.Count - 1 ? 0 : HairId + 1);
		AvatarCarousel.SpotlightCarouselAvatar.Avatar.SetHelmetOn(false);
	}

	/// <summary>
	/// Keeps three things in step: the field, the hair button icon, and the carousel's spotlight
	/// settings, which get a copy with only HairId replaced.
	/// </summary>
	void SetHairId(int id) {
		HairId = id;
		ButtonHair.Icon = HairStyles.GetButtonTexture(HairId);
		AvatarCarousel.SetAvatarSettings(AvatarCarousel.SpotlightAvatarSettings with { HairId = HairId });
	}

	/// <summary>
	/// Any edit in the line edit marks the name as the user's own, which stops species changes from
	/// replacing it.
	/// </summary>
	void OnUserChangedPlayerName(string newName) {
		UserHasChangedPlayerName = true;
	}

	

	static bool UserHasChangedPlayerName = false;

	static bool IsUnsupportedCharacterType =>
		false;

	/// <summary>
	/// Steps the species index forward or backward with wrap-around, which assumes the enum values
	/// run from 0 up to count - 1. With a count of 9, going back from 0 gives (0 - 1 + 9) % 9 = 8,
	/// and going forward from 8 gives 9 % 9 = 0.
	/// </summary>
	static void IncrementCharacterTypeIndex(bool reverse){
		var charTypeCount = Enum.GetNames(typeof(CharacterTypeIndex)).Length;

		void Iterate() {
			if (reverse) 
				CharacterTypeIndex = (CharacterTypeIndex)(((int)CharacterTypeIndex - 1 + charTypeCount) % charTypeCount);
			else 
				CharacterTypeIndex = (CharacterTypeIndex)(((int)CharacterTypeIndex + 1) % charTypeCount);
		}

		// Steps again for as long as the type it lands on is flagged unsupported.
		do Iterate();
		while (IsUnsupportedCharacterType);

		// A name the user typed is kept; otherwise a new name is drawn from the new species' pool.
		if (!UserHasChangedPlayerName) {
			OnPressedRandomizeNameButton();
		}
	}

	/// <summary>
	/// The index is stepped before the label is updated, so the label describes the new species;
	/// the carousel moves its own spotlight in the same direction.
	/// </summary>
	void OnButtonCharacterLeftPressed() {
		IncrementCharacterTypeIndex(reverse: true);
		AvatarCarousel.OnButtonCharacterLeftPressed();
       	LabelSpecies.Text = Game.Instance.Tr(CharacterTypeDescriptions[CharacterTypeIndex]);
    }

    public static void OnButtonCharacterRightPressed() {
		IncrementCharacterTypeIndex(reverse: false);
		AvatarCarousel.OnButtonCharacterRightPressed();
        LabelSpecies.Text = Game.Instance.Tr(CharacterTypeDescriptions[CharacterTypeIndex]);
    }

	void OnSetHelmetColor(Color color) {
		HelmetColor = color;
		// Only the changed colour is replaced; the rest stays as the avatar the carousel shows has it.
		AvatarCarousel.SetAvatarSettings(AvatarCarousel.SpotlightAvatarSettings with { HelmetColor = HelmetColor });
	}

	void OnSetSpacesuitColor(Color color) {
		SpacesuitColor = color;
		AvatarCarousel.SetAvatarSettings(AvatarCarousel.SpotlightAvatarSettings with { SpacesuitColor = SpacesuitColor });
	}

	void OnSetHairColor(Color color) {
		HairColor = color;
		AvatarCarousel.SetAvatarSettings(AvatarCarousel.SpotlightAvatarSettings with { HairColor = HairColor });
	}

	void OnSetSkinColor(Color color) {
		SkinColor = color;
		AvatarCarousel.SetAvatarSettings(AvatarCarousel.SpotlightAvatarSettings with { SkinColor = SkinColor });
	}

	/// <summary>
	/// Copies the four colours from the given settings into the pickers only; this page's colour
	/// fields and the carousel are left as they are.
	/// </summary>
	public static void UpdateColorButtons(AvatarSettings avatarSettings) {
		ColorPickerButtonHelmet.Color = avatarSettings.HelmetColor;
		ColorPickerButtonSpacesuit.Color = avatarSettings.SpacesuitColor;
		ColorPickerButtonHair.Color = avatarSettings.HairColor;
		ColorPickerButtonSkin.Color = avatarSettings.SkinColor;
	}

	private string PlayerName = "";
	/// <summary>
	/// Starting colours shown in the pickers on open; each picker change updates its field.
	/// </summary>
	private Color HelmetColor = new Color("ff0000");
	private Color SpacesuitColor = new Color("ea0000");
	private Color HairColor = new Color("d3fdff");
	private Color SkinColor = new Color("ffdfdf");

	/// <summary>
	/// Maps each species to the translation key of the description shown in LabelSpecies; a species
	/// with no entry here would throw on lookup.
	/// </summary>
	static Dictionary<CharacterTypeIndex, string> CharacterTypeDescriptions = new() {
		{ CharacterTypeIndex.Human, 		"SPECIES_HUMAN" },
		{ CharacterTypeIndex.Slug, 			"SPECIES_SLUG" },
		{ CharacterTypeIndex.Robot, 		"SPECIES_ROBOT" },
		{ CharacterTypeIndex.Fire, 			"SPECIES_FIRE" },
		{ CharacterTypeIndex.Mushroom, 		"SPECIES_MUSHROOM" },
		{ CharacterTypeIndex.Snowman, 		"SPECIES_SNOWMAN" },
		{ CharacterTypeIndex.Dog, 			"SPECIES_DOG" },
		{ CharacterTypeIndex.Bee, 			"SPECIES_BEE" },
		{ CharacterTypeIndex.Reaper, 		"SPECIES_REAPER" }
	};

    public override void OnLocalizationChanged(){
		LabelTitle.OnLocalizationChanged();
		LabelEnterName.OnLocalizationChanged();
		LabelSpecies.OnLocalizationChanged();
		// Set after the label's own refresh so the species description is the text left showing in
		// the new language.
		LabelSpecies.Text = Tr(CharacterTypeDescriptions[CharacterTypeIndex]);

		ButtonBack.OnLocalizationChanged();
		ButtonCreate.OnLocalizationChanged();
		Tooltip.OnLocalizationChanged();
    }

	/// <summary>
	/// Goes back to the profile list when profiles exist, and to the main menu when the list is
	/// empty or null.
	/// </summary>
	void OnButtonBackPressed() {
		List<SaveData_Profile> profiles = FileManager.GetProfiles();
		if (profiles == null || profiles.Count == 0) {
			Game.UI.SetUIPage(PageId.MainMenu);
			return;
		}
		Game.UI.SetUIPage(PageId.SelectPlayerMenu);
	}

	void OnButtonCreatePressed() {
		// An empty name does nothing and leaves the page open.
		if (LineEdit.Text == "")
			return;

		string name = LineEdit.Text;
		if (name.Length > 64)
			name = name[..26];

		// The profile takes the spotlight avatar's settings as they stand, so the species, hair
		// and colours saved are those shown in the carousel.
		var profile = new SaveData_Profile() {
			PlayerName = name,
			AvatarSettings = AvatarCarousel.SpotlightAvatarSettings
		};
		FileManager.SaveProfile(profile);

		// The list is read again after saving, so its count includes the new profile.
		List<SaveData_Profile> profiles = FileManager.GetProfiles();
		// A null list is reported as an error and sends the player to the main menu.
		if (profiles == null) {
			GD.PrintErr("Failed to load profiles after creating a new one.");
			Game.UI.SetUIPage(PageId.MainMenu);
			return;
		}

		// When this is the only profile, it is loaded at once and the flow goes on as a picked
		// profile's does: joining to the join page, hosting to world selection, and single player
		// to world creation when no worlds exist, and world selection otherwise.
		if (profiles.Count == 1) {
			Game.LoadLocalProfile(profile);
			if (UI.FrontEndFlow == FrontEndFlow.MultiplayerJoinGame) {
				Game.UI.SetUIPage(PageId.JoinGameMenu);
				return;
			}
			if (UI.FrontEndFlow == FrontEndFlow.MultiplayerHostAndPlay) {
				Game.UI.SetUIPage(PageId.SelectWorldMenu);
				return;
			}
			List<SaveData_World> worlds = FileManager.GetWorlds();
			if (worlds == null || worlds.Count == 0) {
				Game.UI.SetUIPage(PageId.NewWorldMenu);
				return;
			}
			Game.UI.SetUIPage(PageId.SelectWorldMenu);
			return;
		}

		// With more than one profile, the player picks one on the selection page.
		Game.UI.SetUIPage(PageId.SelectPlayerMenu);
		return;
	}
}
