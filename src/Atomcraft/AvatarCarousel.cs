/*
 * Runs a character-select carousel of nine avatars spaced around an ellipse, with the front one
 * under a pulsing spotlight. The settings list, the node list and both indices are static, so the
 * button handlers and SetAvatarSettings change the state that Process reads. Init fills the node
 * list and must run before Process, SpotlightCarouselAvatar or SetAvatarSettings. Each Process
 * call eases every avatar toward its place on the ring, shrinks and darkens it by its angle from
 * the front, and turns the front avatar toward the mouse.
 */
using System.Collections.Generic;

using Godot;

namespace Atomcraft {
  [GlobalClass]
  public partial class AvatarCarousel : Godot.Control {
    TextureRect Spotlight;

    /// <summary>
    /// Entry i is shown by node CarouselAvatar_i. SetAvatarSettings overwrites the spotlight entry
    /// in place.
    /// </summary>
    private static List<AvatarSettings> AvatarSettingsList = new List<AvatarSettings>() {
      new AvatarSettings() {
        HelmetColor = Colors.Red,
        SpacesuitColor = Colors.Red,
        HairColor = Colors.White,
        SkinColor = Colors.White,
        CharacterTypeIndex = CharacterTypeIndex.Human
      },
      new AvatarSettings() {
        HelmetColor = Colors.Orange,
        SpacesuitColor = Colors.Orange,
        HairColor = Colors.White,
        SkinColor = Colors.White,
        CharacterTypeIndex = CharacterTypeIndex.Slug
      },
      new AvatarSettings() {
        HelmetColor = Colors.Yellow,
        SpacesuitColor = Colors.Yellow,
        HairColor = Colors.White,
        SkinColor = Colors.White,
        CharacterTypeIndex = CharacterTypeIndex.Robot
      },
      new AvatarSettings() {
        HelmetColor = Colors.Green,
        SpacesuitColor = Colors.Green,
        HairColor = Colors.White,
        SkinColor = Colors.White,
        CharacterTypeIndex = CharacterTypeIndex.Fire
      },
      new AvatarSettings() {
        HelmetColor = Colors.Blue,
        SpacesuitColor = Colors.Blue,
        HairColor = Colors.White,
        SkinColor = Colors.White,
        CharacterTypeIndex = CharacterTypeIndex.Mushroom
      },
      new AvatarSettings() {
        HelmetColor = Colors.Indigo,
        SpacesuitColor = Colors.Indigo,
        HairColor = Colors.White,
        SkinColor = Colors.White,
        CharacterTypeIndex = CharacterTypeIndex.Snowman
      },
      new AvatarSettings() {
        HelmetColor = Colors.Violet,
        SpacesuitColor = Colors.Violet,
        HairColor = Colors.White,
        SkinColor = Colors.White,
        CharacterTypeIndex = CharacterTypeIndex.Dog
      },
      new AvatarSettings() {
        HelmetColor = Colors.White,
        SpacesuitColor = Colors.White,
        HairColor = Colors.White,
        SkinColor = Colors.White,
        CharacterTypeIndex = CharacterTypeIndex.Bee
      },
      new AvatarSettings() {
        HelmetColor = Colors.Black,
        SpacesuitColor = Colors.Black,
        HairColor = Colors.White,
        SkinColor = Colors.White,
        CharacterTypeIndex = CharacterTypeIndex.Reaper
      }
    };

    private static List<CarouselAvatar> CarouselAvatars;

    private static int SpotlightAvatarIndex = 0;
    /// <summary>
    /// Unbounded counter that steps with SpotlightAvatarIndex and can go negative. Process wraps it
    /// with GetNormalizedAvatarIndex.
    /// </summary>
    private static int AbsoluteAvatarIndex = 0;

    /// <summary>
    /// Must match the nine list entries and nodes CarouselAvatar_0 to CarouselAvatar_8. Nine steps
    /// of 40 degrees in Process make one full turn.
    /// </summary>
    private const int AVATAR_COUNT = 9;

    public CarouselAvatar SpotlightCarouselAvatar =>
        CarouselAvatars[SpotlightAvatarIndex];

    public AvatarSettings SpotlightAvatarSettings =>
        AvatarSettingsList[SpotlightAvatarIndex];

	public AvatarCarousel Init() {
      CarouselAvatars = new List<CarouselAvatar>();

      for (int avatarIndex = 0; avatarIndex < AVATAR_COUNT; avatarIndex++) {
		CarouselAvatar carouselAvatar =
            GetNode<CarouselAvatar>($"CarouselAvatar_{avatarIndex}");
        ActorType actorType = Data.ActorTypes.Get("Avatar");
        carouselAvatar.Init(avatarIndex);
	    Avatar avatar = carouselAvatar.Avatar;
        avatar.Init(actorType);
        avatar.SetHelmetOn(false);
        avatar.SetJetpackMode(JetpackMode.None);
        avatar.UpdateSettings(AvatarSettingsList[avatarIndex]);

	    CarouselAvatars.Add(carouselAvatar);
      }
      Spotlight = GetNode<TextureRect>("Spotlight");
      // Avatar ZIndex is modulate * 100, so the front avatar (100) and its two neighbours (88)
      // sort above the spotlight, and the rest (58 or lower) sort below it.
      Spotlight.ZIndex = 75;

      return this;
	}

    public void ToggleHelmet() {
      SpotlightCarouselAvatar.Avatar.SetHelmetOn(
          !SpotlightCarouselAvatar.Avatar.IsHelmetOn);
    }

    public static void OnButtonCharacterLeftPressed() {
      // Adding AVATAR_COUNT before % keeps the result non-negative: from 0 it gives (0 - 1 + 9) %
      // 9 = 8.
      SpotlightAvatarIndex =
          (SpotlightAvatarIndex - 1 + AVATAR_COUNT) % AVATAR_COUNT;
      AbsoluteAvatarIndex--;
      NewPlayerMenu.UpdateColorButtons(
          AvatarSettingsList[SpotlightAvatarIndex]);
    }

    public static void OnButtonCharacterRightPressed() {
      SpotlightAvatarIndex = (SpotlightAvatarIndex + 1) % AVATAR_COUNT;
      AbsoluteAvatarIndex++;
      NewPlayerMenu.UpdateColorButtons(
          AvatarSettingsList[SpotlightAvatarIndex]);
    }

    public static void AdvanceToSpotlightAvatarIndex(int index) {
      // The loop ends only once the called handler has moved SpotlightAvatarIndex to index.
      while (SpotlightAvatarIndex != index) {
        NewPlayerMenu.OnButtonCharacterRightPressed();
      }
    }

    public static void SetAvatarSettings(AvatarSettings avatarSettings) {
      AvatarSettingsList[SpotlightAvatarIndex] = avatarSettings;
      CarouselAvatars[SpotlightAvatarIndex].Avatar.UpdateSettings(
          avatarSettings);
    }

    /// <summary>
    /// C# % keeps the dividend's sign, so a second wrap is needed: -1 gives (-1 + 9) % 9 = 8.
    /// </summary>
    private static int GetNormalizedAvatarIndex(int absoluteIndex) =>
        ((absoluteIndex % AVATAR_COUNT) + AVATAR_COUNT) % AVATAR_COUNT;

    public void Process(float delta) {
      float normalizedAngle = 40;

      // Offsets 0 to 8 added to AbsoluteAvatarIndex reach each of the nine indices exactly once
      // after wrapping.
      for (int offset = 0; offset < AVATAR_COUNT; offset++) {
        int normalizedAvatarIndex = GetNormalizedAvatarIndex(
            AbsoluteAvatarIndex + offset);
        CarouselAvatar carouselAvatar =
            CarouselAvatars[normalizedAvatarIndex];

        // The angle is measured from the spotlight. With spotlight 0, index 1 gives 40 degrees and
        // index 8 gives 320, the same place as -40.
        float avatarAngle = 
            (normalizedAvatarIndex - SpotlightAvatarIndex) * normalizedAngle;

        // Calculate the offset to center the rotation at the spotlight avatar
        float angleRad =
            Mathf.DegToRad(avatarAngle)
            + Mathf.DegToRad(90); // Shift by a quarter turn

        // The quarter turn puts angle 0 at (0, 50), front and centre, and 40 degrees lands near
        // (-206, 38). The 320 and 50 radii flatten the circle into an ellipse.
        float avatarPosOffsetX = Mathf.Cos(angleRad) * 320;
        float avatarPosOffsetY = Mathf.Sin(angleRad) * 50;
        carouselAvatar.Position = carouselAvatar.Position.Lerp(
            new Vector2(avatarPosOffsetX, avatarPosOffsetY), 0.1f);

        // Scale the avatar sprite based on the angle
        float scale = Mathf.Lerp(0.8f, 1f, Mathf.Cos(Mathf.DegToRad(avatarAngle)));
        // The front avatar gets scale 1 and 40 degrees gives about 0.95. Behind the ring cos goes
        // negative and Lerp extrapolates below 0.8, so 160 degrees gives about 0.61.
        carouselAvatar.Avatar.Scale = Vector2.One * scale;

        // Modulate the avatar sprite based on the angle
        float modulate = 
            Mathf.Lerp(0.5f, 1f, Mathf.Cos(Mathf.DegToRad(avatarAngle)));
        // Brightness is 1 at the front, about 0.88 at 40 degrees and about 0.03 at 160 degrees.
        // Alpha stays 1.
        carouselAvatar.Avatar.Modulate = new Color(
            modulate,
            modulate,
            modulate,
            1f
        );

        // Higher, towards the spotlight avatar
        carouselAvatar.ZIndex = (int) (modulate * 100);
	  }

      // Turn avatar's face and eyes to face mouse
      Vector2 avatarGlobalPos =
          SpotlightCarouselAvatar.Avatar.GetGlobalPosition();
      // Only the eight-way bucket of this direction and the sign of its X are used.
      Vector2 mouseDir =
          (GetViewport().GetMousePosition() - avatarGlobalPos)
          .Normalized();
      EightWayDirection facingDirection = Utils.GetEightWayDirection(mouseDir);
      SpotlightCarouselAvatar.Avatar.SetHeadFacingDirection(facingDirection);
      SpotlightCarouselAvatar.Avatar.SetBodyFacingDirection(
          mouseDir.X < 0 ? LeftOrRight.Left : LeftOrRight.Right);
	  
      // Spotlight blinks with a 4 second period
      float spotlightBlinkMod = 0.75f 
		  + 0.125f * Mathf.Sin(Game.Time * Mathf.Pi * 2 * 0.25f);
      // Alpha swings between 0.625 and 0.875 around 0.75.
      Spotlight.Modulate = new Color(1, 1, 1, spotlightBlinkMod);
    }
  }
}
