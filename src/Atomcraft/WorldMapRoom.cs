/*
 * Draws one world-map room as a 24x24-pixel texture and builds its material-search tooltip. The
 * owner checks NeedsRefresh and then calls UpdatePixels, which reads the simulation field, paints
 * the image, records per-material counts for the whole room and clears the flags that caused the
 * refresh. Init must run first, because it creates the image, texture, colour array and
 * dictionaries that every later call uses. GetTooltipText reads the counts left by the most recent
 * UpdatePixels.
 */
using System;
using System.Collections.Generic;
using Godot;

namespace Atomcraft;

public partial class WorldMapRoom : TextureRect {
	/// <summary>
	/// The image is written pixel by pixel and then copied into the texture in one Update call, so
	/// the texture stays the same size as the image created in Init.
	/// </summary>
	private Image           PixelsImage;
	private Color[,]        PixelsArray;
	/// <summary>
	/// The temp dictionary holds counts for a single map pixel and is cleared and reused for each
	/// one; the other keeps totals for the whole room until the next UpdatePixels.
	/// </summary>
	private Dictionary<short, int> TempMaterialTypeIdToCountDict;
	private Dictionary<short, int> MaterialTypeIdToCountDict;

	/// <summary>
	/// 24 map pixels times 8 tiles gives the 192-tile room side that the coordinate maths below
	/// hardcodes.
	/// </summary>
	private const int MAP_PIXEL_SCALE = 8;
	private const int ROOM_PIXEL_SIZE = 24;

	private static readonly Color SpaceBGColor = new(0.05f, 0f, 0.15f, 1f);
	private static readonly Color SkyBGColor   = new(0.4f, 0.7f, 0.8f, 1f);

	public Vector2I RoomCoords { get; private set; }

	/// <summary>
	/// Both flags are cleared at the end of UpdatePixels, so they only trigger one redraw each.
	/// </summary>
	private bool HasNotBeenRenderedThisSession = true;
	private bool HasBeenVisitedByPlayer;

	public void OnPlayerEnteredRoom() {
		HasBeenVisitedByPlayer = true;
	}

	/// <summary>
	/// Undiscovered rooms, or a missing simulation or save, never redraw. Otherwise a room redraws
	/// on its first render this session, after the player enters it, or on every check while a sim
	/// loader chunk covers one of its sample points.
	/// </summary>
	public bool NeedsRefresh {
		get {
			if (Simulation.CurrentState == null) return false;
			if (Game.SaveData_World == null) return false;
			if (Game.SaveData_World.DiscoveredRooms == null) return false;
			if (!HasBeenDiscovered()) return false;

			if (HasNotBeenRenderedThisSession) return true;
			if (HasBeenVisitedByPlayer) return true;
			if (RoomContainsSimLoader()) return true;

			return false;
		}
	}
	public bool HasBeenDiscovered() {
		if (Game.SaveData_World == null) return false;
		if (Game.SaveData_World.DiscoveredRooms == null) return false;
		// The console's `map` shows every room as if discovered.
		return WorldMap.ShowEntireMap || Game.SaveData_World.DiscoveredRooms.Contains(RoomCoords);
	}

	public WorldMapRoom Init(Vector2I roomCoords) {
		RoomCoords = roomCoords;
		// 24*24*4 = 2304 zero bytes give a transparent black RGBA8 image until the first
		// UpdatePixels.
		PixelsImage = Image.CreateFromData(ROOM_PIXEL_SIZE, ROOM_PIXEL_SIZE, false, Image.Format.Rgba8, new byte[ROOM_PIXEL_SIZE * ROOM_PIXEL_SIZE * 4]);
		Texture     = ImageTexture.CreateFromImage(PixelsImage);

		PixelsArray = new Color[ROOM_PIXEL_SIZE, ROOM_PIXEL_SIZE];
		for (int y = 0; y < PixelsArray.GetLength(0); y++) {
			for (int x = 0; x < PixelsArray.GetLength(1); x++) {
				PixelsArray[x, y] = Colors.Black;
			}
		}

		TempMaterialTypeIdToCountDict = new Dictionary<short, int>();
		MaterialTypeIdToCountDict     = new Dictionary<short, int>();

		return this;
	}

	/// <summary>
	/// Redraws the room from the world: each of the 24x24 map pixels covers 8x8 tiles and takes the colour
	/// of the material found most often there; a block with no material shows space above the atmosphere
	/// and sky below it. Also recounts the room's materials for the tooltip.
	/// </summary>
	public void UpdatePixels() {
		// Room (2,1) starts at tile (384,192); map pixel (3,5) then reads tiles x 408-415 and y
		// 232-239.
		Vector2I globalTopLeft = RoomCoords * new Vector2I(192, 192);
		SimField field = Simulation.CurrentState.Field;

		MaterialTypeIdToCountDict.Clear();
		for (int pixelY = 0; pixelY < ROOM_PIXEL_SIZE; pixelY++) {
			for (int pixelX = 0; pixelX < ROOM_PIXEL_SIZE; pixelX++) {
				int blockX = globalTopLeft.X + pixelX * MAP_PIXEL_SCALE;
				int blockY = globalTopLeft.Y + pixelY * MAP_PIXEL_SCALE;

				TempMaterialTypeIdToCountDict.Clear();
				for (int x = blockX; x < blockX + MAP_PIXEL_SCALE; x++) {
					for (int y = blockY; y < blockY + MAP_PIXEL_SCALE; y++) {
						short materialTypeId = field.Get(x, y);
						// Empty and out-of-bounds tiles count toward neither dictionary, so a
						// block made only of them keeps the EMPTY id.
						if (materialTypeId == Simulation.EMPTY || materialTypeId == Simulation.OOB) continue;
						TempMaterialTypeIdToCountDict[materialTypeId] = TempMaterialTypeIdToCountDict.GetValueOrDefault(materialTypeId) + 1;
						MaterialTypeIdToCountDict[materialTypeId] = MaterialTypeIdToCountDict.GetValueOrDefault(materialTypeId) + 1;
					}
				}

				short mostCommonMaterialTypeId = Simulation.EMPTY;
				int mostCommonCount = 0;
				foreach (KeyValuePair<short, int> entry in TempMaterialTypeIdToCountDict) {
					// Strict greater-than means a later material with an equal count does not
					// replace the earlier pick.
					if (entry.Value > mostCommonCount) {
						mostCommonMaterialTypeId = entry.Key;
						mostCommonCount = entry.Value;
					}
				}

				// When no colour is found for the chosen id, the block's global height picks space
				// above the atmosphere line and sky below it.
				if (!MaterialColorIndex.TryGetColor(mostCommonMaterialTypeId, blockX, blockY, 0, out Color color)) {
					color = Utils.TileposToGlobal(blockX, blockY).Y < ProcGen.TOP_OF_ATMOSPHERE_IN_GLOBALPOSITION ? SpaceBGColor : SkyBGColor;
				}
				PixelsArray[pixelX, pixelY] = color;
				PixelsImage.SetPixel(pixelX, pixelY, color);
			}
		}
		((ImageTexture)Texture).Update(PixelsImage);

		HasNotBeenRenderedThisSession = false;
		HasBeenVisitedByPlayer = false;
	}

	private bool RoomContainsSimLoader() {
		Vector2I globalTopLeft = RoomCoords * new Vector2I(192, 192);

		// Samples nine tiles at offsets 0, 64 and 128 on each axis; for room (1,2) that is x
		// 192/256/320 and y 384/448/512.
		for (int globalX = 0; globalX < 192; globalX += 64) {
			for (int globalY = 0; globalY < 192; globalY += 64) {
				int checkedTilePositionX = globalTopLeft.X + globalX;
				int checkedTilePositionY = globalTopLeft.Y + globalY;

				if (Simulation.SimChunkManager.IsWithinSimLoaderChunk(checkedTilePositionX, checkedTilePositionY)) {
					return true;
				}
			}
		}

		return false;
	}
	private bool RoomContainsCurrentMaterialSearch() {
		if (WorldMap.CurrentMaterialSearchTypeIds.Count == 0) return false;
		
		Vector2I globalTopLeft = RoomCoords * new Vector2I(192, 192);
		return Simulation.DoesRoomContainMaterialTypeIdFromList(globalTopLeft, WorldMap.CurrentMaterialSearchTypeIds);
	}

	/// <summary>
	/// Returns whether the search matched, plus a header line and, on a match, one "- name: count"
	/// line per searched material.
	/// </summary>
	public (bool, string) GetTooltipText() {
		string toolTipText = "";

		bool roomContainsCurrentMaterialSearch = RoomContainsCurrentMaterialSearch();

		toolTipText += (roomContainsCurrentMaterialSearch) ? Tr("TOOLTIP_WORLDMAP_MATERIAL_SEARCH_MATCHES") : Tr("TOOLTIP_WORLDMAP_NO_MATERIAL_SEARCH_MATCHES");

		if (roomContainsCurrentMaterialSearch) {
			// These counts come from the last UpdatePixels, while the match test above queries the
			// simulation directly, so a match can list no materials.
			foreach (KeyValuePair<short, int> foundMaterial in MaterialTypeIdToCountDict) {
				if (!WorldMap.CurrentMaterialSearchTypeIds.Contains(foundMaterial.Key)) continue;

				BaseMaterial mat = Utils.ToMaterial(foundMaterial.Key);
				if (mat == null) continue;

				string name = mat.GetLocalizedNameWithBackup();
				toolTipText += $"- {name}: {foundMaterial.Value}\n";
			}
		}

		return (roomContainsCurrentMaterialSearch, toolTipText);
	}
}
