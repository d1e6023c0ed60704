using System;
using Godot;

namespace Atomcraft;

public static class Tilesets
{
	private const int TILES_PER_ROW = 64;

	private const int TILE_SIZE = 8;

	private const int ATLAS_SIZE = 512;

	/// <summary>
	/// Returns pixel coordinates. Index 70 gives x = 6 * 8 = 48 and y = 1 * 8 = 8.
	/// </summary>
	private static Vector2I GetAtlasCoords(int index, int tilesPerRow, int tileSize)
	{
		int x = index % tilesPerRow * tileSize;
		int y = index / tilesPerRow * tileSize;
		return new Vector2I(x, y);
	}

	private static Vector2I GetTileCoords(int index, int tilesPerRow)
	{
		int x = index % tilesPerRow;
		int y = index / tilesPerRow;
		return new Vector2I(x, y);
	}

	/// <summary>
	/// Public form of the tile-coordinate mapping with 64 tiles per row, so index 70 maps to tile
	/// (6, 1).
	/// </summary>
	public static Vector2I GetTileCoords(int index)
	{
		int x = index % 64;
		int y = index / 64;
		return new Vector2I(x, y);
	}

	private static void RefreshTileSetAsset(string tileSetName)
	{
		TileSet tileSet = new TileSet();
		TileSetAtlasSource tileSetAtlasSource = new TileSetAtlasSource();
		GD.Print($"Creating tileset: {tileSetName} with {Atomcraft.Materials.Count} materials");
		// 512 / 8 = 64 squares per side, so the image has room for 64 * 64 = 4096 materials.
		Image image = Image.CreateEmpty(512, 512, mipmaps: false, Image.Format.Rgba8);
		for (short num = 0; num < Atomcraft.Materials.Count; num++)
		{
			BaseMaterial bm = Atomcraft.Materials.TryGetBaseMaterial(num);
			Vector2I atlasCoords = GetAtlasCoords(num, 64, 8);
			GD.Print($"Material: {bm.Name} Color: {bm.Color} Atlas Coords: {atlasCoords}");
			image.FillRect(new Rect2I(atlasCoords.X, atlasCoords.Y, 8, 8), bm.Color);
		}
		Texture2D texture = ImageTexture.CreateFromImage(image);
		tileSetAtlasSource.Texture = texture;
		tileSetAtlasSource.TextureRegionSize = new Vector2I(8, 8);
		for (short num2 = 0; num2 < Atomcraft.Materials.Count; num2++)
		{
			Vector2I vector2I = GetTileCoords(num2, 64);
			if (tileSetAtlasSource.HasTile(vector2I))
			{
				tileSetAtlasSource.RemoveTile(vector2I);
				GD.Print($"Removed existing tile at {vector2I}");
			}
			// A tile that fails is logged and skipped, so the remaining tiles are still created
			// and the tileset is still saved.
			try
			{
				tileSetAtlasSource.CreateTile(vector2I);
			}
			catch (Exception ex)
			{
				GD.PrintErr($"Error creating tile at {vector2I}: {ex.Message}");
			}
		}
		tileSet.AddSource(tileSetAtlasSource);
		ResourceSaver.Save(tileSet, "res://Art/" + tileSetName + ".tres");
	}

	private static void RefreshHeatmapTileSetAsset()
	{
		ResourceLoader.Load<Gradient>("res://Art/Gradients/HeatmapColors.tres");
	}

	public static void Init()
	{
	}
}
