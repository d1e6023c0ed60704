using Godot;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

namespace Atomcraft;

/// <summary>
/// The FileManager class is responsible for loading and saving game data
/// as well as writing to local logs.
/// </summary>
public static class FileManager {
	private const string DEVICE_SETTINGS_FILEPATH = "user://DeviceSettings.json";

	/// <summary>
	/// Max number of backup copies of world headers.
	/// </summary>
	private const int MAX_WORLD_BACKUPS = 5;

	/// <summary>
	/// Directory where blueprint files are stored.
	/// Use this to look for .json files that contain blueprint data. 
	/// </summary>
	public const string BLUEPRINT_DIRECTORY = "user://Blueprints/";

	/// <summary>
	/// A dictionary that stores the last loaded time for each file.
	/// This is used to track changes made using hot reloading.
	/// </summary>
	private static Dictionary<string, ulong> LastLoadedTimes = new();

	public static void Init() {
	}


	#region Noise and Generation Maps
	//RNGVolume and PositionalTable are saved as JSON files in the user directory
	//and loaded from the game's data resources.
	//PositionalTable is a 2D array of integers.
	//RNGVolume is a 3D array of integers.

	/// <summary>
	/// Saves the RNG volume to a JSON file.
	/// </summary>
	/// <param name="volume"></param>
	public static void SaveRNGVolume(int[,,] volume) {
		string filePath = "user://RNGVolume.json";
		string json = JsonConvert.SerializeObject(volume, Newtonsoft.Json.Formatting.None);
		SaveFile(filePath, json);
	}

	/// <summary>
	/// Saves the positional table in the user directory.
	/// </summary>
	/// <param name="table"></param>
	public static void SavePositionalTable(int[,] table) {
		string filePath = "user://PositionalTable.json";
		string json = JsonConvert.SerializeObject(table, Newtonsoft.Json.Formatting.None);
		SaveFile(filePath, json);
	}

	/// <summary>
	/// Loads the RNG volume from a JSON file.
	/// </summary>
	/// <returns></returns>
	public static int[,,] LoadRNGVolume() {
		string filePath = "res://Data/RNGVolume.json";
		if (!LoadFile(filePath, out string json)) {
			GD.PrintErr("Failed to load RNGVolume file: " + filePath);
			return null;
		}
		return JsonConvert.DeserializeObject<int[,,]>(json);
	}

	/// <summary>
	/// Loads the positional table from a JSON file.
	/// </summary>
	/// <returns></returns>
	public static int[,] LoadPositionalTable() {
		string filePath = "res://Data/PositionalTable.json";
		if (!LoadFile(filePath, out string json)) {
			GD.PrintErr("Failed to load PositionalTable file: " + filePath);
			return null;
		}
		return JsonConvert.DeserializeObject<int[,]>(json);
	}
	#endregion



	#region Settings
	/// <summary>
	/// Loads device settings from a JSON file on the device.
	/// </summary>
	public static void LoadDeviceSettings() {
		//If no saved settings exist, initialize new device settings
		if (!LoadFile(DEVICE_SETTINGS_FILEPATH, out string json)) {
			GD.PrintErr("Failed to load DeviceSettings file: " + DEVICE_SETTINGS_FILEPATH);
			Game.DeviceSettings = new SaveData_Device();
		} else {
			// A file holding only null deserializes to null, which is replaced with default
			// settings.
			Game.DeviceSettings = JsonConvert.DeserializeObject<SaveData_Device>(json);
			if (Game.DeviceSettings == null) {
				GD.PrintErr("Failed to deserialize DeviceSettings from JSON.");
				Game.DeviceSettings = new SaveData_Device();
			}
		}
	}

	/// <summary>
	/// Saves the current device settings to a JSON file on the device.
	/// Immediately serializes the current settings and stores the string.
	/// </summary>
	public static void SaveDeviceSettings() {
		if (Game.DeviceSettings == null) {
			GD.PrintErr("FileManager->SaveDeviceSettings: No device settings to save.");
			return;
		}

		//Get the current window ID and store it in the device settings.
		int windowId = Game.Instance.GetWindow().GetWindowId();
		Game.DeviceSettings.ActiveWindowId = windowId;

		string filePath = DEVICE_SETTINGS_FILEPATH;
		string json = JsonConvert.SerializeObject(Game.DeviceSettings, Newtonsoft.Json.Formatting.None);
		SaveFile(filePath, json);
	}
	#endregion



	#region Profile Management
	/// <summary>
	/// Gets the profiles from the user directory.
	/// </summary>
	/// <param name="max_profiles_to_return"></param>
	/// <returns></returns>
	public static List<SaveData_Profile> GetProfiles(int max_profiles_to_return = -1) {
		string dirPath = "user://";
		if (!DirAccess.DirExistsAbsolute(dirPath)) {
			GD.PrintErr("Profile directory does not exist: " + dirPath);
			return null;
		}

		DirAccess dir = DirAccess.Open(dirPath);
		dir.ListDirBegin();

		List<SaveData_Profile> profiles = new();

		string fileName;
		while ((fileName = dir.GetNext()) != "") {
			if (fileName.EndsWith(".profile")) {
				GD.Print("Found profile: " + fileName);

				string filePath = dirPath + fileName;
				if (LoadJsonFile<SaveData_Profile>(filePath, out SaveData_Profile profile)) {
					profiles.Add(profile);
					// -1 means no limit. A limit of 0 still returns one profile, because the count
					// is only compared after an add.
					if (max_profiles_to_return != -1 && profiles.Count >= max_profiles_to_return) {
						break;
					}
				} else {
					GD.PrintErr("Failed to load profile: " + filePath);
				}
			}
		}

		if (profiles.Count == 0) {
			GD.Print("No profiles found.");
		} else {
			GD.Print($"Found {profiles.Count} profiles.");
		}

		dir.ListDirEnd();
		return profiles;
	}

	/// <summary>
	/// Saves the provided profile to a JSON file in the user directory.
	/// </summary>
	/// <param name="profile"></param>
	public static void SaveProfile(SaveData_Profile profile) {
		if (profile == null) {
			GD.PrintErr("FileManager->SaveProfile: No profile provided to save.");
			return;
		}
		// The profile file name is the player name. Two profiles with the same name share one
		// file, and the later save replaces the earlier one.
		string filePath = "user://" + profile.PlayerName + ".profile";
		SaveProfile(filePath, profile);
	}

	/// <summary>
	/// Saves the provided profile to a JSON file at the specified file path.
	/// </summary>
	/// <param name="filePath"></param>
	/// <param name="profile"></param>
	public static void SaveProfile(string filePath, SaveData_Profile profile) {
		string json = JsonConvert.SerializeObject(profile);
		GD.Print(json);
		SaveFile(filePath, json);
	}

	/// <summary>
	/// Deletes the current player profile from the user directory.
	/// </summary>
	public static void ErasePlayer(SaveData_Profile playerProfile) {
		if (playerProfile == null) {
			GD.PrintErr("No player selected to delete.");
			return;
		}

		string fileName = "user://" + playerProfile.PlayerName + ".profile";
		if (FileAccess.FileExists(fileName)) {
			DirAccess.Open("user://").Remove(fileName);
			GD.Print("Deleted player profile: " + fileName);
		} else {
			GD.PrintErr("Player profile not found: " + fileName);
		}
	}
	#endregion



	#region World Management
	public static List<SaveData_World> GetWorlds(int max_worlds_to_return = -1) {
		string rootDirPath = "user://Worlds/";
		if (!DirAccess.DirExistsAbsolute(rootDirPath)) {
			// The worlds root is created on first use, so an empty list is returned rather than
			// null on a fresh install.
			var result = DirAccess.MakeDirAbsolute(rootDirPath);
			if (result != Error.Ok) {
				GD.PrintErr("Failed to create world directory: " + rootDirPath);
				return null;
			} else {
				GD.Print("Created world directory: " + rootDirPath);
			}
		}

		DirAccess dir = DirAccess.Open(rootDirPath);
		dir.ListDirBegin();

		List<SaveData_World> worlds = new();

		string folderName;
		while ((folderName = dir.GetNext()) != "") {
			if (folderName != "." && folderName != "..") {
				// Only directories count as worlds. Each must hold a header named after the
				// folder, such as Worlds/Foo/Foo.world.
				if (!dir.CurrentIsDir()) continue;

				GD.Print("Found world: " + folderName);

				string worldFolderPath = rootDirPath + folderName + "/";
				string worldFilePath = worldFolderPath + folderName + ".world";
				if (LoadJsonFile<SaveData_World>(worldFilePath, out SaveData_World world)) {
					worlds.Add(world);
					// -1 means no limit. As with profiles, 0 still returns one world.
					if (max_worlds_to_return != -1 && worlds.Count >= max_worlds_to_return) {
						break;
					}
				} else {
					GD.PrintErr("Failed to load world: " + worldFilePath);
				}
			}
		}

		if (worlds.Count == 0) {
			GD.Print("No worlds found.");
		} else {
			GD.Print($"Found {worlds.Count} worlds.");
		}

		dir.ListDirEnd();

		return worlds;
	}

	public static void SaveWorldHeader(SaveData_World world) {
		GD.Print("Saving world header for: " + world.Name);
		string filePath = world.GetWorldHeaderFilePath();

		// Record "last played" moment to now
		world.LastPlayedTime = DateTime.Now;

		// Serialize the world data to JSON
		string json = JsonConvert.SerializeObject(world);

		// Ensure the directory exists
		if (!EnsureWorldDirExists(world)) {
			GD.PrintErr("SaveWorld failed: directory for world couldn't be created.");
			return;
		}

		// Rotation moves the current header to .backup1 before the new one is written. Until
		// SaveFile succeeds, no .world file exists and only the backups hold the previous header.
		RotateWorldHeaderBackups(filePath);
		SaveFile(filePath, json);
	}

	/// <summary>
	/// Rotates world header backups. 
	/// Example: if filePath = "foo.world" and MAX_WORLD_BACKUPS = 3,
	/// this will rename:
	///    foo.world.backup3 -> remove
	///    foo.world.backup2 -> foo.world.backup3
	///    foo.world.backup1 -> foo.world.backup2
	///    filePath          -> foo.world.backup1
	/// Finally, foo.world is removed so it can be replaced by a new file.
	/// </summary>
	private static void RotateWorldHeaderBackups(string filePath) {
		// If the original file doesn't exist, nothing to rotate
		if (!FileAccess.FileExists(filePath))
			return;

		// 1) Remove the oldest backup (MAX_WORLD_BACKUPS) if it exists
		string oldestBackup = $"{filePath}.backup{MAX_WORLD_BACKUPS}";
		// The oldest backup is removed first so the rename of backup4 to backup5 has a free
		// target.
		if (FileAccess.FileExists(oldestBackup)) {
			Error removeErr = DirAccess.RemoveAbsolute(oldestBackup);
			if (removeErr != Error.Ok) {
				GD.PrintErr($"RotateWorldHeaderBackups: failed to remove oldest backup: {oldestBackup}. Error: {removeErr}");
			}
		}

		// 2) For i from (MAX_WORLD_BACKUPS - 1) down to 1:
		//    rename world.backup{i} -> world.backup{i+1}
		for (int i = MAX_WORLD_BACKUPS - 1; i >= 1; i--) {
			string sourcePath = $"{filePath}.backup{i}";
			string destinationPath = $"{filePath}.backup{i + 1}";

			if (FileAccess.FileExists(sourcePath)) {
				Error renameErr = DirAccess.RenameAbsolute(sourcePath, destinationPath);
				if (renameErr != Error.Ok) {
					GD.PrintErr($"RotateWorldHeaderBackups: failed to rename {sourcePath} to {destinationPath}. Error: {renameErr}");
				}
			}
		}

		// 3) Rename the original file (e.g. foo.world) -> foo.world.backup1
		string backup1Path = filePath + ".backup1";
		// After this rename the header path is free for SaveFile. If the rename fails, SaveFile
		// overwrites the original in place.
		Error originalRenameErr = DirAccess.RenameAbsolute(filePath, backup1Path);
		if (originalRenameErr != Error.Ok) {
			GD.PrintErr($"RotateWorldHeaderBackups: failed to rename {filePath} to {backup1Path}. Error: {originalRenameErr}");
		}
	}

	static private WorldGenerationDelegate GetWorldGenerationDelegate(string planetTypeBaseName) {
		return planetTypeBaseName switch {
			"cryalune" => ProcGen_Cryalune.GenerateWorldAsync,
			"ignis" => ProcGen_Ignis.GenerateWorldAsync,
			_ => ProcGen_3.GenerateWorldAsync,
		};
	}

	/// <summary>
	/// Loads or creates a planet for the specified world and returns the result.
	/// </summary>
	/// <param name="world"></param>
	/// <returns></returns>
	public static async Task<LoadOrCreatePlanetResult> LoadOrCreatePlanetAsync(SaveData_World world, SimSnapshot state) {
		PlanetType planetType;
		if (!PlanetTypes.GetByBaseName(world.PlanetTypeBaseName, out planetType)) {
			GD.PrintErr("Could not find planet type for base name: " + world.PlanetTypeBaseName);
			return LoadOrCreatePlanetResult.ErrorLoadingPlanetType;
		}

		var result = LoadOrCreatePlanetResult.Success;
		// Yielding one process frame lets the loading screen draw before the long load or
		// generation starts.
		await Game.Instance.GetTree().ToSignal(Game.Instance.GetTree(), SceneTree.SignalName.ProcessFrame);

		// First, check if the planet needs to be generated.
		SaveData_Map savedata_map;
		// Whether the planet directory exists decides between loading and generating. An empty
		// existing directory is treated as a planet to load, not to generate.
		if (DoesPlanetDirExist(world, world.PlanetTypeBaseName)) {

			// If the planet does exist, load it. 
			if (!await LoadPlanetAsync(world, world.PlanetTypeBaseName, state)) {
				result = LoadOrCreatePlanetResult.ErrorLoadingPlanet;
			}
			// The map is loaded even when segment loading failed, but the error result below
			// returns before it is applied.
			savedata_map = LoadMap(world, world.PlanetTypeBaseName);
		} else {

			// If the planet does not exist, generate it
			// with the worldgen algorithm for this planet type.
			WorldGenerationDelegate lambda = GetWorldGenerationDelegate(world.PlanetTypeBaseName);

			// The maps are assigned under the loading flag, as the load branch assigns them.
			Dictionary<string, Vector2I?> artifacts_to_save;
			List<SaveData_NPCState> npcs_to_save;
			Simulation.SetIsWorldLoading(true);
			try {
				(savedata_map, state.Field.MaterialTypeIdMap, state.Field.HeatMap,
					artifacts_to_save, npcs_to_save) = await lambda(Utils.StringToSeed(world.Name));
			} finally {
				Simulation.SetIsWorldLoading(false);
			}

			world.ArtifactLocations = artifacts_to_save;
			world.NPCStates = npcs_to_save;

			// Start the new world's session time at 150
			world.SessionTime = 150;

			// Save the new planet
			SavePlanet(world, state, forceSaveAllSegments: true);
			SaveMap(world, world.PlanetTypeBaseName, savedata_map);
			SaveWorldHeader(world);
		}

		await Game.Instance.GetTree().ToSignal(Game.Instance.GetTree(), SceneTree.SignalName.ProcessFrame);

		// If the above function returned a non-success result, return it here.
		// This typically means the planet could not be loaded or created.
		if (result != LoadOrCreatePlanetResult.Success) {
			// On failure, the map, background, boundaries and spawn rules are left untouched.
			return result;
		}

		if (savedata_map != null) {
			// Get details from saved map and apply them to the overworld.
			Game.LoadMapData(savedata_map);

			GD.Print("LoadOrCreatePlanetAsync->Setting spaceship home position: " + savedata_map.SpaceshipPosition.ToString());
			// The spaceship home comes from the map file, so it is only set when a map was loaded
			// or generated.
			Game.World.Spaceship.SetHomePosition(savedata_map.SpaceshipPosition);
		}

		//Refresh chunk origins
		Simulation.RefreshChunkOrigins();
		Client.Background.Load(planetType);

		// Update the boundaries of the world
		Boundaries.Update(Simulation.WorldSize);

		// Ambient spawn rules are cleared first so the rules of the previous planet do not carry
		// over.
		SpawnManager.ClearAmbientSpawnRules();
		SpawnManager.AddAmbientSpawnRules(planetType.AmbientSpawnRules);
		return result;
	}

	public static LoadOrCreatePlanetResult LoadOrCreatePlanet(SaveData_World world, SimSnapshot state) {
		PlanetType planetType;
		if (!PlanetTypes.GetByBaseName(world.PlanetTypeBaseName, out planetType)) {
			GD.PrintErr("Could not find planet type for base name: " + world.PlanetTypeBaseName);
			return LoadOrCreatePlanetResult.ErrorLoadingPlanetType;
		}
		var result = LoadOrCreatePlanetResult.Success;

		SaveData_Map savedata_map = null;

		// A planet that exists is loaded here; a new one is generated by the async version, as
		// generation takes frames.
		if (DoesPlanetDirExist(world, world.PlanetTypeBaseName)) {
			LoadPlanet(world, world.PlanetTypeBaseName, state);
			savedata_map = LoadMap(world, world.PlanetTypeBaseName);
		} else {
			_ = LoadOrCreatePlanetAsync(world, state);
			return result;
		}

		// If the above function returned a non-success result, return it here.
		// This typically means the planet could not be loaded or created.
		if (result != LoadOrCreatePlanetResult.Success) {
			return result;
		}

		if (savedata_map != null) {
			// Get details from saved map and apply them to the overworld.
			Game.LoadMapData(savedata_map);

			GD.Print("LoadOrCreatePlanet->Setting spaceship home position: " + savedata_map.SpaceshipPosition.ToString());
			Game.World.Spaceship.SetHomePosition(savedata_map.SpaceshipPosition);
		}

		//Refresh chunk origins
		Simulation.RefreshChunkOrigins();
		Client.Background.Load(planetType);

		// Update the boundaries of the world
		Boundaries.Update(Simulation.WorldSize);

		return result;
	}

	/// <summary>
	/// Loads all black planet segments from the specified world and planet base name.
	/// </summary>
	/// <param name="world"></param>
	/// <returns></returns>
	public static async Task<bool> LoadPlanetAsync(SaveData_World world, string planetBasename, SimSnapshot state) {
		// reject operation if saving or loading is in progress in Simulation
		// both of these checks are redundant since LoadWorldAsync is supposed to be called after those are done,
		// but better safe than sorry
		if (Simulation.IsWorldSaving || Simulation.IsWorldLoading) {
			if (Simulation.IsWorldSaving) {
				GD.PrintErr("LoadPlanetAsync failed: a save is already in progress.");
			}
			if (Simulation.IsWorldLoading) {
				GD.PrintErr("LoadPlanetAsync failed: world is currently loading, cannot load planet.");
			}
			return false;
		}
		// The flag is cleared in finally, so every return and exception below releases it.
		Simulation.SetIsWorldLoading(true);
		try {
			// Ensure the directory exists
			if (!EnsurePlanetSegmentDirExists(world, planetBasename)) {
				GD.PrintErr("LoadPlanet failed: directory for world couldn't be created.");
				return false;
			}


			// Check if the planet type is valid
			if (!PlanetTypes.GetByBaseName(planetBasename, out var planetType)) {
				GD.PrintErr("LoadPlanet failed: planet type not found: " + planetBasename);
				return false;
			}

			// Load up the planet's material lookup table (if it exists)
			// It's very important to remeber that the dictionary KEY is the NAME OF THE MATERIAL
			// and the dictionary VALUE is the ID FOR THAT MATERIAL ON THIS UNIQUE PLANET.
			Dictionary<short, string> swappedLookupTable = null;
			// The world-wide table is optional. Without it, each segment must carry its own table
			// or its cells decode to -1.
			if (LoadJsonFile(world.GetLookupTableFilePath(planetBasename), out Dictionary<string, short> localLookupTable)) {
				GD.Print("LoadPlanet: lookup table found for planet: " + planetBasename);
				// The file maps name to id. Inverting it gives id to name for decoding pixels. If
				// two names share one id, ToDictionary throws, and the catch below turns that into
				// a failed load.
				swappedLookupTable = localLookupTable.ToDictionary(kvp => kvp.Value, kvp => kvp.Key);
			}

			// Initialize main simulation grid data with the correct size
			lock (Simulation.CurrentState.Field.StructureLock) {
				// Width times height cells in one flat array, for example 1920*1280 = 2457600
				// entries each for ids and heat.
				Simulation.CurrentState.Field.MaterialTypeIdMap = new short[planetType.WidthInCells * planetType.HeightInCells];
				Simulation.CurrentState.Field.HeatMap = new short[planetType.WidthInCells * planetType.HeightInCells];
			}

			// Segments are 192x128 cells. Integer division drops any remainder, so a width of 2000
			// gives 10 columns and the last 80 cells are never loaded.
			int segmentsPerRow = Simulation.WorldWidth / 192;
			int segmentsPerColumn = Simulation.WorldHeight / 128;
			int totalNumberOfSegments = segmentsPerRow * segmentsPerColumn;
			for (int x = 0; x < segmentsPerRow; x++) {
				for (int y = 0; y < segmentsPerColumn; y++) {
					int x_origin = x * 192;
					int y_origin = y * 128;

					LoadPlanetSegment(world, planetType, x_origin, y_origin, state, swappedLookupTable);

					// Yield every 15 chunks to avoid hogging  frame
					int nChunksDone = (x * segmentsPerColumn) + y + 1;
					float progress = ((float)nChunksDone) / totalNumberOfSegments;
					LoadingScreen.Instance.SetProgress(progress);
					// The loop yields one frame after every 15th segment. The remaining segments
					// after the last multiple of 15 finish without a further yield.
					if (nChunksDone % 15 == 0) {
						await Game.Instance.GetTree().ToSignal(Game.Instance.GetTree(), SceneTree.SignalName.ProcessFrame);
					}
				}
			}
		} catch (Exception e) {
			GD.PrintErr("LoadPlanetAsync failed: " + e.Message);
			return false;
		} finally {
			Simulation.SetIsWorldLoading(false);
		}
		return true;
	}

	public static void LoadPlanet(SaveData_World world, string planetBasename, SimSnapshot state) {
		// Ensure the directory exists
		if (!EnsurePlanetSegmentDirExists(world, planetBasename)) {
			GD.PrintErr("LoadPlanet failed: directory for world couldn't be created.");
			state = null;
			return;
		}

		// Check if the planet type is valid
		if (!PlanetTypes.GetByBaseName(planetBasename, out var planetType)) {
			GD.PrintErr("LoadPlanet failed: planet type not found: " + planetBasename);
			state = null;
			return;
		}

		// Load up the planet's material lookup table (if it exists)
		// It's very important to remeber that the dictionary KEY is the NAME OF THE MATERIAL
		// and the dictionary VALUE is the ID FOR THAT MATERIAL ON THIS UNIQUE PLANET.
		Dictionary<short, string> swappedLookupTable = null;
		if (LoadJsonFile(world.GetLookupTableFilePath(planetBasename), out Dictionary<string, short> localLookupTable)) {
			GD.Print("LoadPlanet: lookup table found for planet: " + planetBasename);
			swappedLookupTable = localLookupTable.ToDictionary(kvp => kvp.Value, kvp => kvp.Key);
		}

		// Initialize main simulation grid data with the correct size
		lock (Simulation.CurrentState.Field.StructureLock) {
			Simulation.CurrentState.Field.MaterialTypeIdMap = new short[planetType.WidthInCells * planetType.HeightInCells];
			Simulation.CurrentState.Field.HeatMap = new short[planetType.WidthInCells * planetType.HeightInCells];
		}

		// This steps by segment size directly. A partial last segment is attempted here, unlike
		// the count-based loop in the async version.
		for (int x = 0; x < Simulation.WorldWidth; x += 192) {
			for (int y = 0; y < Simulation.WorldHeight; y += 128) {
				LoadPlanetSegment(world, planetType, x, y, state, swappedLookupTable);
			}
		}
	}


	/// <summary>
	/// Loads a planet segment from a JSON file in the user directory.
	/// Note: a planet segment is 192x128.
	/// </summary>
	/// <param name="world"></param>
	/// <param name="planetType"></param>
	/// <param name="x_origin"></param>
	/// <param name="y_origin"></param>
	private static void LoadPlanetSegment(SaveData_World world, PlanetType planetType, int x_origin, int y_origin, SimSnapshot state, Dictionary<short, string> globalLookupTable) {
		// Resolves a material name from a lookup table to its ID in this world.
		// Match filters, nonmatch filters and sensors carry their base material in parentheses.
		short getCorrectMaterialTypeIdFromLookupTableName(string materialName) {
			// Filter and sensor names carry their base material in parentheses. "Match Filter
			// (Sand)" resolves via "Sand" to the match-filter offset id. A name with no valid pair
			// of parentheses falls back to the generic MATCH_FILTER id.
			if (materialName.StartsWith("Match Filter")) {
				int openIndex = materialName.IndexOf('(');
				int closeIndex = materialName.IndexOf(')');
				if (openIndex != -1 && closeIndex != -1 && closeIndex > openIndex) {
					materialName = materialName.Substring(openIndex + 1, closeIndex - openIndex - 1);
					return BaseMaterial.ToMatchFilterOffset(Materials.GetBaseMaterialId(materialName));
				}
				return Materials.MATCH_FILTER;
			}
			// "Nonmatch Filter" does not start with "Match Filter", so the two prefixes cannot
			// shadow each other.
			if (materialName.StartsWith("Nonmatch Filter")) {
				int openIndex = materialName.IndexOf('(');
				int closeIndex = materialName.IndexOf(')');
				if (openIndex != -1 && closeIndex != -1 && closeIndex > openIndex) {
					materialName = materialName.Substring(openIndex + 1, closeIndex - openIndex - 1);
					return BaseMaterial.ToNonMatchFilterOffset(Materials.GetBaseMaterialId(materialName));
				}
				return Materials.NON_MATCH_FILTER;
			}
			if (materialName.StartsWith("Sensor")) {
				int openIndex = materialName.IndexOf('(');
				int closeIndex = materialName.IndexOf(')');
				if (openIndex != -1 && closeIndex != -1 && closeIndex > openIndex) {
					materialName = materialName.Substring(openIndex + 1, closeIndex - openIndex - 1);
					return BaseMaterial.ToSensorOffset(Materials.GetBaseMaterialId(materialName));
				}
				return Materials.SENSOR;
			}
			return Materials.GetBaseMaterialId(materialName);
		}

		string filePath = world.GetPlanetSegmentFilePath(planetType.BaseName, x_origin, y_origin);
		if (!LoadFile(filePath, out string json)) {
			GD.PrintErr("Failed to load planet segment: " + filePath);
			return;
		}
		PlanetSegment segment = JsonConvert.DeserializeObject<PlanetSegment>(json);
		if (segment == null) {
			GD.PrintErr("Failed to parse JSON from file: " + filePath);
			return;
		}

		// Select which lookup table to use for segment material IDs.
		// Prefer per-segment table when present; otherwise use the global world table.
		// Without either, an empty table is used.
		Dictionary<short, string> effectiveLookupTable = new();
		// A table stored in the segment takes priority over the world-wide table, because ids are
		// only meaningful against the table saved with them.
		if (segment.LookupTable != null) {
			effectiveLookupTable = segment.LookupTable;
		} else if (globalLookupTable != null) {
			effectiveLookupTable = globalLookupTable;
		} else {
			GD.PrintErr("No lookup table found in planet segment file: " + filePath);
		}

		// Precompute the set of material IDs that appear in this 192x128 planet segment.
		// We chunk the segment into 64x64 areas (3 columns x 2 rows = 6 chunks) and record, for each chunk,
		// the unique IDs of the materials found in that part of the *planet segment*.
		// These per-chunk lists are stored in Simulation.ActiveMaterialTypeIdsPerChunkOrigin and are
		// later used by the simulation to decide which chunks to account for when simulating
		// physics. IDs are written per chunk, not as a global of the entire planet segment, so each chunk only
		// knows about material types that are actually present inside it.
		for (int x = 0; x < 192; x += 64) {
			for (int y = 0; y < 128; y += 64) {
				ChunkOrigin chunkOrigin = new(x_origin + x, y_origin + y);

				// Determine which material IDs are present in this 64x64 chunk inside this 192x128 planet segment.
				List<short> idsPresentInChunk = [];
				for (int chunkX = 0; chunkX < 64; chunkX++) {
					for (int chunkY = 0; chunkY < 64; chunkY++) {
						// Local materialID in this chunk within the current segment: 
						short materialTypeIdLocal = Convert.ToInt16(segment.PixelData[x + chunkX + ((y + chunkY) * 192)]);

						// If there is a local->name entry for this ID:
						if (effectiveLookupTable.TryGetValue(materialTypeIdLocal, out string materialTypeName)) {
							// If this material is a match filter, nonmatch filter, or sensor, convert accordingly:
							short correctId = getCorrectMaterialTypeIdFromLookupTableName(materialTypeName);

							// Only add the ID if we haven't recorded it for this chunk yet
							if (!idsPresentInChunk.Contains(correctId)) {
								idsPresentInChunk.Add(correctId);
							}
						}
					}
				}

				// Write/replace the list of material IDs that are present in this *chunk*.
				// (The list is keyed by the chunk origin and does not represent the whole planet segment.)
				Simulation.SetMaterialTypeIdsForChunkOrigin(chunkOrigin, idsPresentInChunk);
			}
		}

		// At chunk granularity we registered every material ID that appears in any of the 6 chunks.
		// Now copy that data into a pixel grid: write the real material ID at each pixel location.
		// This populates CurrentState.Field.MaterialTypeIdMap so later neighbor/physics checks are based on
		// actual world state.
		var source_pixelData = segment.PixelData;

		for (int x = 0; x < 192; x++) {
			for (int y = 0; y < 128; y++) {
				// Map segment-local coordinates -> world coordinates
				int worldX = x_origin + x;
				int worldY = y_origin + y;

				// Local material type ID from the JSON data
				short materialTypeIdLocal = Convert.ToInt16(source_pixelData[x + (y * 192)]);

				if (effectiveLookupTable == null) {
					// If no lookup table is available, we can't resolve IDs -> names,
					// so we treat the local ID as the global ID.
					state.Field.Set(worldX, worldY, materialTypeIdLocal);
					var material = Utils.ToMaterial(materialTypeIdLocal);
					if (material == null || material.DefaultTemperature == null) {
						// If no default temperature is set, use the planet type's ambient temperature.
						Temperature ambientTemperature = planetType.GetAmbientTemperature(worldY);
						state.Field.SetHeatmap(worldX, worldY, (short)ambientTemperature.Kelvin);
					} else {
						state.Field.SetHeatmap(worldX, worldY, material.DefaultTemperature.Value);
					}
				} else {
					// Resolve the local ID through the lookup table, grab the DefaultTemperature property
					// and set the heatmap to that value at (worldX, worldY)
					if (effectiveLookupTable.TryGetValue(materialTypeIdLocal, out string materialTypeName)) {
						short materialTypeId = getCorrectMaterialTypeIdFromLookupTableName(materialTypeName);
						state.Field.Set(worldX, worldY, materialTypeId);
						var material = Utils.ToMaterial(materialTypeId);
						if (material != null && material.DefaultTemperature.HasValue) {
							state.Field.SetHeatmap(worldX, worldY, material.DefaultTemperature.Value);
						} else {
							Temperature ambientTemperature = planetType.GetAmbientTemperature(worldY);
							state.Field.SetHeatmap(worldX, worldY, (short)ambientTemperature.Kelvin);
						}
					} else {
						// We don't know this ID's name, so use ID -1 ("None" material) as fallback.
						state.Field.Set(worldX, worldY, -1);
						Temperature ambientTemperature = planetType.GetAmbientTemperature(worldY);
						state.Field.SetHeatmap(worldX, worldY, (short)ambientTemperature.Kelvin);
					}
				}
			}
		}
	}

	/// <summary>
	/// Saves the actual state of the game.
	/// </summary>
	/// <param name="state"></param>
	public static void SaveGame(SimSnapshot state, bool forceSaveAllSegments = false) {
		GD.Print("FileManager -> Saving game...");
		//First, see if Game.CurrentWorld is either saving or loading.
		//If so, return without saving.
		if (Simulation.IsWorldSaving || Simulation.IsWorldLoading) {
			if (Simulation.IsWorldSaving) {
				GD.PrintErr("SaveGame failed: a save is already in progress.");
			}
			if (Simulation.IsWorldLoading) {
				GD.PrintErr("SaveGame failed: world is currently loading, cannot save game.");
			}
			return;
		}

		//Save the player head information
		//Serialize all player heads to the saved world
		GD.Print($"Saving {state.PlayerSnapshots.Count} players to world save data...");
		foreach (var playerHead in state.PlayerSnapshots) {
			// Player data is added or updated in place, so players not in this snapshot keep their
			// previous saved data.
			SaveData_Player playerData = Game.SaveData_World.AddOrUpdatePlayer(playerHead);

			//Set the player's global position from the avatar
			Avatar avatar = Avatars.GetAvatar(playerHead.PlayerId);
			if (avatar != null) {
				playerData.PlayerGlobalPosition = avatar.GlobalPosition;
			} else {
				GD.PrintErr("SaveGame failed: avatar not found for player ID " + playerHead.PlayerId);
			}
		}

		// The grid charge is truncated to int when stored.
		Game.SaveData_World.ElectricalEnergyOnGrid = (int)Simulation.ElectricityCurrentCharge;

		// Save the ship state.
		GD.Print("Saving spaceship to world save data...");
		Game.SaveData_World.UpdateSpaceship(state.SpaceshipSnapshot);

		// Save the entire actual state of the game: this writes the value to the normal user:// directory.
		Game.SaveData_World.SessionTime = (int)Simulation.SessionTime;
		Game.SaveData_World.Version = Consts.VersionName;

		//Serialize all actors to the saved world
		Game.SaveData_World.ActorSpawns = new List<ActorSpawnSaveData>();
		var actors = Game.World.Entities.GetSaveableActors();
		GD.Print($"Saving {actors.Count} actors to world save data...");
		foreach (Actor actor in actors) {
			ActorSpawnSaveData actorSpawnData = new() {
				ActorTypeName = actor.Type.Name,
				TilePosition = actor.TilePos
			};
			Game.SaveData_World.ActorSpawns.Add(actorSpawnData);
			GD.Print($"Saved actor {actor.Type.Name} at {actor.TilePos}");
		}

		// The header is written before the planet. If segment saving then fails, the header
		// already reflects the new session.
		SaveWorldHeader(Game.SaveData_World);
		SavePlanet(Game.SaveData_World, Simulation.CurrentState, forceSaveAllSegments);
	}

	/// <summary>
	/// Saves a planet to disk.
	/// </summary>
	/// <param name="planet"></param>
	public static void SavePlanet(SaveData_World world, SimSnapshot state, bool forceSaveAllSegments) {
		// Only the saving flag is checked here, so generation can save while the loading flag is
		// set.
		if (Simulation.IsWorldSaving) {
			GD.PrintErr("SavePlanet failed: world is currently saving, cannot save planet.");
			return;
		}

		// Set before the try so that finally always clears it, including on the early
		// directory-failure return.
		Simulation.SetIsWorldSaving(true);

		try {
			//Ensure the directory exists
			if (!EnsurePlanetSegmentDirExists(world, world.PlanetTypeBaseName)) {
				GD.PrintErr("SavePlanet failed: directory for world couldn't be created.");
				return;
			}

			GD.Print("Saving planet: " + world.PlanetTypeBaseName);
			// A forced save writes every segment. Otherwise only origins marked dirty by the
			// simulation are written.
			if (forceSaveAllSegments) {
				for (int x = 0; x < Simulation.WorldWidth; x += 192) {
					for (int y = 0; y < Simulation.WorldHeight; y += 128) {
						SavePlanetSegment(world, world.PlanetTypeBaseName, state, x, y);
					}
				}
			} else {
				var dirtyPlanetSegmentOrigins = Simulation.DirtyPlanetSegmentOrigins;
				GD.Print("Saving " + dirtyPlanetSegmentOrigins.Count.ToString() + " dirty planet segments...");
				foreach (Vector2I x in dirtyPlanetSegmentOrigins) {
					SavePlanetSegment(world, world.PlanetTypeBaseName, state, x.X, x.Y);
				}
			}
			// Dirty origins are cleared after either path. Segments skipped as all-zero are
			// cleared too and are not retried.
			Simulation.ResetDirtyPlanetSegmentOrigins();
		} catch (Exception e) {
			GD.PrintErr("SavePlanet failed: " + e.ToString());
		} finally {
			Simulation.SetIsWorldSaving(false);
		}
	}
	#endregion



	#region Directory Management
	/// <summary>
	/// Ensures that the necessary directories for a specific world exist.
	/// </summary>
	/// <param name="world"></param>
	private static bool EnsureWorldDirExists(SaveData_World world) {
		string worldDirPath = world.GetWorldDirPath();
		if (!DirAccess.DirExistsAbsolute(worldDirPath)) {
			var result = DirAccess.MakeDirAbsolute(worldDirPath);
			if (result != Error.Ok) {
				GD.PrintErr("Failed to create world directory: " + worldDirPath);
				return false;
			} else {
				GD.Print("Created world directory: " + worldDirPath);
			}
		}
		return true;
	}

	/// <summary>
	/// Erases a world directory and all its contents.
	/// </summary>
	/// <param name="worldButton"></param>
	/// <returns></returns>
	public static bool EraseWorldDir(WorldButton worldButton) {
		string worldDirPath = worldButton.World.GetWorldDirPath();
		if (DirAccess.DirExistsAbsolute(worldDirPath)) {
			var result = DeleteDirectoryRecursive(worldDirPath);
			if (result != Error.Ok) {
				GD.PrintErr("Failed to delete world directory: " + worldDirPath);
				return false;
			} else {
				GD.Print("Deleted world directory: " + worldDirPath);
			}
		}
		return true;
	}

	public static Error DeleteDirectoryRecursive(string absolutePath) {
		// Globalize the path in case it's a virtual resource path.
		absolutePath = ProjectSettings.GlobalizePath(absolutePath);

		if (!DirAccess.DirExistsAbsolute(absolutePath)) {
			return Error.FileNotFound;
		}

		using var dir = DirAccess.Open(absolutePath);
		if (dir == null)
			return Error.CantOpen;

		dir.ListDirBegin();
		string entry;
		// ListDirBegin skips "." and ".." by default, so the recursion never climbs to the parent.
		while ((entry = dir.GetNext()) != "") {
			string childPath = System.IO.Path.Combine(absolutePath, entry);
			if (dir.CurrentIsDir()) {
				// Recurse into the child directory.
				Error err = DeleteDirectoryRecursive(childPath);
				// The first failing child stops the delete and returns its error, leaving the rest
				// of the tree in place.
				if (err != Error.Ok)
					return err;
			} else {
				// Remove the file.
				Error err = DirAccess.RemoveAbsolute(childPath);
				if (err != Error.Ok)
					return err;
			}
		}
		dir.ListDirEnd();
		// Now that the directory is empty, remove it.
		return DirAccess.RemoveAbsolute(absolutePath);
	}

	/// <summary>
	/// Checks if planet directory exist..
	/// </summary>
	/// <param name="planetBasename"></param>
	/// <returns></returns>
	public static bool DoesPlanetDirExist(SaveData_World world, string planetBasename) {
		string planetDirPath = world.GetPlanetDirPath(planetBasename);
		if (!DirAccess.DirExistsAbsolute(planetDirPath)) {
			GD.Print("Planet directory does not exist: " + planetDirPath);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Ensures that the necessary directories for a specific world exist.
	/// </summary>
	/// <param name="world"></param>
	private static bool EnsurePlanetSegmentDirExists(SaveData_World world, string planetBasename) {
		string planetDirPath = world.GetPlanetDirPath(planetBasename);
		if (!DirAccess.DirExistsAbsolute(planetDirPath)) {
			var result = DirAccess.MakeDirAbsolute(planetDirPath);
			if (result != Error.Ok) {
				GD.PrintErr("Failed to create planet directory: " + planetDirPath);
				return false;
			} else {
				GD.Print("Created planet directory: " + planetDirPath);
			}
		}
		return true;
	}

	/// <summary>
	/// Ensures that a directory at the specified path exists.
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	private static bool EnsureDirExists(string path) {
		if (!DirAccess.DirExistsAbsolute(path)) {
			var result = DirAccess.MakeDirAbsolute(path);
			if (result != Error.Ok) {
				GD.PrintErr("Failed to create directory: " + path);
				return false;
			} else {
				GD.Print("Created directory: " + path);
			}
		}
		return true;
	}
	#endregion



	#region Material Management
	public static void SaveMaterialLookupTable(SaveData_World world, string planetBasename, SimSnapshot state) {
		// 1. Record all material IDs present in the planet
		// get a list of all materials in the planet
		List<short> materialIDs = new();
		for (int x = 0; x < Simulation.WorldWidth; x++) {
			for (int y = 0; y < Simulation.WorldHeight; y++) {
				short materialTypeId = state.Field.Get(x, y);
				// List.Contains per cell makes this scan linear in distinct ids per cell. The
				// distinct set stays small, so the cost is dominated by the cell count.
				if (!materialIDs.Contains(materialTypeId)) {
					materialIDs.Add(materialTypeId);
				}
			}
		}

		// Save the material IDs as a new lookup table:
		// This should support saving a world, exporting it, and importing it into a new world
		Dictionary<string, short> lookupTable = new();
		foreach (short materialTypeId in materialIDs) {
			var material = Utils.ToMaterial(materialTypeId);
			if (material != null) {
				// Two ids with the same material name keep only the last one seen.
				lookupTable[material.Name] = materialTypeId;
			} else {
				GD.PrintErr("SaveMaterialLookupTable: Material not found for id " + materialTypeId);
			}
		}

		// Sorting by name makes the written file stable between saves of the same content.
		lookupTable = lookupTable.OrderBy(kvp => kvp.Key).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

		// Save the lookup table to JSON
		string json = JsonConvert.SerializeObject(lookupTable, Newtonsoft.Json.Formatting.Indented);
		SaveFile(world.GetLookupTableFilePath(planetBasename), json);
	}

	public static SaveData_Map LoadMap(SaveData_World world, string planetBasename) {
		string filePath = world.GetPlanetMapPath(planetBasename);
		if (!FileManager.LoadFile(filePath, out string json)) {
			GD.PrintErr("Failed to load map file: " + filePath);
			return null;
		}
		return JsonConvert.DeserializeObject<SaveData_Map>(json);
	}

	public static void SaveMap(SaveData_World world, string planetBasename, SaveData_Map saveDataMap) {
		string json = JsonConvert.SerializeObject(saveDataMap, Newtonsoft.Json.Formatting.Indented);
		FileManager.SaveFile(world.GetPlanetMapPath(planetBasename), json);
	}

	/// <summary>
	/// Saves a small planet segment to JSON.
	/// Note: a small planet is 192x128.
	/// </summary>
	/// <param name="x_origin"></param>
	/// <param name="y_origin"></param>
	public static void SavePlanetSegment(SaveData_World world, string planetBasename, SimSnapshot state, int x_origin, int y_origin) {
		PlanetSegment planetSegment = new();
		// Each segment saves its own id-to-name table, so it can be decoded on load even without
		// the world-wide table.
		planetSegment.LookupTable = PlanetSegment.CreateMaterialLookupTableForPlanetSegment(x_origin, y_origin);

		// Create a pixeldata for the segment (192x128)
		int[] pixelData = new int[192 * 128];
		for (int x = 0; x < 192; x++) {
			for (int y = 0; y < 128; y++) {
				// Ids read from the field as short are widened to int for the JSON array.
				// LoadPlanetSegment narrows them back with Convert.ToInt16, which throws for
				// values outside the short range.
				pixelData[x + (y * 192)] = state.Field.Get(x_origin + x, y_origin + y);
			}
		}
		planetSegment.PixelData = pixelData;

		// A segment whose cells are all id 0 is logged and not written. Any earlier file for that
		// origin stays on disk unchanged, and a later load reads that older file.
		if (pixelData.All(v => v == 0)) {
			// This is most likely a bug. Log a detailed report for investigation.
			LogSuspiciousUniformSegment(world, planetBasename, x_origin, y_origin, pixelData[0]);
			GD.PrintErr($"SavePlanetSegment: segment at ({x_origin},{y_origin}) not being saved because it is entirely material id {pixelData[0]}. " +
				$"This may indicate a bug in the simulation or a corrupted save file.");
			// Skip saving this segment entirely if it's all zeros.
			return;
		}

		// Serialize it into JSON
		string json = JsonConvert.SerializeObject(planetSegment, Newtonsoft.Json.Formatting.None);

		// Save the JSON to file with the appropriate world in the appropriate directory.
		FileManager.SaveFile(world.GetPlanetSegmentFilePath(planetBasename, x_origin, y_origin), json);
	}

	/// <summary>
	/// Logs a suspicious segment (fully uniform material id) to a shared diagnostic log file with a unique incident id.
	/// Intended to be called before skipping the save, so the report captures runtime context.
	/// </summary>
	private static void LogSuspiciousUniformSegment(SaveData_World world, string planetBasename, int x_origin, int y_origin, int materialId) {
		// The incident id is the first 8 hex characters of a new GUID, short enough to match
		// console and log entries.
		string incidentId = Guid.NewGuid().ToString("N")[..8];
		string timeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

		var sb = new StringBuilder();
		sb.AppendLine("=== SUSPICIOUS UNIFORM SEGMENT ===");
		sb.AppendLine($"Incident: {incidentId}");
		sb.AppendLine($"Time: {timeStamp}");
		sb.AppendLine($"World: {world.Name}, Planet: {planetBasename}");
		sb.AppendLine($"Segment origin: ({x_origin}, {y_origin})");
		sb.AppendLine($"Material id: {materialId}");
		sb.AppendLine($"IsWorldLoading: {Simulation.IsWorldLoading}");
		sb.AppendLine($"IsWorldSaving: {Simulation.IsWorldSaving}");
		sb.AppendLine($"Session time: {Simulation.SessionTime}");
		sb.AppendLine($"Frame: {Engine.GetProcessFrames()}");
		sb.AppendLine("Stack trace:");
		sb.AppendLine(System.Environment.StackTrace);
		sb.AppendLine();

		GD.PrintErr($"[{incidentId}] SavePlanetSegment: segment at ({x_origin},{y_origin}) is entirely material id {materialId}. " +
			$"IsWorldLoading={Simulation.IsWorldLoading}, IsWorldSaving={Simulation.IsWorldSaving}. See SandBugReport.log for details.");

		AppendToDiagnosticReportFile(sb.ToString());
	}

	/// <summary>
	/// Appends text to the shared SandBug diagnostic report log file.
	/// </summary>
	private static void AppendToDiagnosticReportFile(string entry) {
		const string DIAG_LOG_PATH = "user://logs/SandBugReport.log";
		// ReadWrite fails when the file does not exist. In that case it is created with Write,
		// which starts empty, so no seek is needed.
		var file = FileAccess.Open(DIAG_LOG_PATH, FileAccess.ModeFlags.ReadWrite);
		if (file == null) {
			// Try create
			file = FileAccess.Open(DIAG_LOG_PATH, FileAccess.ModeFlags.Write);
			if (file == null) {
				GD.PrintErr("Failed to create SandBugReport.log");
				return;
			}
		} else {
			// Seeking to the end makes each report append instead of overwriting earlier ones.
			file.SeekEnd(0);
		}
		file.StoreString(entry);
		file.Close();
	}
	#endregion



	#region General JSON and File I/O Helper Functions
	/// <summary>
	/// Loads JsonData from a file at the specified path in the user directory.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <param name="filePath"></param>
	/// <param name="data"></param>
	/// <returns></returns>
	private static bool LoadJsonFile<T>(string filePath, out T data) where T : class {
		FileAccess file = FileAccess.Open(filePath, FileAccess.ModeFlags.Read);
		if (file == null) {
			GD.PrintErr("Failed to open file: " + filePath);
			data = null;
			return false;
		}

		// The error is checked after a non-null open, so only a usable handle is read.
		Error error = file.GetError();
		if (error == Error.Ok) {
			string json = file.GetAsText();
			file.Close();
			try {
				// A JSON literal null deserializes to null and still returns true. Callers that
				// dereference the result rely on the file holding an object.
				data = JsonConvert.DeserializeObject<T>(json);
				return true;
			} catch (Exception e) {
				GD.PrintErr("Error deserializing JSON: " + e.Message);
				data = null;
				return false;
			}
		} else {
			if (error == Error.FileNotFound) {
				GD.PrintErr("File not found: " + filePath);
			} else if (error == Error.AlreadyInUse) {
				GD.PrintErr("Access denied to file: " + filePath);
			} else {
				GD.PrintErr("Error loading file: " + error);
			}
			data = null;
			return false;
		}
	}

	/// <summary>
	/// Loads a JSON file from the specified file path.
	/// </summary>
	/// <param name="filePath"></param>
	/// <returns></returns>
	private static bool LoadFile(string filePath, out string content) {
		var file = FileAccess.Open(filePath, FileAccess.ModeFlags.Read);
		if (file == null) {
			GD.PrintErr("Failed to open file: " + filePath);
			content = string.Empty;
			return false;
		}

		// Handle opening errors
		Error openError = file.GetError();
		if (openError == Error.Ok) {
			content = file.GetAsText();
			file.Close();
			return true;
		} else {
			// A missing file is not logged here. Callers print their own message for that case.
			if (openError != Error.FileNotFound) {
				if (openError == Error.AlreadyInUse) {
					GD.PrintErr("Access denied to file: " + filePath);
				} else {
					GD.PrintErr("Error loading file: " + openError);
				}
			}
		}
		content = string.Empty;
		return false;
	}

	/// <summary>
	/// Swaps an existing file for a new file at the specified path.
	/// </summary>
	/// <param name="filePath"></param>
	/// <param name="content"></param>
	private static void SaveFile(string filePath, string content) {
		// Write mode truncates any existing file, so a failed StoreString can leave the file
		// empty.
		var file = FileAccess.Open(filePath, FileAccess.ModeFlags.Write);
		if (file == null) {
			GD.PrintErr("Failed to open file: " + filePath);
			return;
		}

		Error error = file.GetError();
		if (error == Error.Ok) {
			file.StoreString(content);
			file.Close();
			return;
		} else {
			if (error == Error.FileNotFound) {
				GD.PrintErr("File not found: " + filePath);
				return;
			} else if (error == Error.AlreadyExists) {
				GD.PrintErr("Access denied to file: " + filePath);
				return;
			} else {
				GD.PrintErr("Error saving file: " + error);
				return;
			}
		}
	}

	/// <summary>
	/// Saves a file to the cloud at the specified file path.
	/// </summary>
	private static void SaveToCloud(string filePath, string content) {
		byte[] data = Encoding.UTF8.GetBytes(content);
		bool success = Steamworks.SteamRemoteStorage.FileWrite(filePath, data);
		if (!success) {
			GD.PrintErr("Failed to save file to cloud: " + filePath);
			return;
		} else {
			GD.Print("File saved to cloud successfully: " + filePath);
		}
	}

	/// <summary>
	/// Loads a file from the cloud at the specified file path.
	/// </summary>
	private static bool LoadFromCloud(string filePath, out string content) {
		// Check if the file exists in the cloud
		if (!Steamworks.SteamRemoteStorage.FileExists(filePath)) {
			GD.PrintErr("File does not exist in cloud: " + filePath);
			content = string.Empty;
			return false;
		}

		// Read the file from the cloud
		var byteArr = new byte[Steamworks.SteamRemoteStorage.FileSize(filePath)];
		byteArr = Steamworks.SteamRemoteStorage.FileRead(filePath);
		content = Encoding.UTF8.GetString(byteArr);
		return true;
	}
	#endregion



	#region ProcGenRoom Management
	/// <summary>
	/// Loads ProcGenRooms from the AllProcGenRooms.json file at res://Data/AllProcGenRooms.json
	/// </summary>
	public static void LoadProcGenRoomsFromResources() {
		string filePath = "res://Data/AllProcGenRooms.json";
		GD.Print("Loaded ProcGenRooms from resources: " + filePath);
		if (LoadJsonFile<List<ProcGenRoom>>(filePath, out List<ProcGenRoom> procgenRooms)) {
			foreach (var room in procgenRooms) {
				// Dictionary.Add throws on a duplicate room name, so the resource file must not
				// repeat names.
				ProcGenRooms.Data.Add(room.Name, room);
			}
		}
	}

	/// <summary>
	/// Loads ProcGenRooms from the user://ProcGenRooms/ directory.
	/// </summary>
	public static void LoadProcGenRoomsFromUserDirectory(bool verbose = false) {
		string dirPath = "user://ProcGenRooms/";
		if (EnsureDirExists(dirPath)) {
			var files = DirAccess.GetFilesAt(dirPath);
			foreach (string file in files) {
				ulong modifiedTime = FileAccess.GetModifiedTime(dirPath + file);
				// LastLoadedTimes is keyed by bare file name and shared by rooms, reactions,
				// materials and blueprints. Equal names in different directories share one entry.
				// A missing entry reads as time 0.
				bool doesExist = LastLoadedTimes.TryGetValue(file, out ulong lastLoadedTime);
				bool isModified = modifiedTime > lastLoadedTime;

				if (!doesExist || isModified) {
					if (LoadJsonFile<ProcGenRoom>(dirPath + file, out ProcGenRoom procgenRoom)) {
						// The time is recorded only after a successful parse, so a broken file is
						// retried on the next pass.
						LastLoadedTimes[file] = modifiedTime;

						if (ProcGenRooms.Data.ContainsKey(procgenRoom.Name)) {
							GD.PrintErr("ProcGenRoom with name " + procgenRoom.Name + " already exists! Overwriting.");
							ProcGenRooms.Data[procgenRoom.Name] = procgenRoom;
						} else {
							ProcGenRooms.Data.Add(procgenRoom.Name, procgenRoom);
						}

						if (verbose) {
							GD.Print("Loaded ProcGenRoom: " + procgenRoom.Name);
						}

						if (doesExist && isModified) {
							GD.Print("ProcGenRoom file reloaded: " + file);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Saves all ProcGenRooms to individual JSON files in the user://ProcGenRooms/ directory.
	/// </summary>
	public static void SaveProcGenRoomsToUserDirectory() {
		string dirPath = "user://ProcGenRooms/";
		if (EnsureDirExists(dirPath)) {
			foreach (var entry in ProcGenRooms.Data.Values) {
				string fileName = entry.Name;
				if (fileName.Contains('/')) {
					// Only the part after the last slash is kept, so "Caves/Big" becomes "Big".
					// The room object itself is renamed, not just its file.
					fileName = fileName.Split('/').LastOrDefault();
				}

				// Update the procgen room name
				entry.Name = fileName;

				string json = JsonConvert.SerializeObject(entry, Newtonsoft.Json.Formatting.Indented);
				string filePath = dirPath + fileName + ".json";
				GD.Print("Saving ProcGenRoom to file: " + filePath);
				SaveFile(filePath, json);
			}
		}
	}

	/// <summary>
	/// Saves all ProcGenRooms to a single JSON file at user://ProcGenRooms/AllProcGenRooms.json
	/// </summary>
	public static void SaveProcGenRoomsToMasterJsonFile() {
		var roomDictValues = ProcGenRooms.Data.Values;
		var procGenRoomList = new List<ProcGenRoom>(roomDictValues.Count);
		// SetCount sets the Count without adding items, so every slot must be filled through the
		// span before use. The span covers exactly Count entries.
		CollectionsMarshal.SetCount(procGenRoomList, roomDictValues.Count);
		Span<ProcGenRoom> span = CollectionsMarshal.AsSpan(procGenRoomList);

		var i = 0;
		foreach (var room in roomDictValues) {
			span[i] = room;
			i++;
		}

		string json = JsonConvert.SerializeObject(procGenRoomList, Newtonsoft.Json.Formatting.Indented);

		string dirPath = "user://ProcGenRooms/";
		string filePath = "user://ProcGenRooms/AllProcGenRooms.json";

		GD.Print("Saving all ProcGenRooms to master file: " + filePath);

		if (EnsureDirExists(dirPath)) {
			SaveFile(filePath, json);
		}
	}

	/// <summary>
	/// Loads a ProcGenRoom from a given file path and applies it to the current simulation state.
	/// </summary>
	/// <param name="filePath"></param>
	public static void LoadProcGenRoom(string filePath) {
		GD.Print("Loading ProcGenRoom from file: " + filePath);
		if (!LoadFile(filePath, out string json)) {
			GD.PrintErr("Failed to load file: " + filePath);
			return;
		}

		// Parse the JSON data
		var procGenRoom = JsonConvert.DeserializeObject<ProcGenRoom>(json);

		if (procGenRoom == null) {
			GD.PrintErr("Failed to deserialize ProcGenRoom from JSON");
			return;
		}

		// The room is applied at the room that contains the local avatar's tile, not at a position
		// stored in the file.
		RectInt room_extents = ProcGen_2.GetExtentsOfRoomContainingCoords(Avatars.LocalAvatar.TilePos);

		// Apply the ProcGenRoom to the simulation state
		procGenRoom.Apply(
			Simulation.CurrentState.Field.MaterialTypeIdMap,
			Simulation.CurrentState.Field.HeatMap,
			6144,
			room_extents
		);
	}

	/// <summary>
	/// Saves a ProcGenRoom to a given file path.
	/// </summary>
	/// <param name="filePath"></param>
	public static void SaveProcGenRoom(string filePath) {
		GD.Print("Saving ProcGenRoom to file: " + filePath);

		string capitalizedRoomName = filePath.Replace("user://", "").Replace(".json", "");

		ProcGenRoom procGenRoom = new ProcGenRoom {
			Name = capitalizedRoomName.Split('/').LastOrDefault(),
			MapColor = new ColorSerializable(1.0f, 1.0f, 1.0f, 1.0f),
		};

		//Keep the tags of a previously loaded room with the same name
		ProcGenRooms.Data.TryGetValue(procGenRoom.Name, out var oldProcGenRoom);
		if (oldProcGenRoom != null) {
			if (oldProcGenRoom.Tags != null)
				procGenRoom.Tags = oldProcGenRoom.Tags;
		}

		// Get the actual room extents
		RectInt actualExtents = ProcGen_2.GetExtentsOfRoomContainingCoords(Avatars.LocalAvatar.TilePos);

		// Initialize with exact dimensions
		procGenRoom.MaterialTypeIds = new short[actualExtents.width, actualExtents.height];
		procGenRoom.MaterialNameLookUpTable = new Dictionary<short, string>();

		for (int x = 0; x < actualExtents.width; x++) {
			for (int y = 0; y < actualExtents.height; y++) {
				// Convert to world coordinates
				int worldX = actualExtents.min.X + x;
				int worldY = actualExtents.min.Y + y;
				Vector2I tilePosition = new Vector2I(worldX, worldY);

				// Get material using world coordinates
				short materialTypeId = Simulation.CurrentState.Field.Get(tilePosition);

				// Store at normalized coordinates
				procGenRoom.MaterialTypeIds[x, y] = materialTypeId;

				//Add to data.MaterialIdLookUpTable if it doesn't exist yet
				if (materialTypeId != -1 && !procGenRoom.MaterialNameLookUpTable.ContainsKey(materialTypeId)) {
					var material = Utils.ToMaterial(materialTypeId);
					if (material != null) {
						procGenRoom.MaterialNameLookUpTable[materialTypeId] = material.Name;
					}else {
						GD.PrintErr("SaveProcGenRoom: Material not found for id " + materialTypeId);
					}
				}
			}
		}

		// Serialize to JSON
		string json = JsonConvert.SerializeObject(procGenRoom, Newtonsoft.Json.Formatting.Indented);
		SaveFile(filePath, json);
	}
	#endregion



	#region Blueprint Management
	/// <summary>
	/// Attempts to load a blueprint from a given file path.
	/// </summary>
	/// <param name="filePath"></param>
	public static Blueprint LoadBlueprintFromFile(string filePath) {
		GD.Print("Loading current blueprint from file: " + filePath);
		if (!LoadFile(filePath, out string json)) {
			GD.PrintErr("Failed to load file: " + filePath);
			return null;
		}

		// Parse the JSON data
		var serializable_blueprint = JsonConvert.DeserializeObject<Serializable_Blueprint>(json);

		if (serializable_blueprint == null) {
			GD.PrintErr("Failed to deserialize blueprint from JSON");
			return null;
		}

		return new Blueprint(serializable_blueprint);
	}

	/// <summary>
	/// Attempts to load all blueprints from a given directory.
	/// </summary>
	/// <param name="directory"></param>
	public static List<Blueprint> LoadBlueprintsFromDirectory(string directory) {
		var files = DirAccess.GetFilesAt(directory);
		// An empty directory returns null, not an empty list. A directory holding only non-JSON
		// files returns an empty list.
		if (files.Count() == 0) {
			GD.PrintErr("No blueprint files found in directory: " + directory);
			return null;
		}

		List<Blueprint> blueprints = new List<Blueprint>();
		foreach (var file in files) {
			if (file.EndsWith(".json")) {
				var blueprint = LoadBlueprintFromFile(directory + "/" + file);
				if (blueprint != null) {
					blueprints.Add(blueprint);
				}
			}
		}
		return blueprints;
	}

	/// <summary>
	/// Attempts to save the current blueprint as a new blueprint file at the current directory.
	/// </summary>
	public static void SaveCurrentBlueprintToFile(string filePath) {
		GD.Print("Saving current blueprint to file: " + filePath);

		// Get the current blueprint
		var blueprint = EditorToolControls.CurrentBlueprint;
		if (blueprint == null) {
			GD.PrintErr("No current blueprint to save.");
			return;
		}

		// Serialize the blueprint to JSON
		string json = JsonConvert.SerializeObject(new Serializable_Blueprint(blueprint), Newtonsoft.Json.Formatting.Indented);
		SaveFile(filePath, json);
	}

	/// <summary>
	/// Deletes a blueprint file from the disk at "user://Blueprints/"
	/// </summary>
	/// <param name="blueprint"></param>
	public static void DeleteBlueprintFromDisk(Blueprint blueprint) {
		// Blueprint files are named by Id, not by Name, so renaming a blueprint keeps the same
		// file.
		string filePath = $"{BLUEPRINT_DIRECTORY}{blueprint.Id}.json";
		if (FileAccess.FileExists(filePath)) {
			try {
				//Delete the file.
				var dir = DirAccess.Open(BLUEPRINT_DIRECTORY);
				if (dir == null) {
					GD.PrintErr("Failed to open blueprint directory: " + BLUEPRINT_DIRECTORY);
					return;
				}

				var error = dir.Remove(filePath);
				if (error != Error.Ok) {
					GD.PrintErr("Failed to delete blueprint file: " + filePath + ". Error: " + error.ToString());
					return;
				} else {
					GD.Print("Deleted blueprint file: " + filePath);
				}

			} catch (Exception e) {
				GD.PrintErr("Failed to delete blueprint file: " + filePath + ". Error: " + e.Message);
				return;
			}
		} else {
			GD.PrintErr("Blueprint file does not exist: " + filePath);
			return;
		}
	}

	/// <summary>
	/// Saves a provided blueprint file to the disk at "user://Blueprints/"
	/// </summary>
	/// <param name="blueprint"></param>
	public static void SaveBlueprintToDisk(Blueprint blueprint) {
		string capitalizedRoomName = blueprint.Name;
		// Only the part after the last slash is kept, and the blueprint itself is renamed before
		// it is serialized.
		if (capitalizedRoomName.Contains('/')) {
			capitalizedRoomName = capitalizedRoomName.Split('/').LastOrDefault();
		}

		// Update the blueprint name
		blueprint.Name = capitalizedRoomName;

		// Serialize the blueprint to JSON
		string json = JsonConvert.SerializeObject(new Serializable_Blueprint(blueprint), Newtonsoft.Json.Formatting.Indented);
		string filePath = $"{BLUEPRINT_DIRECTORY}{blueprint.Id}.json";

		GD.Print("Saving blueprint to file: " + filePath);

		if (EnsureDirExists(BLUEPRINT_DIRECTORY)) {
			SaveFile(filePath, json);
		}
	}

	/// <summary>
	/// Saves all blueprints to individual JSON files in the user://Blueprints/ directory.
	/// </summary>
	public static void SaveBlueprintsToUserDirectory() {
		foreach (var entry in Blueprints.Dict.Values) {
			SaveBlueprintToDisk(entry);
		}
	}

	/// <summary>
	/// Saves all blueprints to a single JSON file at user://Blueprints/AllBlueprints.json
	/// </summary>
	public static void SaveBlueprintsToMasterJsonFile() {
		List<Serializable_Blueprint> bpList = new List<Serializable_Blueprint>();

		foreach (var entry in Blueprints.Dict.Values) {
			Serializable_Blueprint serializable_blueprint = new Serializable_Blueprint(entry);
			bpList.Add(serializable_blueprint);
		}

		string json = JsonConvert.SerializeObject(bpList, Newtonsoft.Json.Formatting.Indented);

		string dirPath = BLUEPRINT_DIRECTORY;
		string filePath = "user://Blueprints/AllBlueprints.json";

		if (EnsureDirExists(dirPath)) {
			SaveFile(filePath, json);
		}
	}
	#endregion



	#region Material Management
	/// <summary>
	/// Saves all registered planet material types to a single JSON file.
	/// This is REALLY NOT WHAT YOU WANT TO DO!!!
	/// </summary>
	public static void SaveMaterialTypesToMasterJsonFile() {
		List<Serializable_MaterialType> pmList = new List<Serializable_MaterialType>();

		foreach (var entry in Materials.MaterialTypesDict ) {
			Serializable_MaterialType serializable_materialtype = new Serializable_MaterialType(entry);
			pmList.Add(serializable_materialtype);
		}

		string json = JsonConvert.SerializeObject(pmList, Newtonsoft.Json.Formatting.Indented);

		string materialsDirPath = "user://Materials/";
		string filePath = "user://Materials/AllMaterials.json";

		if (EnsureDirExists(materialsDirPath)) {
			SaveFile(filePath, json);
		}
	}

	/// <summary>
	/// Saves all registered BUILT planet material types to individual JSON files in the user://Materials/ directory.
	/// </summary>
	public static void SaveBuiltMaterialTypesToUserDirectory() {
		foreach (var entry in Materials.MaterialTypesDict) {
			if (entry.BuildsInto != null) {
				var builtMatType = Materials.TryGetMaterialType(entry.BuildsInto);
				if (!builtMatType.HasValue) {
					GD.PrintErr("SaveBuiltMaterialTypesToUserDirectory: Built material not found: " + entry.BuildsInto);
					continue;
				}
				var materialType = builtMatType.Value;
				materialType.IsBuilt = true;
				SaveMaterialType(materialType);
			}
		}
	}

	/// <summary>
	/// Saves all registered planet material types to individual JSON files in the user://Materials/ directory.
	/// </summary>
	public static void SaveMaterialTypesToUserDirectory() {
		foreach (var entry in Materials.MaterialTypesDict ) {
			SaveMaterialType(entry);
		}
	}

	public static void SaveMaterialType(MaterialType materialType) {
		// Material types are saved as a single-entry list of serializable material types
		var pmList = new List<Serializable_MaterialType>();
		Serializable_MaterialType serializable_materialtype = new(materialType);
		pmList.Add(serializable_materialtype);

		string json = JsonConvert.SerializeObject(pmList, Newtonsoft.Json.Formatting.Indented);

		string materialtypesBasePath = "user://Materials/";
		string filePath = $"{materialtypesBasePath}{materialType.Name}.json";

		if (EnsureDirExists(materialtypesBasePath)) {
			SaveFile(filePath, json);
		}
	}
	#endregion

	#region Reaction Management
	/// <summary>
	/// Loads reactions from the AllReactions.json file at res://Data/AllReactions.json
	/// </summary>
	public static void LoadReactionsFromResources() {
		GD.Print("Loading reactions from resources...");
		if (LoadJsonFile("res://Data/AllReactions.json", out List<ReactionType> reactions)) {
			foreach (var reactionType in reactions) {
				ReactionTypes.Add(reactionType, false);
			}
		} else {
			GD.PrintErr("Failed to load reactions from resources.");
		}
	}

	/// <summary>
	/// Loads reactions from the user://Reactions/ directory.
	/// </summary>
	public static void LoadReactionsFromUserDirectory(bool verbose = false) {
		GD.Print("Loading reactions from user directory...");
		string dirPath = "user://Reactions/";
		if (EnsureDirExists(dirPath)) {
			List<BaseMaterial> materialsWithNewReactions = new();
			var files = DirAccess.GetFilesAt(dirPath);
			foreach (string file in files) {
				ulong modifiedTime = FileAccess.GetModifiedTime(dirPath + file);
				ulong lastLoadedTime;
				var doesExist = LastLoadedTimes.TryGetValue(file, out lastLoadedTime);
				var isModified = modifiedTime > lastLoadedTime;
				if (!doesExist || isModified) {
					if (LoadJsonFile(dirPath + file, out List<ReactionType> reactionTypes)) {
						LastLoadedTimes[file] = modifiedTime;
						foreach (var reactionType in reactionTypes) {
							ReactionTypes.Add(reactionType, overwrite: true);

							var newReaction = Reactions.Add(reactionType, overwrite: true);

							//Register reaction to material
							var primaryInputType = Utils.ToMaterial(reactionType.PrimaryInput);
							if (primaryInputType == null) {
								GD.PrintErr("LoadReactionsFromUserDirectory->Material not found: " + reactionType.PrimaryInput);
							}

							// A missing material still adds null to the list. The ?. call below
							// skips it.
							primaryInputType?.AddReaction(newReaction);
							materialsWithNewReactions.Add(primaryInputType);
						}
					}
				}
			}

			//Go through all the materials and convert the reaction lists to efficient arrays.
			foreach (var material in materialsWithNewReactions) {
				// Reaction lists are converted once per material after all files are read, not
				// once per reaction.
				material?.ConvertReactionList();
			}

		}
	}

	/// <summary>
	/// Saves all registered reactions to individual JSON files in the user://Reactions/ directory.
	/// </summary>
	public static void SaveReactionsToUserDirectory() {
		GD.Print("Saving reactions to user directory...");
		string dirPath = "user://Reactions/";
		if (EnsureDirExists(dirPath)) {
			foreach (var reactionType in ReactionTypes.List) {
				var entryList = new List<ReactionType>() { reactionType };
				string json = JsonConvert.SerializeObject(entryList, Newtonsoft.Json.Formatting.Indented);
				string filePath = dirPath + reactionType.Name + ".json";
				SaveFile(filePath, json);
			}
		}
	}

	/// <summary>
	/// Saves all reactions to a single JSON file at user://Reactions/AllReactions.json
	/// WARNING: THIS IS VERY POOR FORM AND NOT RECOMMENDED FOR MODS
	/// When a single file is used, the system does not know which mod the reaction belongs to.
	/// Reactions will be overwritten on reinstallation and it will just generally be a mess.
	/// </summary>
	public static void SaveReactionsToMasterJsonFile() {
		GD.Print("Saving all reactions to master JSON file...");
		string json = JsonConvert.SerializeObject(ReactionTypes.List, Newtonsoft.Json.Formatting.Indented);

		string dirPath = "user://Reactions/";
		string filePath = "user://Reactions/AllReactions.json";

		if (EnsureDirExists(dirPath)) {
			SaveFile(filePath, json);
		}
	}
	#endregion

	#region Hot-Reloading

	/// <summary>
	/// Hot reloads material types from the user directory.
	/// </summary>
	/// <param name="verbose"></param>
	public static void HotReloadMaterialTypesFromUserDirectory(bool verbose = false) {
		GD.Print("Hot reloading material types from user directory...");
		string dirPath = "user://Materials/";
		if (EnsureDirExists(dirPath)) {
			var files = DirAccess.GetFilesAt(dirPath);
			foreach (string file in files) {
				ulong modifiedTime = FileAccess.GetModifiedTime(dirPath + file);
				var doesExist = LastLoadedTimes.TryGetValue(file, out ulong lastLoadedTime);
				var isModified = modifiedTime > lastLoadedTime;
				if (!doesExist || isModified) {
					if (LoadJsonFile(dirPath + file, out List<Serializable_MaterialType> materialTypes)) {
						if (doesExist && isModified) {
							GD.Print("Material type file reloaded: " + file);
						}

						LastLoadedTimes[file] = modifiedTime;
						foreach (var serializable_materialType in materialTypes) {
							var materialType = new MaterialType(serializable_materialType);
							// The type is registered before the base material is looked up by
							// name, so both stay in step.
							Materials.AddMaterialType(materialType, overwrite: true);
							if (verbose)
								GD.Print("Loaded material type: " + materialType.Name);
							
							//Check if the base material already exists
							var baseMaterial = Utils.ToMaterial(materialType.Name);
							if (baseMaterial != null) {
								//Just update the base material
								baseMaterial.SetMaterialType(materialType);
								GD.Print("Updated base material: " + baseMaterial.Name);
							} else {
								// Add the hot-reloaded material to the base materials.
								Materials.AddBaseMaterial(materialType);
								GD.Print("Created new base material: " + materialType.Name);
							}

							// References are resaturated after each material type, so later types
							// in the same file see the earlier ones.
							Materials.SaturateReferences();
						}
					}
				}
			}
		}
	}
	#endregion

	#region Base Content Loading
	/// <summary>
	/// Loads material types from the user://Materials directory.
	/// </summary>
	/// <param name="verbose"></param>
	public static void LoadMaterialTypesFromUserDirectory(bool verbose = false) {
		string dirPath = "user://Materials/";
		if (EnsureDirExists(dirPath)) {
			var files = DirAccess.GetFilesAt(dirPath);
			foreach (string file in files) {
				ulong modifiedTime = FileAccess.GetModifiedTime(dirPath + file);
				var doesExist = LastLoadedTimes.TryGetValue(file, out ulong lastLoadedTime);
				var isModified = modifiedTime > lastLoadedTime;
				if (!doesExist || isModified) {
					if (LoadJsonFile(dirPath + file, out List<Serializable_MaterialType> materialTypes)) {
						LastLoadedTimes[file] = modifiedTime;
						foreach (var serializable_materialType in materialTypes) {
							var materialType = new MaterialType(serializable_materialType);
							Materials.AddMaterialType(materialType, overwrite: true);
							if (verbose)
								GD.Print("Loaded material type: " + materialType.Name);
							if (doesExist && isModified) {
								GD.Print("Material type file reloaded: " + file);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Loads material types from the AllMaterials.json file at res://Data/AllMaterials.json
	/// </summary>
	public static void LoadMaterialTypesFileFromResources() {
		if (LoadJsonFile("res://Data/AllMaterials.json", out List<Serializable_MaterialType> serializableMaterialTypes)) {
			foreach (var serializableMaterialType in serializableMaterialTypes) {
				Materials.AddMaterialType(new MaterialType(serializableMaterialType), false);
			}
		}
	}
	#endregion



	#region Blueprint Loading Functions
	/// <summary>
	/// Loads blueprints from the AllBlueprints.json file at res://Data/AllBlueprints.json
	/// </summary>
	public static void LoadBlueprintsFromResources() {
		if (LoadJsonFile("res://Data/AllBlueprints.json", out List<Serializable_Blueprint> blueprints)) {
			foreach (var serializable_blueprint in blueprints) {
				Blueprints.AddBuiltInBlueprint(new Blueprint(serializable_blueprint));
			}
		}
	}

	/// <summary>
	/// Loads blueprints from the user://Blueprints/ directory.
	/// </summary>
	public static void LoadBlueprintsFromUserDirectory(bool verbose = false) {
		string dirPath = BLUEPRINT_DIRECTORY;
		if (EnsureDirExists(dirPath)) {
			var files = DirAccess.GetFilesAt(dirPath);
			foreach (string file in files) {
				ulong modifiedTime = FileAccess.GetModifiedTime(dirPath + file);
				var doesExist = LastLoadedTimes.TryGetValue(file, out ulong lastLoadedTime);
				var isModified = modifiedTime > lastLoadedTime;
				if (!doesExist || isModified) {
					if (LoadJsonFile(dirPath + file, out Serializable_Blueprint serializable_Blueprint)) {
						LastLoadedTimes[file] = modifiedTime;
						var blueprint = new Blueprint(serializable_Blueprint);
						Blueprints.AddOnDiskBlueprint(blueprint, overwrite: true);

						if (verbose) {
							GD.Print("Loaded blueprint: " + file);
						}
						if (doesExist && isModified) {
							GD.Print("Blueprint file reloaded: " + file);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Loads blueprints from the AllBlueprints.json file at res://Data/AllBlueprints.json
	/// </summary>
	public static void LoadBlueprintsFileFromResources() {
		if (LoadJsonFile("res://Data/AllBlueprints.json", out List<Serializable_Blueprint> blueprints)) {
			foreach (var serializable_blueprint in blueprints) {
				Blueprints.AddBuiltInBlueprint(new Blueprint(serializable_blueprint));
			}
		}
	}
	#endregion

	#region Material Audio Type Management
	/// <summary>
	/// Attempts to update a material audio type from a given file path.
	/// </summary>
	/// <param name="filePath"></param>
	public static Serializable_MaterialAudioType UpdateMaterialAudioTypeFromFilePath(string filePath, int materialAudioTypeId) {
		if (FileManager.LoadJsonFile(filePath, out Serializable_MaterialAudioType material_audio_type)) {
			// The existing loop cue ids are kept, and only their streams are swapped below.
			MaterialAudioType materialAudioType = MaterialAudioTypes.Get(materialAudioTypeId);

			int loopBigId = materialAudioType.LoopBigAudioCueTypeId;
			int loopSmallId = materialAudioType.LoopSmallAudioCueTypeId;
			AudioStream loopBigStream = FileManager.LoadAudioStreamFromWavFile("user://Sounds/" + material_audio_type.LoopBigAudioCueTypeName + ".wav");
			AudioStream loopSmallStream = FileManager.LoadAudioStreamFromWavFile("user://Sounds/" + material_audio_type.LoopSmallAudioCueTypeName + ".wav");

			int[] singleAudioCueTypeIds = new int[material_audio_type.SingleAudioCueTypeNames.Count];
			for (int i = 0; i < material_audio_type.SingleAudioCueTypeNames.Count; i++) {
				string oneShotName = material_audio_type.SingleAudioCueTypeNames[i];
				AudioStream oneShotStream = FileManager.LoadAudioStreamFromWavFile("user://Sounds/" + oneShotName + ".wav");
				// Each reload registers new one-shot cue types and never reuses the earlier ids.
				singleAudioCueTypeIds[i] = AudioCueTypes.AddAudioCueType(oneShotStream, 0.0f, true, 1.0f, false);
			}
			materialAudioType.SingleAudioCueTypeIds = singleAudioCueTypeIds;

			MaterialAudioTypes.Set(materialAudioTypeId, materialAudioType);

			AudioCueTypes.UpdateAudioCueType(loopBigId, loopBigStream);
			AudioCueTypes.UpdateAudioCueType(loopSmallId, loopSmallStream);

			return material_audio_type;
		}
		return null;
	}

	public static void SaveMaterialAudioType(string filePath, Serializable_MaterialAudioType materialAudioType) {
		string json = JsonConvert.SerializeObject(materialAudioType, Newtonsoft.Json.Formatting.Indented);
		SaveFile(filePath, json);
	}
	#endregion

	#region Audio File Management
	/// <summary>
	/// Loads an AudioStream from a C# Wav AudioStream file
	/// </summary>
	/// <param name="filePath"></param>
	/// <returns></returns>
	public static AudioStream LoadAudioStreamFromWavFile(string filePath) {
		GD.Print("Loading AudioStream from WAV file: " + filePath);
		FileAccess file = FileAccess.Open(filePath, FileAccess.ModeFlags.Read);
		if (file == null) {
			GD.PrintErr("Failed to open file: " + filePath);
			return null;
		}

		Error error = file.GetError();
		if (error == Error.Ok) {
			// The handle is only used to report open errors. LoadFromFile reads the file again by
			// path.
			AudioStreamWav audioStream = AudioStreamWav.LoadFromFile(filePath);
			file.Close();
			return audioStream;
		} else {
			if (error == Error.FileNotFound) {
				GD.PrintErr("File not found: " + filePath);
			} else if (error == Error.AlreadyInUse) {
				GD.PrintErr("Access denied to file: " + filePath);
			} else {
				GD.PrintErr("Error loading file: " + error);
			}
			return null;
		}
	}
	#endregion
}
