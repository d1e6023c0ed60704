using Godot;
using MessagePack;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Steamworks;

namespace Atomcraft;


public class Blueprint
{
	[NonSerialized] public bool IsUpdated = false;
	public Guid Id;
	public string Name;
	public string Author;
	public DateTime LastEdited;
	public string Description;
	public int Width => Pixels.GetLength(0);
	public int Height => Pixels.GetLength(1);

	public short[,] Pixels;
	public bool IsBuiltIn;

	public Friend? SteamOwner = null;
	public SteamId? SteamId = null;

	public Blueprint(Serializable_Blueprint serializableBlueprint)
	{
		Id = serializableBlueprint.Id;
		Name = serializableBlueprint.Name;
		Author = serializableBlueprint.Author;
		LastEdited = serializableBlueprint.LastEdited;
		Description = serializableBlueprint.Description;

		// Create a dictionary to map internal ID to current material type ID
		Dictionary<short, short> internalIdToCurrentMaterialTypeId = [];

		// Populate the mapping dictionary
		foreach (var N_I in serializableBlueprint.NameToInternalId)
		{
			short currentMaterialTypeId = Materials.ToMaterialTypeId(N_I.Key, false);
			// If the material name doesn't exist in the current game, map it to -1
			internalIdToCurrentMaterialTypeId[N_I.Value] = (currentMaterialTypeId != -1) ? currentMaterialTypeId : (short)-1;
		}

		// Get the dimensions of the pixel array
		int width = serializableBlueprint.Pixels.GetLength(0);
		int height = serializableBlueprint.Pixels.GetLength(1);

		// Initialize the new Pixels array
		Pixels = new short[width, height];

		// Convert the internal IDs to current material type IDs
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				short internalId = serializableBlueprint.Pixels[x, y];
				// Pixels whose internal ID is missing from the name table also become -1, which is
				// treated as air.
				short currentMaterialTypeId = internalIdToCurrentMaterialTypeId.ContainsKey(internalId) ? internalIdToCurrentMaterialTypeId[internalId] : (short)-1;
				Pixels[x, y] = currentMaterialTypeId;
			}
		}

		// If applicable, set the Steam ID field
		if (serializableBlueprint.SteamOwnerId is not null)
		{
			SteamId = new SteamId()
			{
				Value = (ulong)serializableBlueprint.SteamOwnerId,
			};
		}
	}

	/// <summary>
	/// Constructor for creating a blueprint from a selected region (start and end points).
	/// </summary>
	public Blueprint(Vector2I start, Vector2I end, bool isEditor)
	{
		int minX = Math.Min(start.X, end.X);
		int maxX = Math.Max(start.X, end.X);
		int minY = Math.Min(start.Y, end.Y);
		int maxY = Math.Max(start.Y, end.Y);

		// Set metadata
		Id = Guid.NewGuid();
		// The name suffix is a number from 100 to 999 and is not checked for uniqueness, so two
		// captures can share a name.
		string random = Random.Shared.Next(100, 1000).ToString();
		Name = "Blueprint " + random;
		Author = Game.LocalPlayerSaveData.PlayerName;
		LastEdited = DateTime.Now;

		// Initialize pixel array
		int width = maxX - minX + 1;
		int height = maxY - minY + 1;
		Pixels = new short[width, height];

		// Capture pixels from the field
		for (int x = minX; x <= maxX; x++)
		{
			for (int y = minY; y <= maxY; y++)
			{
				// The offset is cast to short, so a region wider or taller than 32767 pixels would
				// wrap the local index.
				short localX = (short)(x - minX);
				short localY = (short)(y - minY);
				short materialTypeId = Simulation.CurrentState.Field.Get(x, y);
				BaseMaterial team = materialTypeId.ToMaterial();
				// Copy the pixel in editor mode (where all pixels are copied) or if it's a non-static or built material
				if (isEditor || (team != null && (team.State != MaterialState.Static || team.IsBuilt))) 
					Pixels[localX, localY] = materialTypeId;
				// For all other cases, leave it as air
				else
					Pixels[localX, localY] = -1;
			}
		}
	}

	/// <summary>
	/// Uses the same filter as the region constructor, so a capture is only offered when it would
	/// contain at least one non-air pixel.
	/// </summary>
	public static bool DoValidPixelsExistInPotentialCaptureRegion(Vector2I start, Vector2I end, bool isEditor)
	{
		int minX = Math.Min(start.X, end.X);
		int maxX = Math.Max(start.X, end.X);
		int minY = Math.Min(start.Y, end.Y);
		int maxY = Math.Max(start.Y, end.Y);

		// Capture pixels from the field
		for (int x = minX; x <= maxX; x++)
		{
			for (int y = minY; y <= maxY; y++)
			{
				short materialTypeId = Simulation.CurrentState.Field.Get(x, y);
				BaseMaterial team = materialTypeId.ToMaterial();
				// A pixel is valid in editor mode (where all pixels are copied) or if it's a non-static or built material
				if (isEditor || (team != null && (team.State != MaterialState.Static || team.IsBuilt)))
					return true;
			}
		}
		return false;
	}

	// Editor only
	public void Build(Vector2I tilePos, OrientationState orientation, bool overwrite = false)
	{
		// Apply transformations based on orientation
		short[,] transformedPixels = Utils.ApplyTransformations(Pixels, orientation);

		int width = transformedPixels.GetLength(0);
		int height = transformedPixels.GetLength(1);

		// Iterate through the transformed pixels and build the blueprint
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				short materialTypeId = transformedPixels[x, y];

				// Only build if the materialTypeId is not empty (-1)
				if (materialTypeId != -1)
				{
					// Apply orientation transformation to the materialTypeId
					materialTypeId = materialTypeId.ApplyOrientationToMaterialTypeId(orientation);

					ClientMsg_EditorPaintbrush.SendMessage(
						Game.LocalPlayerId,
						tilePos + new Vector2I(x, y),
						EditorToolBrushType.OnePixel,
						1,
						materialTypeId,
						overwrite,
						Game.Tick
					);
				}
			}
		}
	}

	/// <summary>
	/// Fails on the first material the player cannot afford; an empty cost list can always be
	/// afforded.
	/// </summary>
	public bool CanAfford(SimPlayerSnapshot playerSnapshot, Vector2I tilePos, OrientationState orientation)
	{
		List<MaterialCost> materialCost = GetMaterialCost(tilePos, orientation);
		bool canAfford = true;
		foreach (var cost in materialCost)
		{
			if (!playerSnapshot.CanAffordMaterialCost(cost))
			{
				canAfford = false;
				break;
			}
		}
		return canAfford;
	}

	public bool TrySpendCost(SimPlayerSnapshot playerSnapshot, Vector2I tilePos, OrientationState orientation)
	{
		List<MaterialCost> materialCost = GetMaterialCost(tilePos, orientation);
		// A maxSpend of -1 is passed along with the full cost list.
		return playerSnapshot.TrySpendMaterialCosts(materialCost, numberRequired: -1);
	}

	/// <summary>
	/// Only pixels landing on empty field cells are charged. Built materials cost one unit of the
	/// material they mine into, and other materials cost one unit of themselves. For example, three
	/// built pixels that each mine into the same dust, placed on empty cells, add a cost of 3 of
	/// that dust.
	/// </summary>
	public List<MaterialCost> GetMaterialCost(Vector2I startPos, OrientationState orientation)
	{
		Dictionary<short, MaterialCost> materialCosts = [];
		// The pixels are oriented as Build places them, so each one is checked at its own cell.
		short[,] transformedPixels = Utils.ApplyTransformations(Pixels, orientation);
		int width = transformedPixels.GetLength(0);
		int height = transformedPixels.GetLength(1);

		// Iterate through the blueprint pixels
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				short materialTypeId = transformedPixels[x, y];

				// Skip air pixels
				if (materialTypeId != -1)
				{
					// Calculate target position
					Vector2I targetPos = startPos + new Vector2I(x, y);

					// Only count against if the target position is empty in the field
					if (Simulation.CurrentState.Field.Get(targetPos.X, targetPos.Y) == -1)
					{
						BaseMaterial material = materialTypeId.ToMaterial();
						if (material != null)
						{
							if (material.IsBuilt)
							{
								// Built materials with no mined-into material, or one set to -1,
								// add nothing to the cost.
								if (material.MinesInto != null && material.MinesInto != -1)
								{
									short dustId = material.MinesInto.Value;
									BaseMaterial dust = dustId.ToMaterial();
									if (dust != null)
									{
										if (materialCosts.ContainsKey(dustId))
											materialCosts[dustId] = new MaterialCost(dustId, materialCosts[dustId].Amount + 1);
										else
											materialCosts[dustId] = new MaterialCost(dustId, 1);
									}
								}
							}
							else
							{
								if (materialCosts.ContainsKey(materialTypeId))
									materialCosts[materialTypeId] = new MaterialCost(materialTypeId, materialCosts[materialTypeId].Amount + 1);
								else
									materialCosts[materialTypeId] = new MaterialCost(materialTypeId, 1);
							}
						}
					}
				}
			}
		}

		return [.. materialCosts.Values];
	}


	public ImageTexture CreateTexture()
	{
		// Create an image with the same dimensions as the pixel array
		Image image = Image.CreateEmpty(Pixels.GetLength(0), Pixels.GetLength(1), false, Image.Format.Rgba8);
		image.Fill(Colors.Transparent);

		// Iterate through the pixel array and set the colors in the image
		for (int y = Pixels.GetLength(1) - 1; y >= 0; y--)
		{
			for (int x = 0; x < Pixels.GetLength(0); x++)
			{
				short materialTypeId = Pixels[x, y];
				BaseMaterial team = materialTypeId.ToMaterial();
				// Colours are read at the current animation tick, so animated materials are fixed
				// to that frame in the texture.
				if (team is not null && MaterialColorIndex.TryGetColor(materialTypeId, x, y, Gameplay.AnimTick, out Color color))
				{
					image.SetPixel(x, y, color);
				}
				else
				{
					image.SetPixel(x, y, Colors.Transparent);
				}
			}
		}

		return ImageTexture.CreateFromImage(image);
	}


	public string GetFilePath()
	{
		return $"user://Blueprints/{Id}.json";
	}
	public void SaveBlueprintToDisk()
	{
		Blueprints.SaveBlueprintToDisk(Id);
	}
	public BlueprintStatus GetBlueprintStatus()
	{
		if(IsBuiltIn)
			return BlueprintStatus.BuiltIn;
		else if (Blueprints.IsOnDisk(Id))
		{
			// Compares against the copy held in the dictionary. Unsaved changes are shown when
			// that copy is older than this one, or when this one is flagged IsUpdated.
			if (Blueprints.Dict.TryGetValue(Id, out Blueprint value) && (value.LastEdited < LastEdited || IsUpdated))
				return BlueprintStatus.OnDiskUnsavedChanges;
			
			return BlueprintStatus.OnDisk;
		}
		else
			return BlueprintStatus.LocalOnly;
	}
	public Texture2D GetStatusTexture()
	{
		switch (GetBlueprintStatus())
		{
			case BlueprintStatus.BuiltIn:
				return Textures.UIStatusCheckmarkTexture;
			case BlueprintStatus.OnDisk:
				return Textures.UIStatusCheckmarkTexture;
			case BlueprintStatus.OnDiskUnsavedChanges:
				return Textures.UIStatusExclamationMarkTexture;
			case BlueprintStatus.LocalOnly:
				return Textures.UIStatusXTexture;
		}
		return null;
	}
	public Texture2D GetCloudStatusTexture(BlueprintCloudStatus cloudStatus)
	{
		switch (cloudStatus)
		{
			case BlueprintCloudStatus.InCloud:
				return Textures.UIStatusCheckmarkTexture;
			case BlueprintCloudStatus.Uploading:
				return Textures.UIStatusCheckmarkTexture;
			case BlueprintCloudStatus.NotInCloud:
				return Textures.UIStatusXTexture;
		}
		return null;
	}
}
