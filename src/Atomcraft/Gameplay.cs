/*
 * Runs the in-game HUD page and draws the world's pixel layers. Init binds the HUD children,
 * tooltips and UI windows to properties, most of them static, so other code reaches them through
 * the class; ResizeDisplayTextures then allocates the byte buffers and textures for the terrain,
 * foreground, heat and light-and-fog layers. Each frame Process refreshes tooltips, ticks the HUD
 * children and clears the buffers. It then calls UpdateWindowFields, UpdateTerrain,
 * UpdateLightmap, UpdateSpotlight, UpdateFlashlight and UpdateHeatwave in that order:
 * UpdateTerrain draws over and uploads the pixels UpdateWindowFields wrote, and UpdateLightmap
 * consumes the fog and light sources it collected. SetCurrentWindowId shows the window with the
 * matching ID, hides the rest and pauses the offline server for the feedback and help windows.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Godot;

namespace Atomcraft;

public partial class Gameplay : UIPage
{
	public override PageId ID { get; }
	/// <summary>
	/// Set by the first Init call; a second Gameplay that runs Init leaves this pointing at the
	/// first.
	/// </summary>
	public static Gameplay Instance { get; private set; }
	public HubWindow HubWindow { get; private set; }
	public NPCWindow NpcWindow { get; private set; }
	public static SelectMaterialWindow SelectMaterialWindow { get; private set; }
	public static SelectHeatingElementTemperatureWindow SelectHeatingElementTemperatureWindow { get; private set; }
	public static SelectCoolingElementTemperatureWindow SelectCoolingElementTemperatureWindow { get; private set; }
	public TutorialGoal TutorialGoal { get; private set; }
	public static AirHUD AirHUD { get; private set; }
	public static HealthHUD HealthHUD { get; private set; }
	public static PinnedReactions PinnedReactions { get; private set; }
	public static ElectricityHUD ElectricityHUD { get; private set; }
	public static PowerGridHUD PowerGridHUD { get; private set; }
	public static RadiationHUD RadiationHUD { get; private set; }
	public static TemperatureHUD TemperatureHUD { get; private set; }
	public static TimeOfDayHUD TimeOfDayHUD { get; private set; }
	public static AltitudeHUD AltitudeHUD { get; private set; }
	public static WeightHUD WeightHUD { get; private set; }
	public static ToolStateHUD ToolStateHUD { get; private set; }
	public static Version Version { get; private set; }
	public Banner Banner { get; private set; }
	public Eventlog Eventlog { get; private set; }
	private static TextureButton TextureButtonHelp;
	private static TextureButton TextureButtonFeedback;
	public static RocketCounterHUD RocketCounterHUD { get; private set; }
	public static RocketCounterHUD NukeCounterHUD { get; private set; }
	private static Dimmer Dimmer;
	private static TextureRect Backing;
	private static TextureRect ToolbarBacking;
	public DiscoveryAnnouncement DiscoveryAnnouncement { get; private set; }
	public HoveredMaterialHint HoveredMaterialHint { get; private set; }
	private static InteractSigil InteractSigil;
	public static SpecialNote SpecialNote { get; private set; }
	public static SavingGameMessage SavingGameMessage { get; private set; }
	private static HeatWarning HeatWarning;
	private static WeightWarning WeightWarning;
	private static CompassArrow CompassArrow;
	private static PickupLog CornerPickupLog;
	private static PickupLog PickupLog;

	/// <summary>
	/// Starts the fade straight away rather than storing a duration; Dimmer is assigned in Init, so
	/// calling this earlier throws a NullReferenceException.
	/// </summary>
	public static void SetFadeInDuration(float duration)
	{
		Dimmer.FadeIn(duration);
	}

	public static void SetFadeOutDuration(float duration)
	{
		Dimmer.FadeOut(duration);
	}

	/// <summary>
	/// Picks the log that matches the device setting: the centre log for Normal and any
	/// unrecognised value, the corner log for Side, and null for DoNotShow so that the
	/// null-conditional calls below drop the message.
	/// </summary>
	private static PickupLog LogInstance
	{
		get
		{
			switch (Game.DeviceSettings.PickupLogDisplaySetting)
			{
				case PickupLogSetting.Normal:
					return PickupLog;
				case PickupLogSetting.Side:
					return CornerPickupLog;
				case PickupLogSetting.DoNotShow:
					return null;
				default:
					return PickupLog;
			}
		}
	}

	/// <summary>
	/// Forwards to whichever log LogInstance picks; with DoNotShow nothing is displayed and nothing
	/// is stored here.
	/// </summary>
	public static void DisplayPlayerGrabResult(PlayerGrabResult playerGrabResult, PickupLogTarget target)
	{
		LogInstance?.DisplayPlayerGrabResult(playerGrabResult, target);
	}

	public static void AddOrUpdatePickupLogMessage(string identity, int amount, Color color)
	{
		LogInstance?.AddOrUpdateLogMessage(identity, amount, color);
	}

	/// <summary>
	/// Uses the overload without an amount, so the entry carries only the identity text and colour.
	/// </summary>
	public static void DisplayPlayerResponse(string identity, Color color)
	{
		LogInstance?.AddOrUpdateLogMessage(identity, color);
	}

	public static Tooltip Tooltip { get; private set; }
	public static UpgradeTooltip UpgradeTooltip { get; private set; }
	public static WorldmapSpaceshipTooltip WorldmapSpaceshipTooltip { get; private set; }
	public static HelpGuideTooltip HelpGuideTooltip { get; private set; }
	public static ToggleableTools ToggleableTools { get; private set; }
	public static UIStatusEffects UIStatusEffects { get; private set; }
	public static AchievementPopUp AchievementPopUp { get; private set; }

	/// <summary>
	/// Shared by every caller through the static property; the per-pixel vision branches in
	/// UpdateWindowFields read it once per frame.
	/// </summary>
	public static VisionMode CurrentVisionMode { get; private set; } = VisionMode.Normal;

	/// <summary>
	/// True when the cursor is over the toolbar, its backing textures, the tool-belt scroll buttons
	/// or a toggleable tool icon. The mouse position is read through Backing in global coordinates,
	/// so the rectangles compared must be global rects as well.
	/// </summary>
	public static bool MouseIsOverHUD
	{
		get
		{
			Vector2 mousePos = Backing.GetGlobalMousePosition();
			if (ToolbarHUD.IsHovered()) return true;
			if (Backing.GetGlobalRect().HasPoint(mousePos)) return true;
			if (ToolbarBacking.GetGlobalRect().HasPoint(mousePos)) return true;
			// The up and down buttons only count when the ToolBelt upgrade is owned; without it
			// they are ignored even if the cursor is over them.
			if (Utils.HasUpgrade("ToolBelt") && (ToolbarHUD.TextureButtonUp.GetGlobalRect().HasPoint(mousePos) ||
				ToolbarHUD.TextureButtonDown.GetGlobalRect().HasPoint(mousePos))) return true;
			if (Atomcraft.ToggleableTools.IsAnyToolIconHovered()) return true;
			return false;
		}
	}

	/// <summary>
	/// Only flips between Normal and HeatVision; from Hardness or any other mode it changes
	/// nothing, so SetVisionMode is the way out of those.
	/// </summary>
	public static void ToggleVisionMode()
	{
		switch (CurrentVisionMode)
		{
			case VisionMode.Normal:
				CurrentVisionMode = VisionMode.HeatVision;
				break;
			case VisionMode.HeatVision:
				CurrentVisionMode = VisionMode.Normal;
				break;
		}
	}

	public static void SetVisionMode(VisionMode mode)
	{
		CurrentVisionMode = mode;
	}

	/// <summary>
	/// Every 4096 tracked-material pixels that UpdateWindowFields visits, one sparkle star is
	/// spawned; the counter carries over between frames instead of resetting.
	/// </summary>
	private const int PIXELS_UNTIL_NEXT_SPARKLING_STAR = 4096;
	private int PixelsUntilNextSparklingStar = PIXELS_UNTIL_NEXT_SPARKLING_STAR;

	/// <summary>
	/// Runs every frame from Process. The laser charge bar is shown and refreshed only while the
	/// current tool's name is exactly "Laser", and the cursor icon always takes the tool's upgraded
	/// toolbar icon.
	/// </summary>
	public static void RefreshCursorModeIcon()
	{
		Icon_LaserBar.Visible = ToolbarHUD.CurrentToolType.Name == "Laser";
		if (Icon_LaserBar.Visible) RefreshIconLaserBar();
		ToolType tool = ToolbarHUD.CurrentToolType;
		Icon_CursorMode.Texture = tool.GetUpgradedToolbarIcon();
	}

	public static void RefreshIconLaserBar()
	{
		// The animation name is the bar level for the current charge fraction turned into a number
		// string, and the tint follows the laser strength chosen in InputManager.
		Icon_LaserBar.Play(Strings.GetNumberString(Laser.GetBarAnimLevel(Simulation.ElectricityChargeFrac)));
		Icon_LaserBar.Modulate = Laser.GetColor(InputManager.LaserStrength);
	}

	public static void SetCursorHoveredMaterial(short materialTypeId)
	{
		// Ids that map to no material leave the cursor pixel black.
		HoveredPixel.Modulate = Utils.ToMaterial(materialTypeId)?.Color ?? Colors.Black;
	}

	/// <summary>
	/// RGBA bytes per window tile: red carries light, green carries fog, blue and alpha stay 0 (see
	/// RefreshShaderParameters).
	/// </summary>
	private static byte[] LightAndFogData;
	private static Image LightAndFogImage;
	private static ImageTexture LightAndFogTexture;
	private static Sprite2D Shadowmap;
	private static ShaderMaterial ShadowmapMaterial;

	/// <summary>
	/// The window size in world units at 8 per tile, the same cell size SubtractOffsetWithinCell
	/// snaps to; RefreshShaderParameters scales it by zoom before handing it to the shader.
	/// </summary>
	private static Vector2 LightmapSize;

	private static TextureRect HoveredPixel;
	private static TextureRect Icon_CursorMode;
	private static AnimatedSprite2D Icon_LaserBar;
	public static Sprite2D Pixels { get; private set; }
	/// <summary>
	/// Row-major RGBA bytes, one group of four per window tile, with the window width as the row
	/// stride.
	/// </summary>
	private static byte[] PixelsData;
	private static Image PixelsImage;
	private static int PixelsImageWidth;
	private static int PixelsImageHeight;
	private static ImageTexture PixelsTexture;
	private static ShaderMaterial PixelsMaterial;
	public static Sprite2D Foreground { get; private set; }
	/// <summary>
	/// Read from the sprite each time, so it follows whatever texture ResizeDisplayTextures last
	/// assigned.
	/// </summary>
	private static ImageTexture ForegroundTexture { get { return Foreground.Texture as ImageTexture; } }
	private static byte[] ForegroundData;
	private static Image ForegroundImage;
	public static Sprite2D Heatwave { get; private set; }
	private static ImageTexture HeatwaveTexture { get { return Heatwave.Texture as ImageTexture; } }
	private static byte[] HeatwaveData;
	private static Image HeatwaveImage;
	public static ShaderMaterial HeatwaveMaterial;
	/// <summary>
	/// Only the X component of the follow camera's zoom is used, so zoom is treated as uniform.
	/// </summary>
	private static float ZoomFactor { get { return Client.FollowCam.Zoom.X; } }

	/// <summary>
	/// Stored at the start of Process; HandToolHighlight takes its render origin from WindowRect
	/// rather than from the window passed to it.
	/// </summary>
	private static RectInt WindowRect;
	private static Vector2 WindowOrigin;
	/// <summary>
	/// Written by UpdateWindowFields only when it computes the lightmap and read by UpdateLightmap
	/// later in the same frame; in the editor it keeps the last bag it was given.
	/// </summary>
	private ConcurrentBag<(int x, int y, float[,] mask)> PendingLightSources;
	/// <summary>
	/// AddFlashDuration fills both values and UpdateSpotlight counts RemainingFlashDuration down by
	/// the frame delta.
	/// </summary>
	private static float MaxFlashDuration;
	private static float RemainingFlashDuration;

	/// <summary>
	/// Scales the raw heat value into the gradient's 0 to 1 range; for example, a heat of 2000
	/// samples at 0.5 and 4000 at 1.0.
	/// </summary>
	private const float MAX_VIS_HEAT = 0.00025f;
	/// <summary>
	/// The color drawn to the screen when in hardness vision mode and the material has no hardness value.
	/// </summary>
	static readonly Color HARDNESS_VISION_BG_COLOR = new Color(0, 0, 0, 0.15f);

	public static void ToggleHUD()
	{
		// Hides or shows the whole page, and with it every HUD child under this node.
		Instance.Visible = !Instance.Visible;
	}

	/// <summary>
	/// Returns this when the page is ready and null when an instance already exists. Shadowmap,
	/// Pixels, Foreground and Heatwave must all be fetched before ResizeDisplayTextures runs at the
	/// end, because it assigns textures to those sprites and reads their shader materials.
	/// </summary>
	public override UIPage Init()
	{
		if (Instance != null)
		{
			GD.PrintErr("Gameplay instance already exists!");
			return null;
		}
		Instance = this;

		AirHUD = GetNode<AirHUD>("AirHUD").Init();
		HealthHUD = GetNode<HealthHUD>("HealthHUD").Init();
		PinnedReactions = GetNode<PinnedReactions>("PinnedReactions").Init();
		ElectricityHUD = GetNode<ElectricityHUD>("ElectricityHUD").Init();
		PowerGridHUD = GetNode<PowerGridHUD>("PowerGridHUD").Init();
		RadiationHUD = GetNode<RadiationHUD>("RadiationHUD").Init();
		TemperatureHUD = GetNode<TemperatureHUD>("TemperatureHUD").Init();
		TimeOfDayHUD = GetNode<TimeOfDayHUD>("TimeOfDayHUD").Init();
		AltitudeHUD = GetNode<AltitudeHUD>("AltitudeHUD").Init();
		WeightHUD = GetNode<WeightHUD>("WeightHUD").Init();
		ToolStateHUD = GetNode<ToolStateHUD>("ToolStateHUD").Init();
		TextureButtonHelp = GetNode<TextureButton>("TextureButtonHelp");
		TextureButtonFeedback = GetNode<TextureButton>("TextureButtonFeedback");
		Version = GetNode<Version>("Version").Init();
		AchievementPopUp = GetNode<AchievementPopUp>("AchievementPopUp").Init();
		Banner = GetNode<Banner>("Banner").Init();
		Eventlog = GetNode<Eventlog>("Eventlog").Init();
		HeatWarning = GetNode<HeatWarning>("HeatWarning").Init();
		WeightWarning = GetNode<WeightWarning>("WeightWarning").Init();
		CompassArrow = GetNode<CompassArrow>("CompassArrow").Init();
		PickupLog = GetNode<PickupLog>("PickupLog").Init(true);
		CornerPickupLog = GetNode<PickupLog>("CornerPickupLog").Init(false);
		Dimmer = GetNode<Dimmer>("Dimmer").Init();
		DiscoveryAnnouncement = GetNode<DiscoveryAnnouncement>("DiscoveryAnnouncement").Init();
		HoveredMaterialHint = GetNode<HoveredMaterialHint>("HoveredMaterialHint").Init();
		SpecialNote = GetNode<SpecialNote>("SpecialNote").Init();
		SavingGameMessage = GetNode<SavingGameMessage>("SavingGameMessage").Init();
		Icon_CursorMode = GetNode<TextureRect>("Icon_CursorMode");
		HoveredPixel = GetNode<TextureRect>("HoveredPixel");
		Icon_LaserBar = GetNode<AnimatedSprite2D>("Icon_LaserBar");
		Backing = GetNode<TextureRect>("Backing");
		ToolbarBacking = GetNode<TextureRect>("ToolbarBacking");
		InteractSigil = GetNode<InteractSigil>("InteractSigil").Init();
		Tooltip = GetNode<Tooltip>("Tooltip").Init();
		UpgradeTooltip = GetNode<UpgradeTooltip>("UpgradeTooltip").Init();
		WorldmapSpaceshipTooltip = GetNode<WorldmapSpaceshipTooltip>("WorldmapSpaceshipTooltip").Init();
		HelpGuideTooltip = GetNode<HelpGuideTooltip>("HelpGuideTooltip").Init();
		ToggleableTools = GetNode<ToggleableTools>("ToggleableTools").Init();
		UIStatusEffects = GetNode<UIStatusEffects>("StatusEffects").Init();
		RocketCounterHUD = GetNode<RocketCounterHUD>("RocketCounterHUD").Init();
		NukeCounterHUD = GetNode<RocketCounterHUD>("NukeCounterHUD").Init();

		Shadowmap = GetNode<Sprite2D>("/root/Game/World/Shadowmap");
		// AddUIWindows calls Init on these nodes and registers them in Windows; the GetNode calls
		// that follow only keep typed references to nodes that are already initialised.
		AddUIWindows(new []
		{
			"HubWindow", "FeedbackWindow", "FeedbackPopUp", "HelpGuideSystem", "NpcWindow", "WelcomeWindow",
			"SelectMaterialWindow", "SelectHeatingElementTemperatureWindow", "SelectCoolingElementTemperatureWindow"
		});
		HubWindow = GetNode<HubWindow>("HubWindow");
		NpcWindow = GetNode<NPCWindow>("NpcWindow");
		SelectMaterialWindow = GetNode<SelectMaterialWindow>("SelectMaterialWindow");
		SelectHeatingElementTemperatureWindow = GetNode<SelectHeatingElementTemperatureWindow>("SelectHeatingElementTemperatureWindow");
		SelectCoolingElementTemperatureWindow = GetNode<SelectCoolingElementTemperatureWindow>("SelectCoolingElementTemperatureWindow");
		TutorialGoal = GetNode<TutorialGoal>("TutorialGoal").Init();
		Pixels = GetNode<Sprite2D>("/root/Game/World/Pixels");
		Foreground = GetNode<Sprite2D>("/root/Game/World/Foreground");
		Heatwave = GetNode<Sprite2D>("/root/Game/World/Heatwave");

		// Handlers are attached after both buttons are fetched; each handler opens its window
		// through SetCurrentWindowId.
		TextureButtonHelp.Pressed += OnTextureButtonHelpPressed;
		TextureButtonFeedback.Pressed += OnTextureButtonFeedbackPressed;

		// Sizes every display buffer to the avatar's simulation area, which the per-frame code
		// indexes by window width and height.
		ResizeDisplayTextures(Simulation.AvatarSimulationArea);
		return this;
	}

	private void OnTextureButtonHelpPressed()
	{
		SetCurrentWindowId(WindowId.HelpGuideSystem);
		// Gives up keyboard focus once the window has been opened, so the button does not keep
		// focus behind the window.
		TextureButtonHelp.ReleaseFocus();
	}

	private void OnTextureButtonFeedbackPressed()
	{
		SetCurrentWindowId(WindowId.FeedbackWindow);
		TextureButtonFeedback.ReleaseFocus();
	}

	/// <summary>
	/// Allocates an RGBA byte buffer of width × height × 4 for each of the pixel, foreground, heat
	/// and light-and-fog layers, plus one byte per tile for the fog and light fields. For example,
	/// a 320 × 180 area gives 230400 bytes per RGBA buffer and 57600 per field. Every Image is
	/// created from its own zeroed array, not from the buffer it is later refreshed from, and each
	/// frame SetData copies the buffer in.
	/// </summary>
	public static void ResizeDisplayTextures(SimulationArea simArea)
	{
		var size = new Vector2I(simArea.GetWidth(), simArea.GetHeight());

		// Pixels.
		PixelsData = new byte[size.X * size.Y * 4];
		PixelsImage = Image.CreateFromData(size.X, size.Y, false, Image.Format.Rgba8, new byte[size.X * size.Y * 4]);
		PixelsImageWidth = PixelsImage.GetWidth();
		PixelsImageHeight = PixelsImage.GetHeight();
		Pixels.Texture = ImageTexture.CreateFromImage(PixelsImage);
		PixelsTexture = Pixels.Texture as ImageTexture;
		PixelsMaterial = Pixels.Material as ShaderMaterial;
		// The pixel shader reads the terrain colours through its diffuse parameter, so this
		// binding must be renewed whenever the texture is replaced.
		PixelsMaterial.SetShaderParameter("diffuse", PixelsTexture);

		// Foreground.
		ForegroundData = new byte[size.X * size.Y * 4];
		ForegroundImage = Image.CreateFromData(size.X, size.Y, false, Image.Format.Rgba8, new byte[size.X * size.Y * 4]);
		Foreground.Texture = ImageTexture.CreateFromImage(ForegroundImage);

		// * Heatwave.
		Image heatwaveImage = Image.CreateFromData(size.X, size.Y, false, Image.Format.Rgba8,
			new byte[size.X * size.Y * 4]);
		// The heatwave sprite starts with a white texture; UpdateHeatwave later refreshes that
		// same sprite texture from HeatwaveImage.
		heatwaveImage.Fill(Colors.White);
		Heatwave.Texture = ImageTexture.CreateFromImage(heatwaveImage);
		HeatwaveData = new byte[size.X * size.Y * 4];
		HeatwaveImage = Image.CreateFromData(size.X, size.Y, false, Image.Format.Rgba8,
			new byte[size.X * size.Y * 4]);
		// heatTex is built from the zeroed HeatwaveImage and bound as heat_texture, separate from
		// the sprite texture bound as data_texture each frame.
		ImageTexture heatTex = ImageTexture.CreateFromImage(HeatwaveImage);
		HeatwaveMaterial = Heatwave.Material as ShaderMaterial;
		HeatwaveMaterial.SetShaderParameter("heat_texture", heatTex);

		// Shadow.
		LightmapSize = new Vector2(size.X, size.Y) * 8;
		LightAndFogData = new byte[size.X * size.Y * 4];
		LightAndFogImage = Image.CreateFromData(size.X, size.Y, false, Image.Format.Rgba8, new byte[size.X * size.Y * 4]);
		LightAndFogTexture = ImageTexture.CreateFromImage(LightAndFogImage);
		Shadowmap.Texture = LightAndFogTexture;
		ShadowmapMaterial = Shadowmap.Material as ShaderMaterial;
		ShadowmapMaterial.SetShaderParameter("light_and_fog_map", LightAndFogTexture);
		// One byte per tile. UpdateWindowFields writes fog as 0 or 255 and ComputeShadowInPlace
		// turns that into a fade; the light field holds brightness from 0 to 255.
		FogOfWarField = new byte[size.X * size.Y];
		LightmapField = new byte[size.X * size.Y];
	}

	/// <summary>
	/// Initialises each named window and registers it in Windows; a window whose Init returns null
	/// is logged and left out of Windows, so SetCurrentWindowId can never open it.
	/// </summary>
	private void AddUIWindows(string[] nodeNames)
	{
		for (int w = 0; w < nodeNames.Length; w++)
		{
			UIWindow win = GetNode<UIWindow>(nodeNames[w]).Init();
			if (win != null)
			{
				// Every window starts hidden, as the scene holds them, until SetCurrentWindowId opens it.
				win.Visible = false;
				Windows.Add(win);
			}
			else
			{
				GD.PrintErr("UI: Could not find gameplay UI window " + nodeNames[w]);
			}
		}
	}

	/// <summary>
	/// List order matters: CurrentWindow returns the first visible entry.
	/// </summary>
	public static List<UIWindow> Windows { get; private set; } = new();
	public static WindowId CurrentWindowId { get; private set; } = WindowId.None;

	/// <summary>
	/// Returns the first visible window in registration order, or null when none is visible. It is
	/// found from visibility, not from CurrentWindowId.
	/// </summary>
	public static UIWindow CurrentWindow
	{
		get
		{
			for (int w = 0; w < Windows.Count; w++)
			{
				UIWindow win = Windows[w];
				if (win.Visible) return win;
			}
			return null;
		}
	}

	/// <summary>
	/// Any visible registered window counts, whatever CurrentWindowId holds.
	/// </summary>
	public static bool WindowIsOpen
	{
		get
		{
			for (int w = 0; w < Windows.Count; w++)
			{
				UIWindow win = Windows[w];
				if (win.Visible) return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Calls OnOpen and shows every window whose ID matches, even one that is already visible;
	/// every other visible window gets OnClose and is hidden. Passing WindowId.None therefore
	/// closes them all.
	/// </summary>
	public static void SetCurrentWindowId(WindowId windowId)
	{
		CurrentWindowId = windowId;
		for (int w = 0; w < Windows.Count; w++)
		{
			UIWindow win = Windows[w];
			if (win.ID == windowId)
			{
				win.OnOpen();
				win.Visible = true;
			}
			else if (win.Visible)
			{
				win.OnClose();
				win.Visible = false;
			}
		}
		// Only the feedback window, the feedback pop-up and the help guide pause the world.
		// Opening any other window while offline, such as HubWindow, calls SetPaused(false) and so
		// resumes a paused world.
		bool pauseWorld = CurrentWindowId == WindowId.FeedbackWindow || CurrentWindowId == WindowId.FeedbackPopUp || CurrentWindowId == WindowId.HelpGuideSystem;
		// Online sessions are never paused from here.
		if (!Game.IsOnline) Game.Server.SetPaused(WindowIsOpen && pauseWorld);
	}

	public void OnPressedDiscovered()
	{
		// Toggles between the encyclopedia and gameplay pages.
		Game.UI.SetUIPage(UI.CurrentPageId == PageId.Encyclopedia ? PageId.Gameplay : PageId.Encyclopedia);
	}

	/// <summary>
	/// In the help guide, a first close shuts only the inner help screen; the whole help window is
	/// closed only when CloseHelpScreen reports that no screen was open. Any other open window is
	/// closed at once, and with no window open nothing happens.
	/// </summary>
	public static void CloseCurrentWindow()
	{
		if (CurrentWindowId == WindowId.HelpGuideSystem)
		{
			if (!HelpGuideSystem.CloseHelpScreen())
			{
				GD.Print("Gameplay: No help screen was open, closing help guide system window.");
				SetCurrentWindowId(WindowId.None);
				return;
			}
			else
			{
				GD.Print("Gameplay: Closed the active help screen.");
			}
		}
		else if (CurrentWindowId != WindowId.None)
		{
			SetCurrentWindowId(WindowId.None);
		}
	}

	public static void OpenHubWindowToTab(HubTab tab)
	{
		// The hub window is opened first so that its OnOpen runs before the tab is selected.
		SetCurrentWindowId(WindowId.HubWindow);
		Instance.HubWindow.OpenToTab(tab);
	}

	/// <summary>
	/// Normally the window is built around the avatar's tile and the avatar's position is the
	/// origin; when that window would pass the world edge, both come from the follow camera
	/// instead.
	/// </summary>
	public static (RectInt, Vector2) GetWindowRectAndOriginForRenderingWorld()
	{
		if (!Utils.IsWindowRectBeyondEdge(Avatars.LocalAvatar.TilePos))
		{
			return (Utils.GetWindowRect(Avatars.LocalAvatar.TilePos), Avatars.LocalAvatar.GlobalPosition);
		}
		else
		{
			var tempPos = Utils.GlobalToTileposI(Client.FollowCam.GlobalPosition);
			return (Utils.GetWindowRect(tempPos), Client.FollowCam.GlobalPosition);
		}
	}

	/// <summary>
	/// RGBA bytes for the hand and blender highlights; the semitransparent pair with alpha 128
	/// marks empty tiles and the opaque pair marks pickupable ones.
	/// </summary>
	static readonly byte[] SemitransparentYellowBytes = new byte[] {255, 255, 0, 128};
	static readonly byte[] SemitransparentCyanBytes = new byte[] {0, 255, 255, 128};
	static readonly byte[] YellowBytes = new byte[] {255, 255, 0, 255};
	static readonly byte[] CyanBytes = new byte[] {0, 255, 255, 255};

	/// <summary>
	/// The highlight is hidden when there is no living local avatar, when a window is open, in the
	/// editor, or when the cursor is over the HUD, an interactable or a hovered control.
	/// </summary>
	private bool ShouldShowToolHighlightOnPixels()
	{
		Avatar avatar = Avatars.LocalAvatar;
		if (avatar == null) return false;
		if (avatar.IsDead) return false;
		if (CurrentWindowId != WindowId.None) return false;
		if (Game.IsInEditor) return false;
		if (MouseIsOverHUD) return false;
		if (InputManager.IsHoveringInteractable()) return false;
		if (HoverSystem.CurrentHoveredControl != null) return false;
		return true;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private Color ReadFromPixelsData(int stride, int renderX, int renderY)
	{
		// Byte offset of tile (renderX, renderY) with four bytes per tile; for example, a stride
		// of 320 and tile (10, 2) give (2 × 320 + 10) × 4 = 2600.
		var index = (renderY * stride + renderX) * 4;
		byte r = PixelsData[index], g = PixelsData[index + 1], b = PixelsData[index + 2], a = PixelsData[index + 3];
		return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private void WriteToPixelsData(int stride, int renderX, int renderY, Color color)
	{
		var index = (renderY * stride + renderX) * 4;
		// The casts truncate, so a channel of 0.5 becomes 127, not 128.
		PixelsData[index] = (byte) (color.R * 255);
		PixelsData[index + 1] = (byte) (color.G * 255);
		PixelsData[index + 2] = (byte) (color.B * 255);
		PixelsData[index + 3] = (byte) (color.A * 255);
	}

	/// <summary>
	/// Cycles 0 to 3, moving one step per ANIM_FRAME_DURATION of 0.0625 seconds, so a full cycle
	/// takes 0.25 seconds.
	/// </summary>
	public static int AnimTick { get; private set; } = 0;
	/// <summary>
	/// Lets UpdateLightmap fill the editor's full-bright lightmap once, on the first editor frame,
	/// rather than every frame.
	/// </summary>
	private static bool LastFrameInEditor = false;

	/// <summary>
	/// Fills the pixel, foreground and heat buffers for every tile of the window and, when
	/// computeLightmap is set, the fog field, light seeds and light-source list. Rows run in
	/// parallel and each row writes only its own slice of each array, so the arrays need no
	/// locking; light sources go into a ConcurrentBag because many rows add to it at once.
	/// </summary>
	private void UpdateWindowFields(RectInt window, int animTick, bool computeLightmap,
		bool highlightSpecificMaterial, bool altKeyHeld, bool invertSpecificMaterialHighlight)
	{
		bool isHeatVision = CurrentVisionMode == VisionMode.HeatVision;
		bool isHardnessVision = CurrentVisionMode == VisionMode.Hardness;
		int windowWidth = window.width;
		int windowMinX = window.min.X;
		int windowMinY = window.min.Y;

		// Precompute per-frame highlight pulse value (invariant across all pixels).
		float highlightPulse = 0.5f + 0.5f * Mathf.Sin(Game.Time * 6f);

		// Collect light sources from all rows concurrently.
		var lightSources = computeLightmap ?
			new ConcurrentBag<(int x, int y, float[,] mask)>() : null;

		// Parallelize across rows.
		bool isTrackingAnyMaterials = PinnedReactions.IsTrackingAny();

		// Each iteration owns one window row, dy, from 0 to window.height − 1.
		Parallel.For(0, window.height, dy =>
		{
			int worldY = windowMinY + dy;
			// Pre-compute the row offsets once per row to avoid redundant multiplications in the hot loop.
			int rowBase = dy * windowWidth;
			int pixRowBase = rowBase * 4; // byte offset within row for Pixels/Foreground arrays

			for (int worldX = windowMinX; worldX < window.max.X; worldX++)
			{
				// Local index within the window/lightmap arrays (relative to window origin).
				int relX = worldX - windowMinX;
				// Indexes into the one-byte-per-tile fields; for example, a window width of 320
				// with dy 2 and relX 5 gives 645, and pixIndex below gives 2580.
				int mapIndex = rowBase + relX;
				int pixIndex = pixRowBase + relX * 4;

				var materialTypeId = Simulation.CurrentState.Field.Get(worldX, worldY);
				bool isTrackingSpecificMaterial = isTrackingAnyMaterials && PinnedReactions.IsTracked(materialTypeId);

				if (isTrackingSpecificMaterial)
				{
					// This counter is shared by all rows and across frames, so stars follow the
					// number of tracked pixels seen rather than their place.
					PixelsUntilNextSparklingStar--;
					if (PixelsUntilNextSparklingStar <= 0)
					{
						PixelsUntilNextSparklingStar = PIXELS_UNTIL_NEXT_SPARKLING_STAR;
						int capturedX = worldX;
						int capturedY = worldY;
						// The coordinates are copied before the lambda captures them, and
						// CallDeferred queues TriggerStar to run later on the main thread instead
						// of inside the parallel worker.
						Callable.From(() => SparklingStars.TriggerStar(capturedX, capturedY)).CallDeferred();
					}
				}

				// Compute fog of war and light source data for this pixel.
				if (computeLightmap)
				{
					// Fog tiles are written as 255, the alpha byte of FULL_BRIGHT, and all others
					// as 0; ComputeShadowInPlace treats the zeros as its seeds.
					FogOfWarField[mapIndex] = Materials.IsFogOfWarMaterial(materialTypeId) ? (byte)FULL_BRIGHT.A8 : (byte)0;
					int lightRange = Materials.GetLightRange(materialTypeId);
					// Ranges of 0 or 1 cast no light; larger ranges mark the tile as a light seed
					// and queue a radius mask in window-relative coordinates, unless the mask
					// lookup returns null.
					if (lightRange >= 2)
					{
						LightmapField[mapIndex] = 1;
						var lightRadiusMask = LightRadiusMasks.GetMask(lightRange);
						if (lightRadiusMask != null)
						{
							lightSources.Add((relX, dy, lightRadiusMask));
						}
					}
				}

				// Normally highlights only the chosen material; with inversion on it highlights
				// every other material instead. Both cases need the specific-material mode to be
				// on.
				bool drawSpecificHighlight =
					(!invertSpecificMaterialHighlight && highlightSpecificMaterial && materialTypeId == InputManager.SpecificMaterialTypeId) ||
					(invertSpecificMaterialHighlight && highlightSpecificMaterial && materialTypeId != InputManager.SpecificMaterialTypeId);
					
				// Shared heat lookup for both visual branches.
				short heatRaw = Simulation.CurrentState.Field.GetHeatmap(worldX, worldY);

				// Tiles with no colour are skipped entirely, so they stay transparent in both
				// buffers after the clear in Process.
				if (MaterialColorIndex.TryGetColor(materialTypeId, worldX, worldY, animTick, out var color))
				{
					// The highlight replaces the material's colour with a pulse between white and
					// dark gray.
					var drawColor = drawSpecificHighlight
						? Colors.White.Lerp(Colors.DarkGray, highlightPulse)
						: color;

					if (isHeatVision)
					{
						// For example, a heat of 1000 samples the gradient at 0.25, and the result
						// is mixed half and half with the tile colour.
						float heatVisX = heatRaw * MAX_VIS_HEAT;
						drawColor = drawColor.Lerp(Gradients.HeatVision.Sample(heatVisX), 0.5f);
					}
					else if (isHardnessVision)
					{
						// Hardness h of 0 or more maps to h × 0.1 and is then remapped into the
						// 0.25 to 1 range; h 5 gives 0.5 and then a gray of 0.625, which is mixed
						// 85 % into the tile colour. A negative hardness replaces the colour with
						// HARDNESS_VISION_BG_COLOR.
						int normalizedHardness = Materials.GetHardness(materialTypeId);
						float normVisBrightness = normalizedHardness >= 0 ? normalizedHardness * 0.1f : -1;
						if (normVisBrightness >= 0)
						{
							normVisBrightness = Mathf.Lerp(0.25f, 1f, normVisBrightness);
							drawColor = drawColor.Lerp(new Color(normVisBrightness, normVisBrightness, normVisBrightness, 1), 0.85f);
						}
						else
						{
							drawColor = HARDNESS_VISION_BG_COLOR;
						}
					}

					// Each tile is written to exactly one of the two buffers, so the other keeps
					// the transparent value from the clear.
					byte[] targetBuf = Materials.IsForegroundMaterial(materialTypeId) ? ForegroundData : PixelsData;
					targetBuf[pixIndex] = (byte)(drawColor.R * 255);
					targetBuf[pixIndex + 1] = (byte)(drawColor.G * 255);
					targetBuf[pixIndex + 2] = (byte)(drawColor.B * 255);
					targetBuf[pixIndex + 3] = (byte)(drawColor.A * 255);
				}

				// With Alt held, tiles inside a sim-loader chunk are painted opaque blue in the
				// heat buffer in place of their flame glow.
				float simLoaderFrac = altKeyHeld ? GetSimLoaderFracForCoords(worldX, worldY) : 0f;
				if (simLoaderFrac > 0f)
				{
					HeatwaveData[pixIndex] = 0;
					HeatwaveData[pixIndex + 1] = 0;
					HeatwaveData[pixIndex + 2] = 255;
					HeatwaveData[pixIndex + 3] = 255;
				}
				else
				{
					// Heat glow starts above 423 and saturates 100 higher: a heat of 473 gives 0.5
					// and an alpha of 127, and anything from 523 up gives 255. The colour is the
					// material's flame colour.
					float adjustedHeat = Mathf.Clamp((heatRaw - 423) / 100f, 0f, 1f);
					var (flameR, flameG, flameB) = Materials.GetFlameColorRGB(materialTypeId);
					HeatwaveData[pixIndex] = flameR;
					HeatwaveData[pixIndex + 1] = flameG;
					HeatwaveData[pixIndex + 2] = flameB;
					HeatwaveData[pixIndex + 3] = (byte)Math.Clamp(adjustedHeat * 255f, 0, 255);
				}
			}
		});

		if (computeLightmap)
		{
			// Published only after every row has finished, so UpdateLightmap never sees a
			// half-filled bag.
			PendingLightSources = lightSources;
		}
	}

	/// <summary>
	/// Converts the screen's top-left world position into a UV offset within a texture centred on
	/// texturePosition. Subtracting 4 × the area size in tiles moves the position from the centre
	/// to the top-left corner, because the texture spans 8 world units per tile; for a
	/// 320-tile-wide area that is 1280 of its 2560 units.
	/// </summary>
	private Vector2 GetUVOffsetForTexture(Vector2 textureSize, Vector2 texturePosition)
	{
		var topLeft = Utils.ScreenPositionToWorldPosition(Vector2.Zero);
		texturePosition -= 4f * new Vector2(Simulation.AvatarSimulationArea.GetWidth(), Simulation.AvatarSimulationArea.GetHeight());
		return (topLeft - texturePosition) / textureSize * ZoomFactor;
	}

	/// <summary>
	/// Grows to the larger of the needed size and double the current size, discarding old contents;
	/// HandToolHighlight clears what it reads. For example, radius 5 needs 11 × 11 = 121 cells, so
	/// 64 grows to 128.
	/// </summary>
	private void EnsureHighlightCapacity(int gridCells)
	{
		if (_highlightMaterialIds.Length >= gridCells) return;
		int newSize = Math.Max(gridCells, _highlightMaterialIds.Length * 2);
		_highlightMaterialIds = new short[newSize];
		_highlightInBounds = new bool[newSize];
		_highlightTraversable = new bool[newSize];
		_highlightVisited = new bool[newSize];
	}

	/// <summary>
	/// Empty tiles (id -1) and every non-static material can be crossed by the flood fill; ids with
	/// no base material cannot.
	/// </summary>
	private static bool IsTraversable(short materialTypeId)
	{
		if (materialTypeId == -1) return true;
		BaseMaterial material = Materials.TryGetBaseMaterial(materialTypeId);
		return material != null && material.State != MaterialState.Static;
	}

	/// <summary>
	/// Draws the brush area over the pixels UpdateWindowFields wrote: empty tiles in the
	/// semitransparent colour and pickupable tiles in the opaque one, cyan for the Blender Gun and
	/// yellow otherwise. With restrictToContiguousArea, tiles not reached by a four-way flood fill
	/// from the cursor through traversable tiles get half the alpha. Grid cells are indexed by row
	/// × gridSize + dx + radius; for radius 2, row 0 and dx −1 map to cell 1.
	/// </summary>
	private void HandToolHighlight(int stride, RectInt window, Vector2I mouseTilePos, int brushSize, bool restrictToContiguousArea = true)
	{
		// Precision mode shrinks the brush to a single tile, radius 0.
		int radius = InputManager.Precision ? 0 : brushSize;
		RowSpan[] rows = CircularMasks.GetMask(radius);
		int gridSize = 2 * radius + 1;
		int gridCells = gridSize * gridSize;
		EnsureHighlightCapacity(gridCells);
		short[] materialIds = _highlightMaterialIds;
		bool[] inBounds = _highlightInBounds;
		bool[] traversable = _highlightTraversable;
		bool[] visited = _highlightVisited;
		// Only the first gridCells entries are cleared; stale material ids beyond or outside the
		// mask are never read, because every read of materialIds is guarded by inBounds.
		Array.Clear(inBounds, 0, gridCells);
		if (restrictToContiguousArea)
		{
			Array.Clear(traversable, 0, gridCells);
			Array.Clear(visited, 0, gridCells);
		}

		int renderOriginX = mouseTilePos.X - WindowRect.min.X;
		int renderOriginY = mouseTilePos.Y - WindowRect.min.Y;
		SimField field = Simulation.CurrentState.Field;
		byte[] emptyBytes = ToolbarHUD.CurrentToolType.Name == "Blender Gun" ? SemitransparentCyanBytes : SemitransparentYellowBytes;
		byte[] pickupBytes = ToolbarHUD.CurrentToolType.Name == "Blender Gun" ? CyanBytes : YellowBytes;
		bool specific = InputManager.Specific;
		short specificMaterialTypeId = InputManager.SpecificMaterialTypeId;

		// Gather the materials under the brush.
		for (int row = 0; row < rows.Length; row++)
		{
			int tileY = mouseTilePos.Y + row - radius;
			RowSpan span = rows[row];
			for (int dx = span.StartX; dx <= span.EndX; dx++)
			{
				int tileX = mouseTilePos.X + dx;
				// Tiles outside the world stay out of bounds and untraversable, so they are
				// neither drawn nor entered by the flood fill.
				if (Simulation.OutOfBounds(tileX, tileY)) continue;
				short materialTypeId = field.Get(tileX, tileY);
				int cell = row * gridSize + dx + radius;
				materialIds[cell] = materialTypeId;
				inBounds[cell] = true;
				if (restrictToContiguousArea) traversable[cell] = IsTraversable(materialTypeId);
			}
		}

		// Flood fill from the cursor to find the reachable area.
		if (restrictToContiguousArea)
		{
			Queue<(int x, int y)> queue = _highlightQueue;
			queue.Clear();
			int startCell = radius * gridSize + radius;
			// If the cursor tile is outside the world or blocked, the queue stays empty, nothing
			// counts as visited and every drawn tile gets half alpha.
			if (!Simulation.OutOfBounds(mouseTilePos.X, mouseTilePos.Y) && traversable[startCell])
			{
				visited[startCell] = true;
				queue.Enqueue((radius, radius));
			}
			// Only the four orthogonal neighbours are used, so two tiles that touch only at a
			// corner are not connected.
			ReadOnlySpan<(int dx, int dy)> directions = stackalloc (int, int)[] { (1, 0), (-1, 0), (0, 1), (0, -1) };
			while (queue.Count > 0)
			{
				var (cx, cy) = queue.Dequeue();
				foreach (var (dx, dy) in directions)
				{
					int nx = cx + dx, ny = cy + dy;
					// Grid cells outside the circular mask were cleared to untraversable, so the
					// fill cannot leave the brush shape.
					if (nx < 0 || nx >= gridSize || ny < 0 || ny >= gridSize) continue;
					int neighbor = ny * gridSize + nx;
					if (visited[neighbor] || !traversable[neighbor]) continue;
					visited[neighbor] = true;
					queue.Enqueue((nx, ny));
				}
			}
		}

		// Draw the highlight.
		for (int row = 0; row < rows.Length; row++)
		{
			int offsetY = row - radius;
			int tileY = mouseTilePos.Y + offsetY;
			int renderY = renderOriginY + offsetY;
			// Rows and columns outside the pixel image or the window are skipped, so the brush can
			// hang over the window edge.
			if (renderY < 0 || renderY >= PixelsImageHeight) continue;
			RowSpan span = rows[row];
			for (int dx = span.StartX; dx <= span.EndX; dx++)
			{
				int tileX = mouseTilePos.X + dx;
				int renderX = renderOriginX + dx;
				if (renderX < 0 || renderX >= PixelsImageWidth || Utils.IsOutOfBounds(window, new Vector2I(tileX, tileY))) continue;
				int cell = row * gridSize + dx + radius;
				if (!inBounds[cell]) continue;
				bool reachable = !restrictToContiguousArea || visited[cell];
				short materialTypeId = materialIds[cell];
				// In specific mode only the chosen material is drawn, so empty tiles show only
				// when the chosen id is -1.
				if (specific && materialTypeId != specificMaterialTypeId) continue;
				byte[] bytes;
				if (materialTypeId == -1) bytes = emptyBytes;
				else if (Materials.IsPickupableMaterial(materialTypeId)) bytes = pickupBytes;
				else continue;
				int index = (renderY * stride + renderX) * 4;
				PixelsData[index] = bytes[0];
				PixelsData[index + 1] = bytes[1];
				PixelsData[index + 2] = bytes[2];
				// Unreachable tiles get half alpha, for example 128 becomes 64 and 255 becomes
				// 127.
				PixelsData[index + 3] = reachable ? bytes[3] : (byte)(bytes[3] / 2);
			}
		}
	}

	/// <summary>
	/// The override wins, then the material selected in the editor tool controls, then yellow.
	/// </summary>
	private Color GetHighlightColor(Color? overrideColor = null)
	{
		Color color = Colors.Yellow;
		if (overrideColor.HasValue)
		{
			color = overrideColor.Value;
		}
		else if (EditorToolControls.SelectedMaterialId != -1)
		{
			color = (Color)Utils.ToMaterial(EditorToolControls.SelectedMaterialId)?.Color;
		}
		return color;
	}

	/// <summary>
	/// Tints one tile 66.6 % toward yellow, but only when it is inside the world, mineable and
	/// inside the pixel image; black becomes (169, 169, 0) in bytes. It reads back the colour
	/// UpdateWindowFields wrote, so it has to run after that method.
	/// </summary>
	private void HighlightMiningPixel(int stride, int tileX, int tileY, int renderX, int renderY)
	{
		if (Simulation.OutOfBounds(tileX, tileY)) return;
		if (!Materials.IsMineableMaterial(Simulation.CurrentState.Field.Get(tileX, tileY))) return;
		if (renderX < 0 || renderX >= PixelsImageWidth || renderY < 0 || renderY >= PixelsImageHeight) return;
		Color current = ReadFromPixelsData(stride, renderX, renderY);
		Color highlighted = current.Lerp(Colors.Yellow, 0.666f);
		WriteToPixelsData(stride, renderX, renderY, highlighted);
	}

	/// <summary>
	/// Finishes the terrain image for the window: draws the current tool's highlight over the
	/// pixels UpdateWindowFields wrote, uploads the pixel and foreground buffers to their textures
	/// and centres both sprites on the window. It must run after UpdateWindowFields.
	/// </summary>
	private void UpdateTerrain(RectInt window, int animTick, Vector2I mouseTilePos, float delta)
	{
		int stride = window.width;

		if (ShouldShowToolHighlightOnPixels() && ToolbarHUD.CurrentToolType != null)
		{
			string toolName = ToolbarHUD.CurrentToolType.Name;
			if (toolName == "Hand")
			{
				HandToolHighlight(stride, window, mouseTilePos, Game.LocalPlayerSaveData.HandBrushSize);
			}
			else if (toolName == "Blender Gun")
			{
				HandToolHighlight(stride, window, mouseTilePos, Game.LocalPlayerSaveData.BlenderBrushSize);
			}
			else if (toolName == "Drill" || toolName == "Teledrill")
			{
				// The same area InputManager mines: the drill mines ahead of the avatar, the
				// teledrill at the cursor; precision mines a square.
				Vector2 drillTarget = InputManager.ProjectedDrillTarget;
				// The drill's projected target is truncated to whole tiles; the teledrill uses the
				// cursor tile.
				Vector2I target = toolName == "Drill" ? new Vector2I((int)drillTarget.X, (int)drillTarget.Y) : mouseTilePos;
				int radius = InputManager.MINING_RADIUS_ROUND;
				if (InputManager.Precision)
				{
					// In precision mode the square's radius depends on whether the eight-way
					// direction from the avatar to the mouse is diagonal.
					bool isDiagonal = Utils.IsDiagonal(Utils.GetEightWayDirection(GetGlobalMousePosition() - Avatars.LocalAvatar.GlobalPosition));
					radius = isDiagonal ? InputManager.MINING_RADIUS_SQUARE_DIAGONAL : InputManager.MINING_RADIUS_SQUARE;
				}
				RowSpan[] rows = InputManager.Precision ? SquareMasks.GetMask(radius) : CircularMasks.GetMask(radius);
				for (int row = 0; row < rows.Length; row++)
				{
					int tileY = target.Y + row - radius;
					for (int dx = rows[row].StartX; dx <= rows[row].EndX; dx++)
					{
						int tileX = target.X + dx;
						// The render coordinates are window-relative and may fall outside the
						// image; HighlightMiningPixel drops those tiles.
						HighlightMiningPixel(stride, tileX, tileY, tileX - window.min.X, tileY - window.min.Y);
					}
				}
			}
		}

		// SetData needs PixelsData to hold exactly width × height × 4 bytes, so the window must
		// match the size ResizeDisplayTextures allocated.
		PixelsImage.SetData(window.width, window.height, false, Image.Format.Rgba8, PixelsData);
		PixelsTexture.Update(PixelsImage);
		ForegroundImage.SetData(window.width, window.height, false, Image.Format.Rgba8, ForegroundData);
		ForegroundTexture.Update(ForegroundImage);

		// The window is centred on its tile WindowStartOffset in, so both sprites sit on that tile.
		Vector2 windowCentre = Utils.TileposToGlobal(window.min + Simulation.WindowStartOffset);
		Pixels.GlobalPosition = windowCentre;
		Foreground.GlobalPosition = windowCentre;
	}

	/// <summary>
	/// Stamps a square light mask centred on (x, y) into the field, keeping the brighter of the
	/// existing and new values so overlapping lights never add up. The start and end bounds clip
	/// the mask to the field; for a 17-wide mask (half 8), x = 3 gives startX = 5, skipping the
	/// columns that would land left of column 0. A source far outside the field gives an empty
	/// range and writes nothing.
	/// </summary>
	private void ApplyLightRadiusMask(byte[] field, int fieldWidth, int fieldHeight, int x, int y, float[,] mask)
	{
		int maskWidth = mask.GetLength(0);
		int maskHeight = mask.GetLength(1);
		int halfWidth = maskWidth / 2;
		int halfHeight = maskHeight / 2;
		int startX = Math.Max(0, halfWidth - x);
		int endX = Math.Min(maskWidth, fieldWidth - x + halfWidth);
		int startY = Math.Max(0, halfHeight - y);
		int endY = Math.Min(maskHeight, fieldHeight - y + halfHeight);
		for (int my = startY; my < endY; my++)
		{
			int rowOffset = (y + my - halfHeight) * fieldWidth;
			for (int mx = startX; mx < endX; mx++)
			{
				float strength = mask[mx, my];
				if (strength <= 0f) continue;
				int index = rowOffset + x + mx - halfWidth;
				// Mask strengths are clamped to 0 to 1 before scaling, so the byte never wraps.
				byte value = (byte)(Mathf.Clamp(strength, 0f, 1f) * 255f);
				if (value > field[index]) field[index] = value;
			}
		}
	}

	/// <summary>
	/// Snaps a world position to its 8-unit cell corner; 21.5 becomes 16. C# remainders keep the
	/// sign, so negative values snap toward zero: −3 becomes 0.
	/// </summary>
	public static Vector2 SubtractOffsetWithinCell(Vector2 worldPos)
	{
		return worldPos - new Vector2(worldPos.X % 8f, worldPos.Y % 8f);
	}

	/// <summary>
	/// Does nothing when reduced flashing is on. The remaining time is added to and capped at
	/// 0.001, and MaxFlashDuration records the capped value.
	/// </summary>
	public static void AddFlashDuration(float duration)
	{
		if (Game.DeviceSettings.ReducedFlashing) return;
		RemainingFlashDuration += duration;
		if (RemainingFlashDuration > 0.001f) RemainingFlashDuration = 0.001f;
		MaxFlashDuration = RemainingFlashDuration;
	}

	/// <summary>
	/// Returns true if the tilePos is currently in a fog of war tile, like a cloud. Does not check light sources.
	/// </summary>
	public static bool IsFogOfWar(Vector2I tilePos)
	{
		// Returns false before ResizeDisplayTextures has allocated the field, and for tiles
		// outside the current render window.
		if (FogOfWarField == null) return false;
		var (window, _) = GetWindowRectAndOriginForRenderingWorld();
		int relX = tilePos.X - window.min.X;
		int relY = tilePos.Y - window.min.Y;
		if (relX < 0 || relX >= window.width || relY < 0 || relY >= window.height) return false;
		// After ComputeShadowInPlace the field holds fade values; with the 4 and 4 that
		// UpdateLightmap passes, depths 5 to 8 become 63, 127, 191 and 255, so the test passes
		// only at depth 7 or more or for untouched fog.
		return FogOfWarField[relY * window.width + relX] > 128;
	}

	static float AnimTimer = 0f;
	const float ANIM_FRAME_DURATION = 0.0625f;

	/// <summary>
	/// Builds the light field from the collected sources, ghosts and grid particles, turns the fog
	/// field into a faded shadow, then uploads both. In the editor it fills full light and clears
	/// fog once, on entry; Process skips clearing these fields in the editor, so that state lasts
	/// until the editor is left.
	/// </summary>
	private void UpdateLightmap(RectInt window, Vector2 origin, float delta)
	{
		if (Avatars.LocalAvatar == null) return;

		if (Game.IsInEditor)
		{
			if (!LastFrameInEditor)
			{
				Array.Clear(FogOfWarField, 0, FogOfWarField.Length);
				Array.Fill(LightmapField, (byte)255);
				RefreshShaderParameters(window, origin);
			}
			LastFrameInEditor = true;
			return;
		}
		LastFrameInEditor = false;

		// The same bag UpdateWindowFields produced, so the ghosts added below end up in it as
		// well.
		var lightSources = PendingLightSources ?? new ConcurrentBag<(int x, int y, float[,] mask)>();

		int mapW = window.width, mapH = window.height;

		int winMinX = window.min.X, winMinY = window.min.Y;

		// Every ghost that is not dead lights a radius-8 mask around its tile, even when the tile
		// lies outside the window.
		foreach (Actor ghost in Game.World.Entities.GetActorsOfType("Ghost"))
		{
			if (ghost.IsDead) continue;
			int ghostX = ghost.TilePos.X - winMinX, ghostY = ghost.TilePos.Y - winMinY;
			// Only the light mask is needed — the contains check is redundant since
			// ApplyLightRadiusMask already clips to the mask's spatial extent.
			var mask = LightRadiusMasks.GetMask(8);
			if (mask != null)
			{
				lightSources.Add((ghostX, ghostY, mask));
			}
		}

		// Each source is stamped by maximum, so the order of the bag does not change the result.
		foreach (var (sx, sy, mask) in lightSources)
		{
			ApplyLightRadiusMask(LightmapField, mapW, mapH, sx, sy, mask);
		}

		// Compute shadow-casting into FogOfWarField in-place.
		// innerDepth=4  — the number of tile rings at full fog darkness before blending begins.
		// blendRange=4  — fog fades from fully dark back to transparent over the next 4 rings past innerDepth.
		ComputeShadowInPlace(FogOfWarField, mapW, mapH, 4, 4);

		var particles = GridFX.GridParticles;
		int particleCount = particles.Count;
		// Particles inside the world and the window set their own tile to full light; those
		// outside either are skipped.
		for (int i = 0; i < particleCount; i++)
		{
			var gp = particles[i];
			if (Simulation.OutOfBounds(gp.TilePos)) continue;
			int px = gp.TilePos.X - winMinX, py = gp.TilePos.Y - winMinY;
			if (px >= 0 && px < mapW && py >= 0 && py < mapH) LightmapField[py * mapW + px] = 255;
		}

		RefreshShaderParameters(window, origin);
	}

	/// <summary>
	/// Packs each tile's light into red and fog into green in parallel rows, uploads the image, and
	/// then sets the zoom, size and UV offset so the shadow sprite lines up with the snapped world
	/// origin.
	/// </summary>
	private void RefreshShaderParameters(RectInt window, Vector2 origin)
	{
		Parallel.For(0, window.height, y =>
		{
			int yOffset = y * window.width;
			int lfRowByte = yOffset * 4;
			for (int x = 0; x < window.width; x++)
			{
				int widx = yOffset + x;
				byte fogVal = FogOfWarField[widx];
				byte lightVal = LightmapField[widx];
				int lfOff = lfRowByte + x * 4;
				LightAndFogData[lfOff] = lightVal;
				LightAndFogData[lfOff + 1] = fogVal;
				LightAndFogData[lfOff + 2] = 0;
				LightAndFogData[lfOff + 3] = 0;
			}
		});

		ShadowmapMaterial.SetShaderParameter("camera_zoom", 1f / ZoomFactor);
		LightAndFogImage.SetData(window.width, window.height, false, Image.Format.Rgba8, LightAndFogData);
		LightAndFogTexture.Update(LightAndFogImage);

		// The sprite sits on the origin's cell corner, and the UV offset is computed from that
		// same snapped point so the two agree.
		var originForLighting = SubtractOffsetWithinCell(origin);
		var scaledOffset = LightmapSize * ZoomFactor;
		var lightmapUVOffset = GetUVOffsetForTexture(scaledOffset, originForLighting);
		ShadowmapMaterial.SetShaderParameter("lightmap_size", scaledOffset);
		ShadowmapMaterial.SetShaderParameter("lightmap_uv_offset", lightmapUVOffset);
		Shadowmap.GlobalPosition = originForLighting;
	}

	/// <summary>
	/// Fog field: 255 for fog tiles and 0 for others after UpdateWindowFields, replaced by fade
	/// values by ComputeShadowInPlace.
	/// </summary>
	private static byte[] FogOfWarField;
	private static byte[] LightmapField;

	// BFS queue scratch space, reused across frames to avoid heap allocation.
	private static int[] ShadowQueueX;
	/// <summary>
	/// Grown only when the grid needs more cells, never shrunk.
	/// </summary>
	private static int[] ShadowQueueY;
	/// <summary>
	/// Runs a multi-source breadth-first search from every zero cell, storing each nonzero cell's
	/// distance to the nearest zero cell in the grid itself, with 255 marking cells not yet
	/// reached. Cells within innerDepth steps become 0, the next blendRange steps ramp toward 255,
	/// and anything farther or unreached stays 255. Because each cell is queued at most once, the
	/// queue never needs more than the cell count, and innerDepth + blendRange has to stay below
	/// 255 so a depth never equals the marker.
	/// </summary>
	public static void ComputeShadowInPlace(byte[] grid, int gridWidth, int gridHeight, int innerDepth, int blendRange)
	{
		int rows = gridHeight, cols = gridWidth, cells = cols * rows;
		if (ShadowQueueX == null || ShadowQueueX.Length < cells)
		{
			ShadowQueueX = new int[cells];
			ShadowQueueY = new int[cells];
		}
		int head = 0, tail = 0;
		for (int r = 0; r < rows; r++)
		{
			for (int c = 0; c < cols; c++)
			{
				// Zero cells are the seeds at depth 0; every other cell is reset to the 255
				// unvisited marker.
				if (grid[r * cols + c] == 0) { ShadowQueueX[tail] = c; ShadowQueueY[tail] = r; tail++; }
				else grid[r * cols + c] = 255;
			}
		}
		int maxDepth = innerDepth + blendRange;
		while (head < tail)
		{
			int cx = ShadowQueueX[head], cy = ShadowQueueY[head]; head++;
			byte nextDepth = (byte)(grid[cy * cols + cx] + 1);
			// Cells already at the maximum depth do not spread, which keeps the search inside
			// innerDepth + blendRange rings.
			if (nextDepth > maxDepth) continue;
			if (cx > 0 && grid[cy * cols + (cx - 1)] == 255) { grid[cy * cols + (cx - 1)] = nextDepth; ShadowQueueX[tail] = cx - 1; ShadowQueueY[tail] = cy; tail++; }
			if (cx < cols - 1 && grid[cy * cols + (cx + 1)] == 255) { grid[cy * cols + (cx + 1)] = nextDepth; ShadowQueueX[tail] = cx + 1; ShadowQueueY[tail] = cy; tail++; }
			if (cy > 0 && grid[(cy - 1) * cols + cx] == 255) { grid[(cy - 1) * cols + cx] = nextDepth; ShadowQueueX[tail] = cx; ShadowQueueY[tail] = cy - 1; tail++; }
			if (cy < rows - 1 && grid[(cy + 1) * cols + cx] == 255) { grid[(cy + 1) * cols + cx] = nextDepth; ShadowQueueX[tail] = cx; ShadowQueueY[tail] = cy + 1; tail++; }
		}
		for (int r = 0; r < rows; r++)
		{
			for (int c = 0; c < cols; c++)
			{
				byte d = grid[r * cols + c];
				if (d == 0 || d == 255) continue;
				// Seeds and unreached cells keep 0 and 255; shallow cells within innerDepth become
				// 0.
				if (d <= innerDepth) { grid[r * cols + c] = 0; continue; }
				int blendStep = d - innerDepth;
				// With innerDepth 4 and blendRange 4, depth 6 gives a step of 2 and 2 × 255 / 4 =
				// 127, and depth 8 reaches 255.
				grid[r * cols + c] = blendStep >= blendRange ? (byte)255 : (byte)(blendStep * 255 / blendRange);
			}
		}
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private float GetSpotlightRange()
	{
		// Light Ring (pulsates between 1200-1600).
		var player = Game.LocalPlayerSnapshot;
		if (player.IsPlayerWearing(Data.LIGHT_RING_EQUIPMENT_ID))
		{
			float ringRadius = Mathf.Lerp(1200f, 1600f, (Mathf.Sin(Game.Time * MathF.PI / 3f) + 1f) / 2f);
			return Mathf.Max(Client.Background.CurrentSpotlightRadius, ringRadius);
		}

		return Client.Background.CurrentSpotlightRadius;
	}

	/// <summary>
	/// Sends the avatar's screen position, the dim colour and the radius to the shadow shader, with
	/// the falloff set to the same value as the radius. The radius is scaled by the camera's
	/// squared zoom, and while a flash is running it gains 192, up to 128 more from a pulse and up
	/// to 64 more at random.
	/// </summary>
	void UpdateSpotlight(float delta)
	{
		if (Shadowmap == null) return;
		if (Avatars.LocalAvatar == null) return;
		Color dimColor = Client.Background.CurrentSpotlightDimColor;
		float spotlightRange = GetSpotlightRange();
		spotlightRange *= Client.FollowCam.ZoomSquared;
		float flashRange = 0;
		if (RemainingFlashDuration > 0)
		{
			RemainingFlashDuration -= delta;
			flashRange += 192;
			float flashSin = Mathf.Max(Mathf.Sin(Game.Time * 10), 0);
			flashRange += flashSin * 128;
			flashRange += GD.Randf() * 64;
		}
		spotlightRange += flashRange;

		var screenPos = InputManager.GetAvatarScreenPosition();
		ShadowmapMaterial.SetShaderParameter("spotlight_screen_pos", screenPos);
		ShadowmapMaterial.SetShaderParameter("dim_color", dimColor);
		ShadowmapMaterial.SetShaderParameter("spotlight_radius", spotlightRange);
		ShadowmapMaterial.SetShaderParameter("spotlight_falloff", spotlightRange);
	}

	/// <summary>
	/// While the flashlight is on, it sends the beam's origin, its angle from the avatar to the
	/// mouse, and the arc and reach for the Flashlight upgrade level (0 when it is not owned), with
	/// the reach scaled by squared zoom. In the editor it returns without touching the shader
	/// parameters.
	/// </summary>
	void UpdateFlashlight()
	{
		if (Shadowmap == null) return;
		if (Avatars.LocalAvatar == null) return;
		if (Game.IsInEditor) return;
		if (InputManager.IsFlashlightOn)
		{
			ShadowmapMaterial.SetShaderParameter("flashlight_enabled", true);
			// Position of the player on the screen (needs to be in UV [0..1] range)
			var playerScreen = InputManager.GetAvatarScreenPosition();
			ShadowmapMaterial.SetShaderParameter("flashlight_screen_pos", playerScreen);
			// Compute direction from player to mouse
			var mouseScreen = InputManager.GetMouseScreenPosition();
			Vector2 dir = (mouseScreen - playerScreen).Normalized();
			// Angle in radians between beam direction and +X axis in [-PI, PI]
			float angle = Mathf.Atan2(dir.Y, dir.X);
			ShadowmapMaterial.SetShaderParameter("flashlight_angle", angle);
			int toolbeltLevel = Utils.GetUpgradeLevelOrDefault("Flashlight", 0);
			float arcWidth = Tunables.GetFlashlightArc(toolbeltLevel);
			float distanceMax = Tunables.GetFlashlightDistance(toolbeltLevel);
			ShadowmapMaterial.SetShaderParameter("flashlight_arc_width", arcWidth);
			ShadowmapMaterial.SetShaderParameter("flashlight_distance", distanceMax * Client.FollowCam.ZoomSquared);
			ShadowmapMaterial.SetShaderParameter("flashlight_falloff_start", 0.7f);
			ShadowmapMaterial.SetShaderParameter("flashlight_intensity", 1f);
		}
		else
		{
			ShadowmapMaterial.SetShaderParameter("flashlight_enabled", false);
		}
	}

	/// <summary>
	/// Returns 0.5 inside a sim-loader chunk and 0 elsewhere; UpdateWindowFields only tests whether
	/// the result is above 0.
	/// </summary>
	private float GetSimLoaderFracForCoords(int x, int y)
	{
		if (!Simulation.SimChunkManager.IsWithinSimLoaderChunk(x, y)) return 0f;
		return 0.5f;
	}

	/// <summary>
	/// Uploads the heat buffer into the heatwave sprite's own texture and sizes the overlay as the
	/// window times 8 world units times zoom. The sprite is placed on the snapped origin, from
	/// which the UV offset is also taken.
	/// </summary>
	private void UpdateHeatwave(RectInt window, Vector2 origin)
	{
		HeatwaveImage.SetData(window.width, window.height, false, Image.Format.Rgba8, HeatwaveData);
		HeatwaveTexture.Update(HeatwaveImage);
		HeatwaveMaterial.SetShaderParameter("data_texture", HeatwaveTexture);
		var viewport = GetViewport().GetVisibleRect().Size;
		HeatwaveMaterial.SetShaderParameter("viewport_size", viewport);
		var totalSize = new Vector2(window.width, window.height) * 8f * ZoomFactor;
		HeatwaveMaterial.SetShaderParameter("heat_texture_size", totalSize);
		var originForHeatwave = SubtractOffsetWithinCell(origin);
		var overlayUVOffset = GetUVOffsetForTexture(totalSize, originForHeatwave);
		HeatwaveMaterial.SetShaderParameter("overlay_uv_offset", overlayUVOffset);
		HeatwaveMaterial.SetShaderParameter("camera_zoom", ZoomFactor);
		Heatwave.GlobalPosition = originForHeatwave;
	}

	public override void OnOpen()
	{
	}

	public override void OnClose()
	{
	}

	/// <summary>
	/// Forwards the language change to the listed HUD children, the inventory and every registered
	/// window.
	/// </summary>
	public override void OnLocalizationChanged()
	{
		HeatWarning.OnLocalizationChanged();
		PinnedReactions.OnLocalizationChanged();
		WeightWarning.OnLocalizationChanged();
		Version.OnLocalizationChanged();
		Banner.OnLocalizationChanged();
		SpecialNote.OnLocalizationChanged();
		SavingGameMessage.OnLocalizationChanged();
		TutorialGoal.OnLocalizationChanged();
		Game.Inventory.OnLocalizationChanged();
		AchievementPopUp.OnLocalizationChanged();
		CornerPickupLog.OnLocalizationChanged();
		Eventlog.OnLocalizationChanged();
		HoveredMaterialHint.OnLocalizationChanged();
		PickupLog.OnLocalizationChanged();
		RocketCounterHUD.OnLocalizationChanged();
		NukeCounterHUD.OnLocalizationChanged();
		ToggleableTools.OnLocalizationChanged();
		UIStatusEffects.OnLocalizationChanged();
		AltitudeHUD.OnLocalizationChanged();
		ElectricityHUD.OnLocalizationChanged();
		PowerGridHUD.OnLocalizationChanged();
		RadiationHUD.OnLocalizationChanged();
		TimeOfDayHUD.OnLocalizationChanged();
		ToolStateHUD.OnLocalizationChanged();
		WeightHUD.OnLocalizationChanged();
		Tooltip.OnLocalizationChanged();
		UpgradeTooltip.OnLocalizationChanged();
		WorldmapSpaceshipTooltip.OnLocalizationChanged();
		HelpGuideTooltip.OnLocalizationChanged();
		foreach (var window in Windows)
		{
			window.OnLocalizationChanged();
		}
	}

	/// <summary>
	/// Only its alpha byte (255) is used, as the value written for fog tiles.
	/// </summary>
	private static readonly Color FULL_BRIGHT = new Color(0, 1, 1, 1);
	/// <summary>
	/// Scratch space for HandToolHighlight, reused across frames; 64 cells cover a 7 × 7 grid,
	/// which is radius 3, and larger brushes grow it.
	/// </summary>
	private short[] _highlightMaterialIds = new short[64];
	private bool[] _highlightInBounds = new bool[64];
	private bool[] _highlightTraversable = new bool[64];
	private bool[] _highlightVisited = new bool[64];
	private readonly Queue<(int x, int y)> _highlightQueue = new();

	/// <summary>
	/// Set through SetCurrentREMS and read by PostServer each server tick.
	/// </summary>
	private static float CurrentREMS = 0;

	/// <summary>
	/// Runs only on the gameplay page during a session. Tooltips are hidden first and shown again
	/// only if their hover condition still holds this frame. The world layers are then drawn in a
	/// fixed order, and the current tool's hover label and cursor pixel are updated last.
	/// </summary>
	public override void Process(float delta)
	{
		if (UI.CurrentPageId != PageId.Gameplay) return;
		if (!Game.InSession) return;
		(WindowRect, WindowOrigin) = GetWindowRectAndOriginForRenderingWorld();
		Tooltip.Hide();
		// Holding Shift keeps the upgrade tooltip up between frames.
		if (!Input.IsKeyPressed(Key.Shift))
		{
			UpgradeTooltip.Hide();
		}
		HelpGuideTooltip.Hide();
		WorldmapSpaceshipTooltip.Hide();
		// The shared builder is cleared once per frame before the material tooltip appends to it.
		TooltipStringBuilder.Clear();
		// While the help guide is open, no hover tooltips are shown.
		if (CurrentWindowId != WindowId.HelpGuideSystem)
		{
			if (HoverSystem.CurrentHoveredControl is MaterialIconSmall materialIcon)
			{
				var material = materialIcon.BaseMaterial;
				if (material != null)
				{
					TooltipStringBuilder.AppendLine(material.GetLocalizedNameWithBackup());
					TooltipStringBuilder.Append(material.Formula.ReplaceDigitsWithSubscript());
					Tooltip.Show(TooltipStringBuilder.ToString(), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
				}
			}
			if (HoverSystem.CurrentHoveredControl is UIElectrolysisIcon)
			{
				Tooltip.Show(Game.Instance.Tr("TOOLTIP_ELECTROLYSIS_REACTION"), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
			}
			if (HoverSystem.CurrentHoveredControl is HealthHUD)
			{
				Tooltip.Show(Game.Instance.Tr("HUD_HEALTH_METER"), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
			}
			if (HoverSystem.CurrentHoveredControl is ToggleableToolIcon toggleableToolIcon)
			{
				Tooltip.Show(Game.Instance.Tr(toggleableToolIcon.LocId), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
			}
		}
		HoveredMaterialHint.Process(delta);
		SavingGameMessage.Process(delta);
		HeatWarning.Process(delta);
		WeightWarning.Process(delta);
		CompassArrow.Process(delta);
		PickupLog.Process(delta);
		TutorialGoal.Process(delta);
		CornerPickupLog.Process(delta);
		UIStatusEffects.Process(delta);
		HealthHUD.Process(delta);
		ToggleableTools.Process(delta);
		UpgradeTooltip.Process(delta);
		WorldmapSpaceshipTooltip.Process(delta);
		Dimmer.Process(delta);
		CurrentWindow?.Process(delta);

		var (window, origin) = GetWindowRectAndOriginForRenderingWorld()	;
		// Every layer starts transparent, so tiles without a colour stay empty; in the editor the
		// light and fog fields are kept so the full-bright fill from UpdateLightmap lasts.
		Array.Clear(PixelsData, 0, PixelsData.Length);
		Array.Clear(ForegroundData, 0, ForegroundData.Length);
		Array.Clear(HeatwaveData, 0, HeatwaveData.Length);
		if (!Game.IsInEditor)
		{
			Array.Clear(LightmapField, 0, LightmapField.Length);
			Array.Clear(FogOfWarField, 0, FogOfWarField.Length);
		}

		// Advances at most one tick per frame even when delta spans several frame durations; a
		// delta of 0.1 leaves 0.0375 on the timer and adds one tick.
		AnimTimer += delta;
		if (AnimTimer >= ANIM_FRAME_DURATION)
		{
			AnimTimer -= ANIM_FRAME_DURATION;
			AnimTick++;
			if (AnimTick >= 4) AnimTick = 0;
		}

		bool specific = InputManager.Specific;
		bool invertSpecificMaterial = InputManager.InvertSpecificMaterialTypeId;
		bool altKeyHeld = Input.IsKeyPressed(Key.Alt);
		var mouseTilePos = Utils.GetTileMousePosition();
		// The lightmap inputs are collected only outside the editor. Each call below needs the
		// ones before it: terrain draws over the pixel buffer, the lightmap reads the fog and
		// light sources, and the heatwave uploads the heat buffer.
		UpdateWindowFields(window, AnimTick, !Game.IsInEditor, specific, altKeyHeld, invertSpecificMaterial);
		UpdateTerrain(window, AnimTick, mouseTilePos, delta);
		UpdateLightmap(window, origin, delta);
		UpdateSpotlight(delta);
		UpdateFlashlight();
		UpdateHeatwave(window, origin);
		if (DiscoveryAnnouncement.Visible) DiscoveryAnnouncement.Process(delta, Game.Tick);

		RefreshCursorModeIcon();


		short displayMaterial = GetDisplayMaterialTypeId();

		// Tool labels and the cursor pixel are updated only while the hub window is hidden and the
		// help guide is not open.
		if (!HubWindow.Visible && CurrentWindowId != WindowId.HelpGuideSystem)
		{
			// The Hand shows a label only for a hovered actor and does not recolour the cursor
			// pixel.
			if (ToolbarHUD.CurrentToolType.Name == "Hand")
			{
				Actor actor = Game.World.Entities.GetHoveredActor();
				if (actor != null)
				{
					HandStateHUD.MaterialLabel.ShowStringForHoveredActor(actor.GetDisplayString(), mouseTilePos);
				}
				HandStateHUD.MaterialLabel.Visible = true;
			}
			else if (ToolbarHUD.CurrentToolType.Name == "Blueprint")
			{
				var blueprint = Game.Inventory.GetCurrentBlueprint();
				if (blueprint != null)
				{
					string materialCostString = "";
					// The footprint is measured after the current rotation, and the cost is
					// checked at the cursor minus that width and height.
					short[,] rotatedBlueprintPixels = Utils.ApplyTransformations(blueprint.Pixels, BlueprintStateHUD.CurrentOrientation);
					int width = rotatedBlueprintPixels.GetLength(0);
					int height = rotatedBlueprintPixels.GetLength(1);
					var offsetPos = mouseTilePos - new Vector2I(width, height);
					List<MaterialCost> materialCosts = blueprint.GetMaterialCost(offsetPos, BlueprintStateHUD.CurrentOrientation);
					for (int i = 0; i < materialCosts.Count; i++)
					{
						var materialCost = materialCosts[i];
						// One line per material cost; the tooltip adds a blank line at the end.
						materialCostString +=  materialCost.GetCostStringForTooltip() + "\n";
					}
					Tooltip.Show(materialCostString + "\n", GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
				}
			}
			else if (ToolbarHUD.CurrentToolType.Name == "Drill")
			{
				Actor actor = Game.World.Entities.GetHoveredActor();
				if (actor != null)
				{
					DrillStateHUD.MaterialLabel.ShowStringForHoveredActor(actor.GetDisplayString(), mouseTilePos);
				}
				else
				{
					SetCursorHoveredMaterial(displayMaterial);
					DrillStateHUD.MaterialLabel.ShowStringForDrill(displayMaterial, mouseTilePos);
				}
				DrillStateHUD.MaterialLabel.Visible = true;
			}
			else if (ToolbarHUD.CurrentToolType.Name == "Teledrill")
			{
				Actor actor = Game.World.Entities.GetHoveredActor();
				if (actor != null)
				{
					DrillStateHUD.MaterialLabel.ShowStringForHoveredActor(actor.GetDisplayString(), mouseTilePos);
				}
				else
				{
					SetCursorHoveredMaterial(displayMaterial);
					DrillStateHUD.MaterialLabel.ShowStringForDrill(displayMaterial, mouseTilePos);
				}
				DrillStateHUD.MaterialLabel.Visible = true;
			}
			else if (ToolbarHUD.CurrentToolType.Name == "Hammer")
			{
				Actor actor = Game.World.Entities.GetHoveredActor();
				if (actor != null)
				{
					HammerStateHUD.MaterialLabel.ShowStringForHoveredActor(actor.GetDisplayString(), mouseTilePos);
				}
				else
				{
					SetCursorHoveredMaterial(displayMaterial);
					HammerStateHUD.MaterialLabel.ShowStringForHammer();
				}
				HammerStateHUD.MaterialLabel.Visible = true;
			}
			else if (ToolbarHUD.CurrentToolType.Name == "Crowbar" || ToolbarHUD.CurrentToolType.Name == "Mega Crowbar")
			{
				Actor actor = Game.World.Entities.GetHoveredActor();
				if (actor != null)
				{
					CrowbarStateHUD.MaterialLabel.ShowStringForHoveredActor(actor.GetDisplayString(), mouseTilePos);
				}
				else
				{
					SetCursorHoveredMaterial(displayMaterial);
					CrowbarStateHUD.MaterialLabel.ShowStringForCrowbar();
				}
				CrowbarStateHUD.MaterialLabel.Visible = true;
			}
			else if (ToolbarHUD.CurrentToolType.Name == "Laser")
			{
				Actor actor = Game.World.Entities.GetHoveredActor();
				if (actor != null)
				{
					LaserStateHUD.MaterialLabel.ShowStringForHoveredActor(actor.GetDisplayString(), mouseTilePos);
				}
				else
				{
					// The cursor pixel shows the material only at full charge (a fraction of
					// exactly 1) and is black otherwise.
					if (Simulation.ElectricityChargeFrac == 1) SetCursorHoveredMaterial(displayMaterial);
					else HoveredPixel.Modulate = Colors.Black;
					LaserStateHUD.MaterialLabel.ShowStringForLaser(displayMaterial, mouseTilePos);
				}
				LaserStateHUD.MaterialLabel.Visible = true;
			}
			else if (ToolbarHUD.CurrentToolType.Name == "Electrolyzer")
			{
				Actor actor = Game.World.Entities.GetHoveredActor();
				if (actor != null)
				{
					ElectrolyzerStateHUD.MaterialLabel.ShowStringForHoveredActor(actor.GetDisplayString(), mouseTilePos);
				}
				else
				{
					if (Simulation.ElectricityChargeFrac == 1) SetCursorHoveredMaterial(displayMaterial);
					else HoveredPixel.Modulate = Colors.Black;
					ElectrolyzerStateHUD.MaterialLabel.ShowStringForElectrolyzer(displayMaterial, mouseTilePos);
				}
				ElectrolyzerStateHUD.MaterialLabel.Visible = true;
			}
			else if (ToolbarHUD.CurrentToolType.Name == "Rocket Launcher")
			{
				Actor actor = Game.World.Entities.GetHoveredActor();
				if (actor != null)
				{
					RocketLauncherStateHUD.MaterialLabel.ShowStringForHoveredActor(actor.GetDisplayString(), mouseTilePos);
				}
				else
				{
					SetCursorHoveredMaterial(displayMaterial);
					RocketLauncherStateHUD.MaterialLabel.ShowStringForRocketLauncher(displayMaterial, mouseTilePos);
				}
				RocketLauncherStateHUD.MaterialLabel.Visible = true;
				// The counter is shown at the Rocket upgrade level, 0 when it is not owned.
				int rocketCounterLevel = Utils.GetUpgradeLevelOrDefault("Rocket", 0);
				RocketCounterHUD.Show(rocketCounterLevel);
			}
			else if (ToolbarHUD.CurrentToolType.Name == "Nuke Launcher")
			{
				Actor actor = Game.World.Entities.GetHoveredActor();
				if (actor != null)
				{
					NukeLauncherStateHUD.MaterialLabel.ShowStringForHoveredActor(actor.GetDisplayString(), mouseTilePos);
				}
				else
				{
					SetCursorHoveredMaterial(displayMaterial);
					NukeLauncherStateHUD.MaterialLabel.ShowStringForRocketLauncher(displayMaterial, mouseTilePos);
				}
				NukeLauncherStateHUD.MaterialLabel.Visible = true;
				int nukeCounterlevel = Utils.GetUpgradeLevelOrDefault("Nuke", 0);
				NukeCounterHUD.Show(nukeCounterlevel);
			}
			else
			{
				HoveredPixel.Modulate = Colors.Black;
			}
		}

		// Set outside the block above, so each counter hides as soon as its launcher is not the
		// current tool, even while the hub is open.
		RocketCounterHUD.Visible = ToolbarHUD.CurrentToolType.Name == "Rocket Launcher";
		NukeCounterHUD.Visible = ToolbarHUD.CurrentToolType.Name == "Nuke Launcher";

		// Pointing at the HUD or having any window open overrides whatever colour the tool set
		// above.
		if (MouseIsOverHUD || CurrentWindowId != WindowId.None) HoveredPixel.Modulate = Colors.Black;

		if (CurrentWindowId != WindowId.HelpGuideSystem)
		{
			// The inventory is not ticked while the help guide is open.
			Game.Inventory.Process(delta);
		}
		TemperatureHUD.Process (delta);
		TimeOfDayHUD.Process(delta);
		AltitudeHUD.Process(delta);
		WeightHUD.Process(delta);
		AchievementPopUp.Process(delta);
		ToolStateHUD.Process(delta);
		Game.SaveData_World.Process(delta);
		if (Game.IsInEditor)
		{
			EditorHUD.Process(delta);
		}
	}

	/// <summary>
	/// While a window is open, the accept action is turned into a left-click press and release at
	/// the mouse position, so keyboard or pad accept activates whatever the cursor is over. The
	/// release is a copy of the press with Pressed cleared, and the original action is marked
	/// handled.
	/// </summary>
	public override void _UnhandledInput(InputEvent e)
	{
		if (UI.CurrentPageId != PageId.Gameplay) return;
		if (WindowIsOpen)
		{
			if (e.IsActionPressed("ui_accept"))
			{
				var clickEvent = new InputEventMouseButton
				{
					ButtonIndex = MouseButton.Left,
					Pressed = true,
					Position = GetViewport().GetMousePosition(),
					GlobalPosition = GetViewport().GetMousePosition()
				};
				var releaseEvent = (InputEventMouseButton) clickEvent.Duplicate();
				releaseEvent.Pressed = false;
				GetViewport().PushInput(clickEvent);
				GetViewport().PushInput(releaseEvent);
				GetViewport().SetInputAsHandled();
			}
		}
	}

	public static void SetCurrentREMS(float rems)
	{
		CurrentREMS = rems;
	}

	/// <summary>
	/// The electricity meter updates only with the ElectricCapacity upgrade and the radiation meter
	/// and Geiger clicks only with GeigerCounter, while the power grid and the radiation screen
	/// effect update on every tick. The click chance equals the meter fraction; for example, 0.3
	/// gives a 30 % chance per tick.
	/// </summary>
	public static void PostServer(int tick)
	{
		if (Utils.GetUpgradeLevelOrDefault("ElectricCapacity", 0) > 0)
		{
			ElectricityHUD.UpdateElectricity(tick);
		}
		PowerGridHUD.UpdateElectricity(tick);
		float fraction = RadiationHUD.GetFractionOfMeterFromREMValue(CurrentREMS);
		if (Utils.GetUpgradeLevelOrDefault("GeigerCounter", 0) > 0)
		{
			RadiationHUD.UpdateRadiation(fraction, CurrentREMS);
			if (fraction > 0)
			{
				float prob = Mathf.Lerp(0, 1f, fraction);
				if (GD.Randf() < prob) Audio.Play(AudioCueTypes.GEIGER_CLICK, true, allowDuplicates: true);
			}
		}
		SetRadiationScreenFXAmount(fraction);
	}

	public static void SetRadiationScreenFXAmount(float fraction)
	{
		// The parameter lives on the heatwave material, which ResizeDisplayTextures assigns, so
		// this cannot run before Init.
		HeatwaveMaterial.SetShaderParameter("radiation_amount", fraction);
	}

	public static void RefreshHUDElementVisibility()
	{
		// The temperature readout shows only with the Thermometer upgrade.
		TemperatureHUD.Visible = Utils.HasUpgrade("Thermometer");
		ToggleableTools.Refresh();
		ToolStateHUD.Refresh();
	}

	/// <summary>
	/// Picks the material the tool's label and cursor pixel describe: the hovered tile for Drill,
	/// Teledrill and Laser, and for the Hand unless specific mode is on; the chosen specific
	/// material for the Hand in specific mode; the inventory's current material for the Hammer; and
	/// -1 for any other tool.
	/// </summary>
	private short GetDisplayMaterialTypeId()
	{
		switch (ToolbarHUD.CurrentToolType.Name)
		{
			case "Hand":
				if (!InputManager.Specific) return InputManager.HoveredMaterialTypeId;
				break;
			case "Drill":
				return InputManager.HoveredMaterialTypeId;
			case "Teledrill":
				return InputManager.HoveredMaterialTypeId;
			case "Hammer":
				return Game.Inventory.CurrentMaterialTypeId;
			case "Laser":
				return InputManager.HoveredMaterialTypeId;
			default:
				return -1;
		}
		return InputManager.SpecificMaterialTypeId;
	}

	/// <summary>
	/// Reused each frame instead of allocating a new builder, which is why Process clears it first.
	/// </summary>
	private static readonly StringBuilder TooltipStringBuilder = new(256);
}
