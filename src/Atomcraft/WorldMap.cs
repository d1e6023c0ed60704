/*
 * Draws a 32 by 16 grid of room cells as a map of the world, placed 8 rooms down in room
 * coordinates, and tracks which cell the mouse is over. Init must run first: it fills the static
 * grid from child nodes named X_n and Y_n and sets up the icon layer, and every static method
 * reads those fields. Refresh redraws the avatar's room, any flagged rooms, and optionally every
 * discovered room, then the icons. Process runs each frame to update the avatar's room, find the
 * hovered cell and show a tooltip only during a material search.
 */
using System.Collections.Generic;
using Godot;

namespace Atomcraft;

public partial class WorldMap : Control {
	public static readonly Vector2I VisibleMapRoomOffset = new Vector2I(0, 8);
	/// <summary>
	/// With the room offset of (0, 8), this comes to (0, 1536).
	/// </summary>
	public static readonly Vector2I VisibleMapPixelOffset = VisibleMapRoomOffset * new Vector2I(192, 192); // World Map pixels are the size of a room, each room is one pixel
	private static WorldMapRoom[,] WorldMapRooms;
	private static WorldMapIcons WorldMapIcons;
	public static WorldMapRoom HoveredRoom = null;
	public static bool ShowEntireMap { get; set; } = false;
	public static bool ShowSimLoaderRooms = false;
	public static bool ShowMaterialSearchRooms = false;
	/// <summary>
	/// ShowMaterialSearch stores the caller's list itself, so later changes by the caller show up
	/// here; ClearMaterialSearch only turns the flag off and leaves the ids in place.
	/// </summary>
	public static List<short> CurrentMaterialSearchTypeIds = new List<short>();

	public static bool ToggleShowEntireMap() {
		ShowEntireMap = !ShowEntireMap;
		return ShowEntireMap;
	}

	public static bool ToggleShowPlayers() {
		return WorldMapIcons.ToggleShowPlayers();
	}

	public static bool ToggleShowShips() {
		return WorldMapIcons.ToggleShowShips();
	}

	public static bool ToggleShowSimLoader() {
		ShowSimLoaderRooms = !ShowSimLoaderRooms;
		// Without the flag, only the current room and rooms already flagged for refresh are
		// redrawn, plus the icons.
		Refresh();
		return ShowSimLoaderRooms;
	}

	public static void ShowMaterialSearch(List<short> materialTypeIds) {
		ShowMaterialSearchRooms = true;
		List<string> matNames = [];
		foreach (short typeId in materialTypeIds) {
			matNames.Add(Materials.ToMaterialName(typeId));
		}
		GD.Print($"Showing material search on world map for {materialTypeIds.Count} material type ids: {string.Join(", ", matNames)}");
		CurrentMaterialSearchTypeIds = materialTypeIds;
		// Passing true redraws every discovered room, so the search results appear across the
		// whole map at once.
		Refresh(true);
	}

	public static void ClearMaterialSearch() {
		ShowMaterialSearchRooms = false;
		Refresh(true);
	}

	public WorldMap Init() {
		WorldMapRooms = new WorldMapRoom[32, 16];
		for (int x = 0; x < WorldMapRooms.GetLength(0); x++) {
			Control xColumn = GetNode<Control>($"X_{x}");
			for (int y = 0; y < WorldMapRooms.GetLength(1); y++) {
				// Grid index (3, 2) maps to room (3, 10).
				Vector2I roomCoords = new Vector2I(x, y) + VisibleMapRoomOffset;
				WorldMapRooms[x, y] = xColumn.GetNode<WorldMapRoom>($"Y_{y}").Init(roomCoords);
			}
		}
		WorldMapIcons = GetNode<WorldMapIcons>("WorldMapIcons").Init();
		return this;
	}

	public static void Refresh(bool refreshAllDiscovered = false) {
		// Always update the current room
		WorldMapRoom currentRoom = GetCurrentRoom();
		// Null when the avatar is outside the grid; the same room can be redrawn again below if it
		// is also flagged.
		currentRoom?.UpdatePixels();

		for (int x = 0; x < WorldMapRooms.GetLength(0); x++) {
			for (int y = 0; y < WorldMapRooms.GetLength(1); y++) {
				WorldMapRoom r = WorldMapRooms[x, y];
				if (r.NeedsRefresh || (refreshAllDiscovered && r.HasBeenDiscovered())) {
					r.UpdatePixels();
				}
			}
		}

		WorldMapIcons.Refresh();
	}

	private static WorldMapRoom GetCurrentRoom() {
		Vector2I roomCoords = Utils.GetRoomCoords(Game.LocalAvatar.TilePos);
		// Room (5, 7) becomes (5, -1) and returns null.
		roomCoords -= VisibleMapRoomOffset;
		// Outside the bounds of the visible map
		if (roomCoords.X < 0 || roomCoords.X >= WorldMapRooms.GetLength(0) ||
			roomCoords.Y < 0 || roomCoords.Y >= WorldMapRooms.GetLength(1)) {
			return null;
		}
		return WorldMapRooms[roomCoords.X, roomCoords.Y];
	}

	/// Forces an update of the map room at the current avatar room location. If the avatar is outside the visible map, nothing gets updated.
	public void RefreshCurrentRoom() {
		Vector2I tilePos = Game.LocalAvatar.TilePos;
		Vector2I roomCoords = Utils.GetRoomCoords(tilePos);
		roomCoords -= VisibleMapRoomOffset;
		if (roomCoords.X < 0 || roomCoords.X >= WorldMapRooms.GetLength(0) ||
			roomCoords.Y < 0 || roomCoords.Y >= WorldMapRooms.GetLength(1)) {
			return;
		}
		WorldMapRoom r = WorldMapRooms[roomCoords.X, roomCoords.Y];
		GD.Print($"Refreshing map room at coords {r.RoomCoords} (avatar is at {tilePos})");
		r.UpdatePixels();
	}

	/// <summary>
	/// Declared with new, so it must be called directly and is not the engine's per-frame callback.
	/// </summary>
	public new void Process(float delta) {
		// If the current room isn't hovered by the mouse, update it anyway. This way it updates while the mouse is hovering outside of the window.
		WorldMapRoom currentRoom = GetCurrentRoom();
		if (currentRoom != null) {
			currentRoom.OnPlayerEnteredRoom();
		}

		WorldMapIcons.Process(delta);

		// Cleared each frame so moving the mouse off the map leaves no hovered room.
		HoveredRoom = null;
		for (int x = 0; x < WorldMapRooms.GetLength(0); x++) {
			for (int y = 0; y < WorldMapRooms.GetLength(1); y++) {
				WorldMapRoom r = WorldMapRooms[x, y];
				Rect2 rect = r.GetGlobalRect();
				Vector2 mousePos = r.GetViewport().GetMousePosition();
				if (rect.HasPoint(mousePos)) {
					HoveredRoom = r;
					// This leaves only the inner loop; the outer loop still checks the remaining
					// columns.
					break;
				}
			}
		}

		if (HoveredRoom != null && ShowMaterialSearchRooms && Utils.VisiblyContains(MapWindow.ScrollContainer, HoveredRoom) && HoveredRoom.HasBeenDiscovered()) {
			(bool showTooltip, string tooltipText) = HoveredRoom.GetTooltipText();
			if (showTooltip) {
				Gameplay.Tooltip.Show(tooltipText, GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
				// Returning here skips the Hide below so the tooltip stays up.
				return;
			}
		}

		Gameplay.Tooltip.Hide();
	}
}
