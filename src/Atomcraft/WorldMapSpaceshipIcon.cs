/*
 * Shows a character or spaceship marker on the world map and lets the player click a repaired
 * spaceship to teleport there. Init must run before Process, because it fetches the child
 * TextureRect and Button and wires the click handler. The owner is expected to call
 * SetTilePosition to place the icon and Process each frame to handle scaling, visibility and the
 * hover tooltip.
 */
using System;
using Godot;

namespace Atomcraft;

public partial class WorldMapSpaceshipIcon : Control {
	private TextureRect TextureRect;
	private Button      Button;

	private float BlinkOffset;

	private Vector2I TilePosition;

	private CharacterTypeIndex Index;
	private bool               IsSpaceship;

	private bool OverrideVisibilityAndHide;

	/// <summary>
	/// Passing true hides the icon on the next Process.
	/// </summary>
	public void OverrideAndHide(bool visible) {
		OverrideVisibilityAndHide = visible;
	}
	public bool IsHovered() {
		var mousePos      = GetGlobalMousePosition();
		var buttonRect    = TextureRect.GetGlobalRect();
		return buttonRect.HasPoint(mousePos);
	}
	
	public WorldMapSpaceshipIcon Init(CharacterTypeIndex index, bool isSpaceship, string texturePath, float blinkOffset) {
		Index   = index;
		IsSpaceship = isSpaceship;
		
		TextureRect         = GetNode<TextureRect>("TextureRect");
		TextureRect.Texture = ResourceLoader.Load<Texture2D>(texturePath);

		Button         = GetNode<Button>("Button");
		// The handler is added on every call, so calling Init twice would teleport twice per
		// click.
		Button.Pressed += OnButtonPressed;

		BlinkOffset = blinkOffset;

		return this;
	}
	private void OnButtonPressed() {
		// Only spaceship icons respond, and an unrepaired ship ignores the click.
		if (!IsSpaceship) return;
		
		if (Utils.IsSpaceshipRepaired(Index)) {
			if (Index == CharacterTypeIndex.Human) { //          Player Spaceship
				Game.LocalAvatar.GlobalPosition = Game.World.Spaceship.GlobalPosition;
			} else { //                                              NPC Spaceship
				NPCSpaceship spaceship          = Game.World.Spaceships.GetSpaceship(Index);
				Game.LocalAvatar.GlobalPosition = spaceship.GlobalPosition;
			}

			Audio.Play(AudioCueTypes.TELEPORT);
			Gameplay.SetCurrentWindowId(WindowId.None);
		}
	}

	public void SetTilePosition(Vector2I tilePosition) {
		TilePosition = tilePosition;
		Position     = WorldMapIcons.GetWorldMapPositionFromTilePos(TilePosition);
	}

	public void Process(float delta) {
		if (Game.SaveData_World == null || Game.LocalAvatar == null || !Game.SaveData_World.DiscoveredRooms.Contains(Utils.GetRoomCoords(TilePosition))) {
			TextureRect.Visible = false;
			return;
		}

		// Counter-scales against zoom so the icon keeps a steady on-screen size: at zoom 2 the
		// scale is 0.333.
		Scale = 0.666f / MapWindow.Zoom * Vector2.One;

		// When the icon is scrolled out of view, Process returns here and leaves the previous
		// visibility unchanged.
		if (!Utils.VisiblyContains(MapWindow.ScrollContainer, this)) return;

		if (OverrideVisibilityAndHide) {
			TextureRect.Visible = false;
			return;
		}

		TextureRect.Visible = true;
		
		// The tooltip appears 16 pixels right of and below the cursor, and only for spaceships.
		if (IsHovered() && IsSpaceship) {
			Gameplay.WorldmapSpaceshipTooltip.Show(Index, GetGlobalMousePosition() + new Vector2(16, 16));
		}
	}
}
