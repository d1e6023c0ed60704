/*
 * Chooses the system mouse cursor texture every frame and keeps a map of per-player cursor nodes.
 * The precedence is menus first, then open HUD windows, then the local avatar's state, and then
 * the held tool. Init loads every texture into static fields, and it has to run before Process or
 * the helpers, because they read those fields. SetCursor stores per-player settings in
 * CursorSettings, and UpdateCustomMouseCursors pushes them onto cursor nodes, creating any that
 * are missing. CreateCursor, Remove and Reset edit the node map directly. Process also records the
 * tick of the last mouse movement, which ShouldLocalAvatarLookAtCursor reads.
 */
using System.Collections.Generic;
using Godot;

namespace Atomcraft;

public partial class Cursors : Node2D
{
	public static Texture2D TextureHand;
	public static Texture2D TextureHandClosed;
	public static Texture2D TextureHandFaded;
	public static Texture2D TextureHandPointing;
	public static Texture2D TextureHandClicking;
	public static Texture2D TextureHandGrabbing;
	public static Texture2D TextureHandPointingHighlight;
	public static Texture2D TextureHandClickingHighlight;
	public static Texture2D TextureHandPointing_Faded;
	public static Texture2D TextureHandClicking_Faded;
	public static Texture2D TextureFarmersGlovePointing;
	public static Texture2D TextureFarmersGloveClicking;
	public static Texture2D TextureFarmersGlovePointingHighlight;
	public static Texture2D TextureFarmersGloveClickingHighlight;
	public static Texture2D TextureHammer;
	public static Texture2D TexturePickaxe;
	public static Texture2D TextureCursorBlender_1;
	public static Texture2D TextureCursorBlender_2;
	public static Texture2D TextureCursorBlender_1_Faded;
	public static Texture2D TextureCursorBlender_2_Faded;
	public static Texture2D TextureArrow;
	public static Texture2D TextureCrosshairs;
	public static Texture2D TextureEyedropper;
	public static Texture2D TextureRemoteControl;
	public static Texture2D TextureRemoteControlFlash;
	public static Texture2D TextureX;
	public static Texture2D Texture_GravityGlove_Dropping;
	public static Texture2D Texture_GravityGlove_Pointing;
	public static Texture2D Texture_GravityGlove_Clicking;
	/// <summary>
	/// Six animation frames, cycled while the right button is held with the Hand tool.
	/// </summary>
	public static Texture2D[] TextureHandDropping;
	private static Texture2D[] TextureHandGrabbingArray;

	/// <summary>
	/// Desired cursor state keyed by player id. It is per instance, whereas CursorObjects is static
	/// and shared by every instance.
	/// </summary>
	public Dictionary<int, CustomMouseCursorSettings> CursorSettings { get; private set; } = new();

	/// <summary>
	/// One cursor node per player id. Because the map is static, Local can read it without an
	/// instance, but each node is a child of whichever Cursors instance created it.
	/// </summary>
	private static Dictionary<int, CustomMouseCursor> CursorObjects = new();
	/// <summary>
	/// Offset passed with the hand-style textures, so the clicking point sits at (12,4) in the
	/// image rather than at its top-left corner.
	/// </summary>
	private static readonly Vector2 CURSOR_OFFSET = new Vector2(12, 4);
	public static readonly Vector2 CURSOR_OFFSET_CROSSHAIRS = new Vector2(22, 22);
	private static readonly Vector2 CURSOR_OFFSET_BLENDER_GUN = new Vector2(0, 0);
	private static readonly Vector2 CURSOR_OFFSET_EYEDROPPER = new Vector2(2, 42);
	/// <summary>
	/// Compared with the current UI mouse position in each Process call to detect movement.
	/// </summary>
	private static Vector2 PreviousGlobalMousePosition = Vector2.Zero;
	/// <summary>
	/// Stays at -1 until the first recorded change, either from mouse movement in Process or from a
	/// MarkLocalCursorChanged call.
	/// </summary>
	private static int MostRecentLocalCursorChangeTick = -1;

	/// <summary>
	/// Returns the node for Avatars.LocalPlayerId, or null when none exists yet or after Remove or
	/// Reset. Process stops early while this is null.
	/// </summary>
	public static CustomMouseCursor Local
	{
		get
		{
			if (CursorObjects.ContainsKey(Avatars.LocalPlayerId))
				return CursorObjects[Avatars.LocalPlayerId];
			return null;
		}
	}

	/// <summary>
	/// Only records the settings, overwriting any earlier entry for the id. Nothing on screen
	/// changes until UpdateCustomMouseCursors applies them.
	/// </summary>
	public void SetCursor(int playerId, CustomMouseCursorSettings settings)
	{
		if (CursorSettings.ContainsKey(playerId))
			CursorSettings[playerId] = settings;
		else
			CursorSettings.Add(playerId, settings);
	}

	/// <summary>
	/// A duplicate id logs an error and keeps the existing node. Otherwise the new node is
	/// initialised before it enters the tree and is then registered under the id.
	/// </summary>
	public void CreateCursor(int playerId)
	{
		if (CursorObjects.ContainsKey(playerId))
		{
			GD.PrintErr("Cursor already exists for player ID: " + playerId);
			return;
		}
		GD.Print("Creating cursor for player ID: " + playerId);
		var cursor = (CustomMouseCursor)Prefabs.CustomMouseCursor.Instantiate();
		cursor.Init();
		AddChild(cursor);
		CursorObjects.Add(playerId, cursor);
	}

	/// <summary>
	/// QueueFree defers deletion to the end of the frame, but the map entry goes at once, so Local
	/// returns null immediately. The settings are dropped even when no node existed, so a later
	/// UpdateCustomMouseCursors will not recreate the cursor.
	/// </summary>
	public void Remove(int playerId)
	{
		if (CursorObjects.ContainsKey(playerId))
		{
			CursorObjects[playerId].QueueFree();
			CursorObjects.Remove(playerId);
		}
		else
			GD.PrintErr("Cursor does not exist for player ID: " + playerId);
		if (CursorSettings.ContainsKey(playerId))
			CursorSettings.Remove(playerId);
	}

	/// <summary>
	/// Frees every node and empties both maps. Afterwards Local is null, so Process returns early
	/// (outside menus) until a cursor is created again.
	/// </summary>
	public void Reset()
	{
		if (CursorObjects != null)
		{
			foreach (var cursor in CursorObjects.Values)
				cursor.QueueFree();
			CursorObjects.Clear();
		}
		CursorSettings?.Clear();
		GD.Print("Cursors->Reset: all cursors and settings cleared");
	}

	/// <summary>
	/// For each settings entry, the existing node is updated and shown. If there is no node, one is
	/// instantiated, given the state and added as a child. Nodes whose ids have no settings entry
	/// are left untouched.
	/// </summary>
	private void UpdateCustomMouseCursors()
	{
		foreach (var kvp in CursorSettings)
		{
			int playerId = kvp.Key;
			CustomMouseCursorSettings settings = kvp.Value;
			if (CursorObjects.ContainsKey(playerId))
			{
				// Update the existing cursor (don't need to recreate it)
				var cursor = CursorObjects[playerId];
				cursor.SetState(settings);
				cursor.Show();
			}
			else
			{
				// Create the cursor
				var cursor = (CustomMouseCursor)Prefabs.CustomMouseCursor.Instantiate();
				cursor.Init();
				cursor.SetState(settings);
				AddChild(cursor);
				CursorObjects.Add(playerId, cursor);
			}
		}
	}

	/// <summary>
	/// Every load uses CacheMode.Reuse, so calling Init again returns the already cached resources.
	/// It returns this so the call can be chained. Process and its helpers read these static
	/// fields, so this must run first.
	/// </summary>
	public Cursors Init()
	{
		TextureHand = ResourceLoader.Load<Texture2D>("res://Art/cursor_hand_open.png", null, ResourceLoader.CacheMode.Reuse);
		TextureHandClosed = ResourceLoader.Load<Texture2D>("res://Art/cursor_hand_closed.png", null, ResourceLoader.CacheMode.Reuse);
		TextureHandFaded = ResourceLoader.Load<Texture2D>("res://Art/cursor_hand_open_faded.png", null, ResourceLoader.CacheMode.Reuse);
		TextureHandPointing = ResourceLoader.Load<Texture2D>("res://Art/cursor_hand_pointing.png", null, ResourceLoader.CacheMode.Reuse);
		TextureHandClicking = ResourceLoader.Load<Texture2D>("res://Art/cursor_hand_clicking.png", null, ResourceLoader.CacheMode.Reuse);
		TextureHandPointing_Faded = ResourceLoader.Load<Texture2D>("res://Art/cursor_hand_pointing_faded.png", null, ResourceLoader.CacheMode.Reuse);
		TextureHandClicking_Faded = ResourceLoader.Load<Texture2D>("res://Art/cursor_hand_clicking_faded.png", null, ResourceLoader.CacheMode.Reuse);
		TextureHandPointingHighlight = ResourceLoader.Load<Texture2D>("res://Art/cursor_hand_pointing_highlight.png", null, ResourceLoader.CacheMode.Reuse);
		TextureHandClickingHighlight = ResourceLoader.Load<Texture2D>("res://Art/cursor_hand_clicking_highlight.png", null, ResourceLoader.CacheMode.Reuse);
		TextureFarmersGlovePointing = ResourceLoader.Load<Texture2D>("res://Art/cursor_farmers_glove_pointing.png", null, ResourceLoader.CacheMode.Reuse);
		TextureFarmersGloveClicking = ResourceLoader.Load<Texture2D>("res://Art/cursor_farmers_glove_clicking.png", null, ResourceLoader.CacheMode.Reuse);
		TextureFarmersGlovePointingHighlight = ResourceLoader.Load<Texture2D>("res://Art/cursor_farmers_glove_pointing_highlight.png", null, ResourceLoader.CacheMode.Reuse);
		TextureFarmersGloveClickingHighlight = ResourceLoader.Load<Texture2D>("res://Art/cursor_farmers_glove_clicking_highlight.png", null, ResourceLoader.CacheMode.Reuse);
		TextureHammer = ResourceLoader.Load<Texture2D>("res://Art/cursor_hammer.png", null, ResourceLoader.CacheMode.Reuse);
		TexturePickaxe = ResourceLoader.Load<Texture2D>("res://Art/cursor_pickaxe.png", null, ResourceLoader.CacheMode.Reuse);
		TextureArrow = ResourceLoader.Load<Texture2D>("res://Art/cursor_arrow.png", null, ResourceLoader.CacheMode.Reuse);
		TextureCursorBlender_1 = ResourceLoader.Load<Texture2D>("res://Art/cursor_blender_1.png", null, ResourceLoader.CacheMode.Reuse);
		TextureCursorBlender_2 = ResourceLoader.Load<Texture2D>("res://Art/cursor_blender_2.png", null, ResourceLoader.CacheMode.Reuse);
		TextureCursorBlender_1_Faded = ResourceLoader.Load<Texture2D>("res://Art/cursor_blender_1_faded.png", null, ResourceLoader.CacheMode.Reuse);
		TextureCursorBlender_2_Faded = ResourceLoader.Load<Texture2D>("res://Art/cursor_blender_2_faded.png", null, ResourceLoader.CacheMode.Reuse);
		TextureCrosshairs = ResourceLoader.Load<Texture2D>("res://Art/cursor_crosshairs.png", null, ResourceLoader.CacheMode.Reuse);
		TextureEyedropper = ResourceLoader.Load<Texture2D>("res://Art/cursor_eyedropper.png", null, ResourceLoader.CacheMode.Reuse);
		TextureRemoteControl = ResourceLoader.Load<Texture2D>("res://Art/cursor_remote_control.png", null, ResourceLoader.CacheMode.Reuse);
		TextureRemoteControlFlash = ResourceLoader.Load<Texture2D>("res://Art/cursor_remote_control_flash.png", null, ResourceLoader.CacheMode.Reuse);
		TextureX = ResourceLoader.Load<Texture2D>("res://Art/cursor_x.png", null, ResourceLoader.CacheMode.Reuse);
		Texture_GravityGlove_Dropping = ResourceLoader.Load<Texture2D>("res://Art/cursor_gravity_glove_dropping.png", null, ResourceLoader.CacheMode.Reuse);
		Texture_GravityGlove_Pointing = ResourceLoader.Load<Texture2D>("res://Art/cursor_gravity_glove_pointing.png", null, ResourceLoader.CacheMode.Reuse);
		Texture_GravityGlove_Clicking = ResourceLoader.Load<Texture2D>("res://Art/cursor_gravity_glove_clicking.png", null, ResourceLoader.CacheMode.Reuse);
		TextureHandDropping =
			[
				ResourceLoader.Load<Texture2D>("res://Art/cursor_hand_dropping_1.png", null, ResourceLoader.CacheMode.Reuse),
				ResourceLoader.Load<Texture2D>("res://Art/cursor_hand_dropping_2.png", null, ResourceLoader.CacheMode.Reuse),
				ResourceLoader.Load<Texture2D>("res://Art/cursor_hand_dropping_3.png", null, ResourceLoader.CacheMode.Reuse),
				ResourceLoader.Load<Texture2D>("res://Art/cursor_hand_dropping_4.png", null, ResourceLoader.CacheMode.Reuse),
				ResourceLoader.Load<Texture2D>("res://Art/cursor_hand_dropping_5.png", null, ResourceLoader.CacheMode.Reuse),
				ResourceLoader.Load<Texture2D>("res://Art/cursor_hand_dropping_6.png", null, ResourceLoader.CacheMode.Reuse),
			];
		TextureHandGrabbing = ResourceLoader.Load<Texture2D>("res://Art/cursor_hand_grabbing.png", null, ResourceLoader.CacheMode.Reuse);
		TextureHandGrabbingArray =
			[
				ResourceLoader.Load<Texture2D>("res://Art/cursor_hand_grabbing_1.png", null, ResourceLoader.CacheMode.Reuse),
				ResourceLoader.Load<Texture2D>("res://Art/cursor_hand_grabbing_2.png", null, ResourceLoader.CacheMode.Reuse),
				ResourceLoader.Load<Texture2D>("res://Art/cursor_hand_grabbing_3.png", null, ResourceLoader.CacheMode.Reuse),
				ResourceLoader.Load<Texture2D>("res://Art/cursor_hand_grabbing_4.png", null, ResourceLoader.CacheMode.Reuse),
			];
		return this;
	}

	/// <summary>
	/// Lets other code count a change as cursor activity. It stamps Game.Tick, whereas Process
	/// stamps its own tick argument.
	/// </summary>
	public static void MarkLocalCursorChanged() => MostRecentLocalCursorChangeTick = Game.Tick;

	/// <summary>
	/// True for the four ticks after a change. For example, a change at tick 100 gives true at
	/// ticks 100 to 104 and false from tick 105.
	/// </summary>
	public static bool ShouldLocalAvatarLookAtCursor => (Game.Tick - MostRecentLocalCursorChangeTick) < 5;

	/// <summary>
	/// Needs a local cursor node to exist. Local is null before CreateCursor or after Reset.
	/// </summary>
	public static bool LocalCursorIsVisible => Local.Visible;

	/// <summary>
	/// Branches are checked in priority order, and most of them return right after setting the
	/// cursor, so a later section never overrides an earlier one.
	/// </summary>
	public void Process(float delta, int tick)
	{
		// The left button wins over the right. A held right button animates the dropping frames at
		// 20 per second. For example, Game.Time 1.23 gives 24.6, truncated to 24, and 24 % 6
		// selects frame 0. With no button held, hovering an interactable shows the highlight
		// texture; otherwise an occupied tile under the mouse gives the faded pointer.
		Texture2D getHandCursorTexture()
		{
			bool ishot = InputManager.IsHoveringInteractable();
			bool isempty = Utils.GetIsTileEmpty(Utils.GetTileMousePosition());
			if (Input.IsActionPressed("LMB"))
			{
				if (ishot)
					return TextureHandClickingHighlight;
				else
					return TextureHandGrabbing;
			}
			else
			{
				if (Input.IsActionPressed("RMB"))
					return TextureHandDropping[(int)((float)Game.Time * 20f) % TextureHandDropping.Length];
				else
				{
					if (ishot)
						return TextureHandPointingHighlight;
					else
					{
						if (isempty)
							return TextureHandPointing;
						else
							return TextureHandPointing_Faded;
					}
				}
			}
		}

		// Alternates frames on the simulation tick over a 60-tick cycle. For example, tick 95
		// gives 95 % 60 = 35, which is 30 or more, so frame 2 is shown. The faded pair is used
		// when the tile under the mouse is not empty.
		Texture2D getBlenderGunCursorTexture()
		{
			bool isempty = Utils.GetIsTileEmpty(Utils.GetTileMousePosition());
			if (!isempty)
			{
				if (Simulation.CurrentState.Tick % 60 >= 30)
					return TextureCursorBlender_2_Faded;
				else
					return TextureCursorBlender_1_Faded;
			}
			else
			{
				if (Simulation.CurrentState.Tick % 60 >= 30)
					return TextureCursorBlender_2;
				else
					return TextureCursorBlender_1;
			}
		}

		// Runs before the session checks, so menus and the help guide get the hand cursor even
		// outside a session.
		if (UI.IsInMenus || Gameplay.CurrentWindowId == WindowId.HelpGuideSystem)
		{
			Input.SetCustomMouseCursor(Input.IsActionPressed("LMB") ? TextureHandClicking : TextureHandPointing, offset: CURSOR_OFFSET);
			return;
		}

		// Each guard leaves whatever cursor was set on the previous frame.
		if (!Game.InSession)
			return;
		if (Local == null)
			return;
		if (Simulation.CurrentState == null)
			return;
		if (!Simulation.CurrentState.GetPlayerSnapshot(Avatars.LocalPlayerId, out var player))
			return;
		// Movement is measured in UI coordinates and stamped with the tick passed to Process.
		Vector2 globalUIMousePosition = Game.UI.GetGlobalMousePosition();
		if (globalUIMousePosition != PreviousGlobalMousePosition)
		{
			PreviousGlobalMousePosition = globalUIMousePosition;
			MostRecentLocalCursorChangeTick = tick;
		}

		// Section: cursor is over a window in the HUD (overrides any currently-held tool)
		if (Gameplay.WindowIsOpen)
		{
			// Only the hub and NPC windows are handled here. Any other open window skips the world
			// section below and reaches the Local.Hide() at the end.
			if (Gameplay.CurrentWindowId == WindowId.HubWindow)
			{
				if (HubWindow.CurrentTab == HubTab.Toolbox)
				{
					// If there's a held toolbox slot, create the custom cursor to replace the system cursor
					if (ToolboxGrid.HeldToolboxSlotId != null)
					{
						var heldSlot = ToolboxGrid.GetHeldToolboxSlot();
						if (heldSlot == null)
							return;
						var tool = heldSlot.ToolType;
						if (tool == null)
							return;
						var image = tool.GetUpgradedToolbarIcon().GetImage();
						if (image == null)
							return;
						// Builds an image six times the icon size, sampling nearest-neighbour by
						// integer division. For example, a 16x16 icon becomes 96x96, and output
						// pixel (13,7) samples icon pixel (2,1). The image is rebuilt on every
						// frame while a slot is held.
						int origWidth = image.GetWidth();
						int origHeight = image.GetHeight();
						int scale = 6;
						int width = origWidth * scale;
						int height = origHeight * scale;
						// The buffer is zero-filled, with 4 bytes per pixel to match Rgba8, and no
						// mipmaps are made.
						byte[] data = new byte[width * height * 4];
						Image scaledImage = new Image();
						scaledImage.SetData(width, height, false, Image.Format.Rgba8, data);
						Image origImage = TextureHandPointing.GetImage();
						// Each output pixel is written exactly once, so the bottom-to-top order
						// does not change the result.
						for (int y = height - 1; y >= 0; y--)
						{
							for (int x = 0; x < width; x++)
							{
								// Wherever the pointing hand has a non-transparent pixel, it is
								// drawn over the top-left of the scaled icon, and the icon shows
								// through everywhere else.
								if (x < origImage.GetWidth() && y < origImage.GetHeight())
								{
									Color origColor = origImage.GetPixel(x, y);
									if (origColor.A > 0)
									{
										scaledImage.SetPixel(x, y, origColor);
										continue;
									}
								}
								int sourceX = x / scale;
								int sourceY = y / scale;
								scaledImage.SetPixel(x, y, image.GetPixel(sourceX, sourceY));
							}
						}
						// This cursor uses its own offset rather than CURSOR_OFFSET.
						Input.SetCustomMouseCursor(scaledImage, offset: new Vector2(0.5f, 0.5f));
						return;
					}
					else
					{
						Input.SetCustomMouseCursor(TextureHandPointing, offset: CURSOR_OFFSET);
						return;
					}
				}
				else
				{
					if (Input.IsActionPressed("LMB"))
						Input.SetCustomMouseCursor(TextureHandClicking, offset: CURSOR_OFFSET);
					else
						Input.SetCustomMouseCursor(TextureHandPointing, offset: CURSOR_OFFSET);
					return;
				}
			}
			else if (Gameplay.CurrentWindowId == WindowId.NpcWindow)
			{
				if (Input.IsActionPressed("LMB"))
					Input.SetCustomMouseCursor(TextureHandClicking, offset: CURSOR_OFFSET);
				else
					Input.SetCustomMouseCursor(TextureHandPointing, offset: CURSOR_OFFSET);
				return;
			}
		}
		// Section: cursor is above a worldly tile
		if (UI.CurrentPageId == PageId.Gameplay && !Gameplay.WindowIsOpen)
		{
			var avatar = Avatars.LocalAvatar;
			// With no avatar or a dead one, the plain arrow is shown and the node is hidden.
			if (avatar == null || avatar.IsDead)
			{
				Input.SetCustomMouseCursor(TextureArrow, offset: Vector2.Zero);
				Local.Hide();
				return;
			}
			// The editor keeps the hand and leaves node visibility as it was.
			if (Game.IsInEditor)
			{
				Input.SetCustomMouseCursor(TextureHandPointing, offset: CURSOR_OFFSET);
				return;
			}

			// Over the HUD or a hovered control, the hand cursor takes priority over the held
			// tool.
			if (Gameplay.MouseIsOverHUD || HoverSystem.CurrentHoveredControl != null)
			{
				Input.SetCustomMouseCursor(Input.IsActionPressed("LMB") ? TextureHandClicking : TextureHandPointing, offset: CURSOR_OFFSET);
				return;
			}

			// Matches the tool by its display name, so a renamed tool falls to the default case.
			// Cases that break reach the final Local.Hide(). Hammer and Wrench return after
			// setting visibility themselves, and default returns without touching it.
			switch (ToolbarHUD.CurrentToolType.Name)
			{
				case "Hand":
					{
						// Precision mode swaps the hand for the eyedropper with its own offset.
						if (InputManager.Precision)
							Input.SetCustomMouseCursor(TextureEyedropper, offset: CURSOR_OFFSET_EYEDROPPER);
						else
							Input.SetCustomMouseCursor(getHandCursorTexture(), offset: CURSOR_OFFSET);
						break;
					}
				case "Gravity Glove":
					{
						if (Input.IsActionPressed("LMB"))
							Input.SetCustomMouseCursor(Texture_GravityGlove_Clicking, offset: CURSOR_OFFSET);
						else if (Input.IsActionPressed("RMB"))
							Input.SetCustomMouseCursor(Texture_GravityGlove_Dropping, offset: CURSOR_OFFSET);
						else
							Input.SetCustomMouseCursor(Texture_GravityGlove_Pointing, offset: CURSOR_OFFSET);
						break;
					}
				// The right button and the idle state show the same texture, and only the left
				// button shows the flash.
				case "TeleportationBelt":
					{
						if (Input.IsActionPressed("LMB"))
							Input.SetCustomMouseCursor(TextureRemoteControlFlash, offset: CURSOR_OFFSET);
						else if (Input.IsActionPressed("RMB"))
							Input.SetCustomMouseCursor(TextureRemoteControl, offset: CURSOR_OFFSET);
						else
							Input.SetCustomMouseCursor(TextureRemoteControl, offset: CURSOR_OFFSET);
						break;
					}
				case "Drill":
					{
						Input.SetCustomMouseCursor(TextureCrosshairs, offset: CURSOR_OFFSET_CROSSHAIRS);
						break;
					}
				case "Chisel":
					{
						Input.SetCustomMouseCursor(TextureCrosshairs, offset: CURSOR_OFFSET_CROSSHAIRS);
						break;
					}
				case "Hammer":
					{
						// Reads InputManager.RMBHeld instead of the input action, and shows the
						// node instead of hiding it.
						if (InputManager.RMBHeld)
							Input.SetCustomMouseCursor(TextureX, offset: CURSOR_OFFSET_CROSSHAIRS);
						else
							Input.SetCustomMouseCursor(TextureCrosshairs, offset: CURSOR_OFFSET_CROSSHAIRS);
						Local.Show();
						return;
					}
				case "Crowbar":
					{
						Input.SetCustomMouseCursor(TextureX, offset: CURSOR_OFFSET_CROSSHAIRS);
						break;
					}
				case "Wrench":
					{
						Input.SetCustomMouseCursor(TextureArrow, offset: Vector2.Zero);
						Local.Hide();
						return;
					}
				case "Farmer's Glove":
					{
						// The highlight variants appear whenever InputManager reports an actor
						// that can be picked up, whether or not the button is held.
						bool thingIsNearby = InputManager.GetActorThatCanBePickedUp() != null;
						if (Input.IsActionPressed("LMB"))
						{
							if (thingIsNearby)
								Input.SetCustomMouseCursor(TextureFarmersGloveClickingHighlight, offset: CURSOR_OFFSET);
							else
								Input.SetCustomMouseCursor(TextureFarmersGloveClicking, offset: CURSOR_OFFSET);
						}
						else
						{
							if (thingIsNearby)
								Input.SetCustomMouseCursor(TextureFarmersGlovePointingHighlight, offset: CURSOR_OFFSET);
							else
								Input.SetCustomMouseCursor(TextureFarmersGlovePointing, offset: CURSOR_OFFSET);
						}
						break;
					}
				case "Electrolyzer":
					{
						Input.SetCustomMouseCursor(TextureCrosshairs, offset: CURSOR_OFFSET_CROSSHAIRS);
						break;
					}
				case "Laser":
					{
						Input.SetCustomMouseCursor(TextureCrosshairs, offset: CURSOR_OFFSET_CROSSHAIRS);
						break;
					}
				case "Rocket Launcher":
					{
						Input.SetCustomMouseCursor(TextureCrosshairs, offset: CURSOR_OFFSET_CROSSHAIRS);
						break;
					}
				case "Nuke Launcher":
					{
						Input.SetCustomMouseCursor(TextureCrosshairs, offset: CURSOR_OFFSET_CROSSHAIRS);
						break;
					}
				case "Blender Gun":
					{
						Input.SetCustomMouseCursor(getBlenderGunCursorTexture(), offset: CURSOR_OFFSET_BLENDER_GUN);
						break;
					}
				default:
					{
						Input.SetCustomMouseCursor(TextureArrow, offset: Vector2.Zero);
						return;
					}
			}
		}
		// Reached by the tool cases that break and by windows not handled above, leaving only the
		// system cursor visible.
		Local.Hide();
	}
}
