using System;
using System.Collections.Generic;
using System.Linq;
using Godot;
using static Godot.GD;
using System.Threading.Tasks;
using System.Numerics;
using System.Diagnostics;

namespace Atomcraft;

/// <summary>
/// Static world generator: lays room template names into a RoomsTall x RoomsWide matrix, then
/// stamps each template into flat per-cell material and heat arrays. All state is static, so Init
/// must run before any generation call and only one generation may run at a time.
/// </summary>
public static class ProcGen_Ignis
{
    // static variables for the basics
    public const int ROOM_WIDTH = 192;
    /// <summary>
    /// Rooms are square in every formula here; several places multiply a Y by ROOM_WIDTH, which
    /// holds only while ROOM_WIDTH equals ROOM_HEIGHT.
    /// </summary>
    public const int ROOM_HEIGHT = 192;

    /// <summary>
    /// Half of ROOM_WIDTH. It must stay at exactly half, because room centres and the spaceship
    /// offset are built from it.
    /// </summary>
    public const int HALF_WIDTH = 96;
    public const int HALF_HEIGHT = 96;

    /// <summary>
    /// One quarter of a room, used to push the spaceship below the room centre.
    /// </summary>
    public const int QUARTER_WIDTH = 48;
    public const int QUARTER_HEIGHT = 48;

    public const int EIGHTH_WIDTH = 24;
    public const int EIGHTH_HEIGHT = 24;

    /// <summary>
    /// Number of rows the Biome3 tag matrix spans, starting at DARK_HI_LEVEL. It has to match the
    /// hard coded 3 in GenerateBiome3RoomTagMatrix.
    /// </summary>
    private const int BIOME_3_HEIGHT_IN_ROOMS = 3; // 3 rooms tall for biome 3


    /// <summary>
    /// Maps a strata tag to its inclusive room-row range, with X as the first row and Y as the
    /// last. It is filled by CompileDepthRangesForStrataTags during Init.
    /// </summary>
    private static Dictionary<string, Vector2I> StrataTagToDepthRange; // This will be populated with strata tags and their corresponding depth ranges

	#region Strata Y Indices

	/// <summary>
	/// Room-row indices with row 0 at the top. Each band's rows must not overlap another band's,
	/// because every band writes straight into the matrix and a later band overwrites an earlier
	/// one.
	/// </summary>
	public const int SPACE_HI_LEVEL = 8;
    public const int SPACE_LO_LEVEL = 9;
    
    /// <summary>
    /// Row 11 has no constant, and nothing in CreateRoomMatrix fills it, so it stays null and is
    /// skipped when the map is stamped.
    /// </summary>
    public const int ATMOSPHERE_HI_LEVEL = 10;
    
    public const int SURFACE_LEVEL = 12;

    public const int CAVES_HI_LEVEL = 13;
    public const int CAVES_LO_LEVEL = 14;

    public const int CITY_HI_LEVEL = 15;
    public const int CITY_LO_LEVEL = 16;

    public const int DARK_HI_LEVEL = 17;
    public const int DARK_MID_LEVEL = 18;
    public const int DARK_LO_LEVEL = 19;

    /// <summary>
    /// The lava band spans rows 20 to 23. The lava loops write rows 20, 21 and 22 as literals, so
    /// changing LAVA_HI_LEVEL alone will not move them.
    /// </summary>
    public const int LAVA_HI_LEVEL = 20;
    public const int LAVA_LO_LEVEL = 23;

    /// <summary>
    /// Every row from here down, 24 to 31, is filled with lava_room. This matches LAVA_HI_LEVEL +
    /// 4.
    /// </summary>
    public const int MAGMA_LEVEL = 24;
    /// <summary>
    /// One past the last row. It equals RoomsTall (32), so it is an exclusive bound.
    /// </summary>
    public const int BOTTOM_OF_WORLD = 32;

	
    /// <summary>
    /// These match the RoomsWide set in Init, but generation reads CurrentPlanetSettings.RoomsWide
    /// instead of these constants.
    /// </summary>
    public const int ROOMS_WIDE = 32;
    public const int QUARTER_OF_ROOMS_WIDE = 8;
    public const int THREE_QUARTERS_OF_ROOMS_WIDE = 24;
    public const int THREE_EIGHTS_OF_ROOMS_WIDE = 12;


    public const int FIVE_EIGHTS_OF_ROOMS_WIDE = 20;


    #endregion

	/// <summary>
	/// Spaceship position in global units, which are cells times 8. It is set by
	/// GenerateWorldAsync.
	/// </summary>
	private static Vector2I SpaceshipWorldCoords;
	#region world gen room positions
	/// <summary>
	/// Global-position bounds, in cells times 8 units. The left spawn bound skips the first room
	/// column.
	/// </summary>
	public static float FarthestLeftSpawnPositionInGlobalPosition => ROOM_WIDTH;

	public static float FarthestRightSpawnPositionInGlobalPosition => ((CurrentPlanetSettings.RoomsWide - 1) * ROOM_WIDTH); // because this is zero relative.

	/// <summary>
	/// Band tops in global position: row * 192 cells * 8. For example, SURFACE_LEVEL 12 gives 12 *
	/// 192 * 8 = 18432. These depend on ROOM_WIDTH equalling ROOM_HEIGHT.
	/// </summary>
	public static float TOP_OF_ATMOSPHERE_IN_GLOBALPOSITION = (ProcGen_Ignis.ATMOSPHERE_HI_LEVEL * ROOM_WIDTH * 8f);// ROOM HEIGHT

	public static float TOP_OF_SURFACE_IN_GLOBALPOSITION = (ProcGen_Ignis.SURFACE_LEVEL * ROOM_WIDTH * 8f);// ROOM WIDTH

	public static float TOP_OF_CAVES_IN_GLOBALPOSITION = (ProcGen_Ignis.CAVES_HI_LEVEL * ROOM_WIDTH * 8f);// ROOM WIDTH

	public static float TOP_OF_CITY_IN_GLOBALPOSITION = (ProcGen_Ignis.CITY_HI_LEVEL * ROOM_WIDTH * 8f);// ROOM WIDTH

	public static float TOP_OF_DARK_IN_GLOBALPOSITION = (ProcGen_Ignis.DARK_HI_LEVEL * ROOM_WIDTH * 8f);// ROOM WIDTH

	public static float TOP_OF_LAVA_IN_GLOBALPOSITION = (ProcGen_Ignis.LAVA_HI_LEVEL * ROOM_WIDTH * 8f);// ROOM WIDTH

	public static float BOTTOM_OF_WORLD_IN_GLOBALPOSITION = (BOTTOM_OF_WORLD * ROOM_WIDTH * 8f); // bedrock


    /// <summary>
    /// Returns the cell-space rectangle of the room that holds the given cell coordinate. The input
    /// is in cells, not global units.
    /// </summary>
    public static RectInt GetExtentsOfRoomContainingCoords(Vector2I worldCoords)
    {
        // The cast truncates toward zero, so a negative coordinate maps to room 0 rather than -1.
        // For example, 400 / 192 gives 2.08, which becomes room 2 and spans cells 384 to 575.
        int roomX = (int) (worldCoords.X / 192f);  // the 192 is the room width and height, calculated from the grand GenData.ROOM_WIDTH which isn't const and cant be used in static initializer
        int roomY = (int) (worldCoords.Y / 192f); // the 192 is the room width and height
        return new RectInt(
            roomX * ROOM_WIDTH,
            roomY * ROOM_WIDTH,
            ROOM_WIDTH,
            ROOM_WIDTH
        );
    }
    #endregion

    #region World Generation
    public static ProcGenPlanetSettings CurrentPlanetSettings { get; private set; }

    public static Dictionary<string, List<ProcGenRoom>> ProcGenRoomsByTag { get; private set; }
    /// <summary>
    /// PlaceRoom keeps this list and OccupiedRoomPositions in step. IsValidRoomPosition reads the
    /// occupied list, not the matrix.
    /// </summary>
    private static List<Vector2I> UnoccupiedRoomPositions = new List<Vector2I>();

    private static List<Vector2I> OccupiedRoomPositions = new List<Vector2I>();

    /// <summary>
    /// Written into a cell when no template matches. When GenerateWorldAsync stamps the map, this
    /// name is looked up in ProcGenRooms.Data, so a template with this name must exist there.
    /// </summary>
    private const string EMPTY_ROOM = "empty_room";

    /// <summary>
    /// Marks cells on the Biome3 path. NPC lab rooms are placed only where this tag is absent.
    /// </summary>
    private const string TECHBASE_TAG = "Techbase";

    /// <summary>
    /// Must run after ProcGenRooms.Data is loaded. PopulateTags indexes it, and GetRoomNamesWithTag
    /// throws if ProcGenRoomsByTag is still null.
    /// </summary>
    public static void Init()
    {
        CurrentPlanetSettings = new ProcGenPlanetSettings()
        {
            RoomsTall = 32,
            RoomsWide = 32,
            DefaultStrataRoomTags = new Dictionary<int, string>(),
            RequiredRooms = new List<string>()
        };

        PopulateTags();
        CompileDepthRangesForStrataTags();
    }

    /// <summary>
    /// Gets the coordinates in the center of the specified room.
    /// </summary>
    static Vector2I GetCoordsInCenterOfRoom(int roomX, int roomY)
    {
        // Cell-space centre of a room. For example, room (10, 12) gives (10*192+96, 12*192+96) =
        // (2016, 2400).
        return new Vector2I(
            roomX * ROOM_WIDTH + HALF_WIDTH,
            roomY * ROOM_HEIGHT + HALF_HEIGHT
        );
    }

    /// <summary>
    /// Builds the full world: NPC placements, the room matrix, the spaceship position, and material
    /// and heat arrays sized RoomsWide*192 by RoomsTall*192, indexed row-major. It yields a frame
    /// every 15 rooms so the loading screen can redraw. The seed seeds the global GD random state
    /// that every other choice uses, and the space-room walk.
    /// </summary>
    public static async Task<(SaveData_Map, short[] materialTypeIdMap, short[] heatMap, Dictionary<string, Vector2I?> artifactLocations, List<SaveData_NPCState> npcStates)> GenerateWorldAsync(int seed)
    {
		GD.Seed((ulong)seed);
		// RandRange is inclusive at both ends. The surface NPC columns stay left of the centre
		// start column (16) and right of it, so they never hit the start room or the sea columns 0
		// and 31.
		var settings = new ProcgenRoomMatrixSettings()
        {
            NpcSurfaceLeftX = GD.RandRange(8, 12),
            NpcSurfaceRightX = GD.RandRange(20, 24),
            NpcCaveHiX = GD.RandRange(8, 24),
            NpcCaveLoX = GD.RandRange(8, 24),
            NpcCityHiX = GD.RandRange(8, 24),
            NpcCityLoX = GD.RandRange(8, 24),
            NpcLabsHiX = GD.RandRange(8, 24),
            NpcLabsLoX = GD.RandRange(8, 24)
        };

		var npcTypes = new List<string>()
		{
			"Slug NPC",
			"Bee NPC",
			"Fire NPC",
			"Snowman NPC",
			"Dog NPC",
			"Robot NPC",
			"Mushroom NPC",
			"Reaper NPC"
		};

		// The order of this list is relied on: CreateRoomMatrix overwrites entries 6 and 7 with
		// the lab NPC positions it chooses.
		var npcStates = new List<SaveData_NPCState>();
		
		// The pixel offsets move each surface merchant from the room centre toward the room's
		// contents. Both values are tied to the layouts of the surface_forge_1 and surface_farm
		// templates.
		npcStates.Add(new SaveData_NPCState()
        {
            NPCTypeName = npcTypes[0],
            TilePosition = GetCoordsInCenterOfRoom(settings.NpcSurfaceLeftX, SURFACE_LEVEL) + new Vector2I(70, 32),
            ItemsBought = 0,
            LastTimeTheyWereSoldAnItem = -300,
            IsShipRepaired = false,
        });
        npcStates.Add(new SaveData_NPCState()
        {
            NPCTypeName = npcTypes[1],
            TilePosition = GetCoordsInCenterOfRoom(settings.NpcSurfaceRightX, SURFACE_LEVEL) + new Vector2I(-64, 32),
            ItemsBought = 0,
            LastTimeTheyWereSoldAnItem = -300,
            IsShipRepaired = false,
        });
        npcStates.Add(new SaveData_NPCState()
        {
            NPCTypeName = npcTypes[2],
            TilePosition = GetCoordsInCenterOfRoom(settings.NpcCaveHiX, CAVES_HI_LEVEL),
            ItemsBought = 0,
            LastTimeTheyWereSoldAnItem = -300,
            IsShipRepaired = false,
        });
        npcStates.Add(new SaveData_NPCState()
        {
            NPCTypeName = npcTypes[3],
            TilePosition = GetCoordsInCenterOfRoom(settings.NpcCaveLoX, CAVES_LO_LEVEL),
            ItemsBought = 0,
            LastTimeTheyWereSoldAnItem = -300,
            IsShipRepaired = false,
        });
        npcStates.Add(new SaveData_NPCState()
        {
            NPCTypeName = npcTypes[4],
            TilePosition = GetCoordsInCenterOfRoom(settings.NpcCityHiX, CITY_HI_LEVEL),
            ItemsBought = 0,
            LastTimeTheyWereSoldAnItem = -300,
            IsShipRepaired = false,
        });
        npcStates.Add(new SaveData_NPCState()
        {
            NPCTypeName = npcTypes[5],
            TilePosition = GetCoordsInCenterOfRoom(settings.NpcCityLoX, CITY_LO_LEVEL),
            ItemsBought = 0,
            LastTimeTheyWereSoldAnItem = -300,
            IsShipRepaired = false,
        });
        npcStates.Add(new SaveData_NPCState()
        {
            NPCTypeName = npcTypes[6],
            TilePosition = GetCoordsInCenterOfRoom(settings.NpcLabsHiX, DARK_HI_LEVEL),
            ItemsBought = 0,
            LastTimeTheyWereSoldAnItem = -300,
            IsShipRepaired = false,
        });
        npcStates.Add(new SaveData_NPCState()
        {
            NPCTypeName = npcTypes[7],
            TilePosition = GetCoordsInCenterOfRoom(settings.NpcLabsLoX, DARK_MID_LEVEL),
            ItemsBought = 0,
            LastTimeTheyWereSoldAnItem = -300,
            IsShipRepaired = false,
        });

		// The matrix must be built before the start room is searched for. CreateRoomMatrix also
		// updates npcStates[6] and [7] in place.
		string[,] roomMatrix = CreateRoomMatrix(settings, npcStates, seed);

		// init the world data
		Vector2I startRoomCoords = GetCoordsOfStartRoom(roomMatrix);
		Godot.GD.Print($"Start room coords: {startRoomCoords}");

		// Converts the room centre, shifted one quarter room down, to global units (cells * 8).
		// For example, room (16, 12) gives x = (3072+96)*8 = 25344 and y = (2304+144)*8 = 19584.
		SpaceshipWorldCoords = new Vector2I(
            x: (int)((startRoomCoords.X * ROOM_WIDTH + HALF_WIDTH) * 8f),
            y: (int)((startRoomCoords.Y * ROOM_WIDTH + HALF_WIDTH + QUARTER_WIDTH) * 8f)
        );

        SaveData_Map saveDataMap = new SaveData_Map()
		{
            RoomMatrix = roomMatrix,
			SpaceshipPosition = SpaceshipWorldCoords
		};
        
        int worldWidth = CurrentPlanetSettings.RoomsWide * ROOM_WIDTH;
        int worldHeight = CurrentPlanetSettings.RoomsTall * ROOM_HEIGHT;
        // One short per cell. At 32 x 32 rooms of 192 cells that is 6144 x 6144, or about 37.7
        // million entries for each array.
        short[] materialTypeIdMap = new short[worldWidth * worldHeight];
        short[] heatMap = new short[worldWidth * worldHeight];

        Godot.GD.Print("Generating world...");

        Godot.GD.Print("Filling materialTypeIdMap with -1...");
        // -1 marks empty space. It must be written before rooms are stamped, so cells a template
        // leaves unwritten still read as empty.
        for (int i = 0; i < materialTypeIdMap.Length; i++)
        {
            materialTypeIdMap[i] = -1; // Empty space
        }


        for (int y = 0; y < CurrentPlanetSettings.RoomsTall; y++)
        {
            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                var roomName = roomMatrix[y, x];
                // Null cells, such as row 11 and any band skipped by an early return, stay at -1.
                if (string.IsNullOrEmpty(roomName)) continue; // Skip empty rooms

                // The indexer throws on an unknown name, so the null check that follows catches
                // only a null value stored under the key.
                var room = ProcGenRooms.Data[roomName];
                if (room == null)
                {
                    Godot.GD.PrintErr("No room found with name '" + roomName + "', skipping.");
                    continue;
                }

                Godot.GD.Print($"Placing room '{room.Name}' at ({x}, {y})");
                // The slice is in cells. Apply receives worldWidth so it can index the flat arrays
                // row-major.
                RectInt roomSliceOnMap = new RectInt(x * ROOM_WIDTH, y * ROOM_HEIGHT, ROOM_WIDTH, ROOM_HEIGHT);
                room.Apply(materialTypeIdMap, heatMap, worldWidth, roomSliceOnMap);

                // fire a frame step
                int roomNumber = y * CurrentPlanetSettings.RoomsWide + x + 1;
                int totalRooms = CurrentPlanetSettings.RoomsWide * CurrentPlanetSettings.RoomsTall;
                float progress = (float)roomNumber / (float)totalRooms;
                LoadingScreen.Instance.SetProgress(progress);

                // Yielding every 15 rooms keeps the main thread responsive without paying a frame
                // wait for each of the 1024 rooms.
                if (roomNumber % 15 == 0)
                {
                    // await next frame
                    var tree = Game.Instance.GetTree();
                    await tree.ToSignal(tree, SceneTree.SignalName.ProcessFrame);
                }
            }
        }

        var artifactPlacements = PickArtifactLocations(saveDataMap);

        return (saveDataMap, materialTypeIdMap, heatMap, artifactPlacements, npcStates);
    }

    /// <summary>
    /// Puts each artifact at a random cell X in the middle cell row of one band. The X can fall
    /// anywhere across the full world width.
    /// </summary>
    private static Dictionary<string, Vector2I?> PickArtifactLocations(SaveData_Map saveDataMap)
    {
        Godot.GD.Print("Picking artifact locations...");
        // this includes: day/night disc, musicbox, peace ring
        return new Dictionary<string, Vector2I?>()
        {
            ["Day-Night Disc"] = new Vector2I(GetRandomXPositionWithinWorldBounds(), CAVES_HI_LEVEL * ROOM_HEIGHT + HALF_HEIGHT),
            ["Musicbox"] = new Vector2I(GetRandomXPositionWithinWorldBounds(), CITY_HI_LEVEL * ROOM_HEIGHT + HALF_HEIGHT),
            ["Peace Ring"] = new Vector2I(GetRandomXPositionWithinWorldBounds(), CITY_LO_LEVEL * ROOM_HEIGHT + HALF_HEIGHT)
        };
    }
    #endregion

    #region Room Matrix Population
    /// <summary>
    /// The returned value is in cells (0 to RoomsWide*192-1), not in room columns.
    /// </summary>
    private static int GetRandomXPositionWithinWorldBounds()
    {
        return GD.RandRange(0, CurrentPlanetSettings.RoomsWide * ROOM_WIDTH - 1);
	}

    /// <summary>
    /// Picks a room column not in the exclusion list. If every column were excluded, the loop would
    /// never end.
    /// </summary>
    private static int GetXPositionWithinWorldBounds(params int[] excludeXValues)
	{
        int candidate;
        do
        {
            candidate = GD.RandRange(0, CurrentPlanetSettings.RoomsWide - 1);
        }
        while (excludeXValues.Contains(candidate));
        return candidate;
    }

    /// <summary>
    /// Fills the room matrix band by band, in a set order: start, surface, caves, city, Biome3
    /// labs, dark fill, lava, then space. Caves and city rely on their rows being null when they
    /// begin. Lava and space assign cells directly, overwriting whatever lies in their rows. Any
    /// missing tag set returns the partly filled matrix early.
    /// </summary>
    public static string[,] CreateRoomMatrix(ProcgenRoomMatrixSettings settings, List<SaveData_NPCState> npcStates, int seed)
    {
		Godot.GD.Print($"{nameof(ProcGen_Ignis)}->{nameof(CreateRoomMatrix)}: Creating room matrix...");

		string[,] roomMatrix = new string[CurrentPlanetSettings.RoomsTall, CurrentPlanetSettings.RoomsWide];
        // Reset for each call, because PlaceRoom updates both lists and IsValidRoomPosition reads
        // them during cave expansion.
        UnoccupiedRoomPositions = new List<Vector2I>();

        Godot.GD.Print("RoomsTall: " + CurrentPlanetSettings.RoomsTall);
        Godot.GD.Print("RoomsWide: " + CurrentPlanetSettings.RoomsWide);

		#region Populate UnoccupiedRoomPositions
		// The matrix is new, so every cell is empty and this loop adds every position.
		for (int y = 0; y < CurrentPlanetSettings.RoomsTall; y++)
        {
            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                if (string.IsNullOrEmpty(roomMatrix[y, x]))
                {
                    UnoccupiedRoomPositions.Add(new Vector2I(x, y));
                }
            }
        }
        OccupiedRoomPositions = new List<Vector2I>();
        Godot.GD.Print($"Initialized UnoccupiedRoomPositions with {UnoccupiedRoomPositions.Count} positions.");
		#endregion

		#region Get Start Room and Its Tags
        var startRoomNames = GetRoomNamesWithTag("Start");
        Godot.GD.Print($"Found {startRoomNames.Length} rooms with tag 'Start'.");
        if (startRoomNames.Length == 0)
        {
            Godot.GD.PrintErr("No rooms found with tag 'Start', cannot place start room.");
            return roomMatrix;
        }
        string chosenStartRoom = startRoomNames[GD.RandRange(0, startRoomNames.Length - 1)];
        Godot.GD.Print("Chosen start room: " + chosenStartRoom);

        // The start room sits in the centre column of the surface row. With 32 columns that is
        // column 16.
        int startX = CurrentPlanetSettings.RoomsWide / 2;
        int startY = SURFACE_LEVEL;
        PlaceRoom(startX, startY, chosenStartRoom, roomMatrix);
        #endregion


		// NPC ROOMS
		string[] surfaceRoomNames = GetRoomNamesWithTag("Surface");
        if (surfaceRoomNames.Length == 0)
        {
            Godot.GD.PrintErr("No rooms found with tag 'Surface', cannot place surface rooms.");
            return roomMatrix;
        }
		// The NPC rooms go in before the fill loop. The loop skips occupied cells, so they
		// survive.
		PlaceRoom(settings.NpcSurfaceLeftX, SURFACE_LEVEL, "surface_forge_1", roomMatrix);
		PlaceRoom(settings.NpcSurfaceRightX, SURFACE_LEVEL, "surface_farm", roomMatrix);
		// Taking out the start room keeps it unique. If Surface held only the start room, the
		// array would be empty and the indexing below would fail.
		surfaceRoomNames = Array.FindAll(surfaceRoomNames, roomName => roomName != chosenStartRoom); // Remove the chosen start room from the list
        
        // Tower columns are 2, 6, 10, and so on up to 30. The lava band uses them to line tower
        // rooms up vertically.
        bool isTowerXValue(int x) => x % 4 == 2;

        Utils.Scramble(surfaceRoomNames); // Scramble the surface room names to randomize the order of fill
		int surfaceRoomIndex = 0;
		for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
		{
			if (x == startX) continue; // skip the start room position
			if (x == 0) // place the sea rooms on the far left and right of the surface
			{
				PlaceRoom(0, SURFACE_LEVEL, "surface_sea_left", roomMatrix);
				continue;
			}

			if (x == (CurrentPlanetSettings.RoomsWide - 1)) // place the sea rooms on the far left and right of the surface
			{
				PlaceRoom(CurrentPlanetSettings.RoomsWide - 1, SURFACE_LEVEL, "surface_sea_right", roomMatrix);
				continue;
			}

			// Once every shuffled name has been used, the list is reshuffled so names repeat
			// across the 29 or so free columns.
			if (surfaceRoomIndex >= surfaceRoomNames.Length)
			{
				surfaceRoomIndex = 0; // Reset index if we reach the end of the array
				Utils.Scramble(surfaceRoomNames); // Scramble again to ensure randomness
			}

			string roomName = surfaceRoomNames[surfaceRoomIndex];
			// The index advances only when a room is actually placed, so an occupied NPC column
			// does not use up a name.
			if (roomMatrix[SURFACE_LEVEL, x] != null) // Check if the room is already filled
			{
				Godot.GD.Print($"Room already placed at ({x}, {SURFACE_LEVEL}), cannot place surface room '{roomName}' there.");
				continue;
			}

			PlaceRoom(x, SURFACE_LEVEL, roomName, roomMatrix);
			surfaceRoomIndex++;
		}
		Godot.GD.Print("Placed all surface rooms.");

		// CAVES ROOMS
		string[] cavesRoomNames = GetRoomNamesWithTag("Caves");
		if (cavesRoomNames.Length == 0)
		{
			Godot.GD.PrintErr("No rooms found with tag 'Caves', cannot place cave rooms.");
			return roomMatrix;
		}
		Godot.GD.Print($"Found {cavesRoomNames.Length} rooms with tag 'Caves': {string.Join(", ", cavesRoomNames)}");

		PlaceRoom(settings.NpcCaveHiX, CAVES_HI_LEVEL, "caves_pocket_hi_npc", roomMatrix);
		PlaceRoom(settings.NpcCaveLoX, CAVES_LO_LEVEL, "caves_pocket_lo_npc", roomMatrix);

		// Keeps the ruby room out of both NPC columns. The ruby room always goes in the caves hi
		// row.
		int rubyX = GetXPositionWithinWorldBounds(settings.NpcCaveHiX, settings.NpcCaveLoX);
		PlaceRoom(rubyX, CAVES_HI_LEVEL, "caves_pocket_hi_ruby", roomMatrix);
		Godot.GD.Print($"Placed ruby room at ({rubyX}, {CAVES_HI_LEVEL})");
		// Repeatedly takes the first empty cell in the caves rows, reading row by row and left to
		// right despite the method's name. It seeds a room there and expands from it along the
		// room's openings, until both cave rows are full.
		do
		{
			Vector2I? startCavesPosition = FindRandomUnfilledRoomInStrata(roomMatrix, CAVES_HI_LEVEL, CAVES_LO_LEVEL); // They're both "LoHiMixed"
			if (startCavesPosition != null)
			{
				// FindRandomUnfilledRoomInStrata only searches minY to maxY, so this guard can
				// never trigger.
				if (startCavesPosition.Value.Y < CAVES_HI_LEVEL || startCavesPosition.Value.Y > CAVES_LO_LEVEL)
				{
					Godot.GD.PrintErr($"Selected room is out of caves strata bounds {startCavesPosition.Value}, discarding.");
					startCavesPosition = null; // Reset to null if out of bounds
				}
			}

			if (startCavesPosition == null)
			{
				Godot.GD.PrintErr("No unfilled rooms found in the caves strata.");
				return roomMatrix;
			}
			Godot.GD.Print($"Random unfilled cave room found at {startCavesPosition.Value}");

			int targetX = startCavesPosition.Value.X;
			int targetY = startCavesPosition.Value.Y;

			List<ProcGenRoom> validCandidateRooms = FindValidCaveRoomsForTargetPosition(targetX, targetY, cavesRoomNames, roomMatrix);
			Godot.GD.Print($"Found {validCandidateRooms.Count} candidate cave rooms for position ({targetX}, {targetY}). {string.Join(", ", validCandidateRooms.Select(r => r.Name))}");

			// With no valid candidate the cell is filled with EMPTY_ROOM, so the next pass moves
			// on to another position.
			string chosenCaveStartRoom = Utils.Random(validCandidateRooms)?.Name ?? EMPTY_ROOM;
			Godot.GD.Print($"Chosen cave start room: {chosenCaveStartRoom} at ({targetX}, {targetY})");

			// The finder only returns empty cells, so this branch is never taken; the continue
			// jumps straight to the loop condition.
			if (roomMatrix[targetY, targetX] != null) // Check if the room is already filled
			{
				Godot.GD.Print($"Room already placed at ({targetX}, {targetY}), cannot place cave room '{chosenCaveStartRoom}' there.");
				continue;
			}
			PlaceRoom(targetX, targetY, chosenCaveStartRoom, roomMatrix);

			// now seek to find tags on chosen room. if the tags are Right, Left, Up, Down, place rooms at that position

			// recursive function to expand the chosen cave room
			ExpandCaveRoom(chosenCaveStartRoom, targetX, targetY, cavesRoomNames, roomMatrix);
		} while (FindRandomUnfilledRoomInStrata(roomMatrix, CAVES_HI_LEVEL, CAVES_LO_LEVEL) != null);
		Godot.GD.Print("Placed all cave rooms.");



		// CITY ROOMS
		string[] cityRoomNames = GetRoomNamesWithTag("City");
        if (cityRoomNames.Length == 0)
        {
            Godot.GD.PrintErr("No rooms found with tag 'City', cannot place city rooms.");
            return roomMatrix;
        }

		PlaceRoom(settings.NpcCityHiX, CITY_HI_LEVEL, "city_pocket_hi_npc", roomMatrix);
		PlaceRoom(settings.NpcCityLoX, CITY_LO_LEVEL, "city_pocket_lo_npc", roomMatrix);


		// Groups city templates into multi-room pieces by following each room's SpecificRooms
		// links. Every name is used as the start of a piece or pulled into a piece, so every name
		// ends up in exactly one piece.
		var placedPieces = new List<CityProcgenPiece>();
		var allRoomNames = new List<string>(cityRoomNames);

		while (allRoomNames.Count > 0)
		{
 			var roomsInThisPiece = new List<(Vector2I, ProcGenRoom)>(); // offset, room
			string randomCityRoom = Utils.Random(allRoomNames);
			// Each chosen name is removed from the pool, so a template cannot be the seed of two
			// pieces.
			allRoomNames = allRoomNames.Where(r => r != randomCityRoom).ToList();
			var room = ProcGenRooms.Data[randomCityRoom];
			if (room == null)
			{
				Godot.GD.PrintErr("No room found with name '" + randomCityRoom + "', skipping.");
				continue;
			}

			var roomOffset = new Vector2I(0, 0); // start with the first tile
			roomsInThisPiece.Add((roomOffset, room));


			if (room.RequiresAnySpecificAdjacentRooms)
			{
				Godot.GD.Print("Expanding city room piece starting with '" + room.Name + "'...");
				ExpandCityRoom(roomOffset, room, roomsInThisPiece, ref allRoomNames);
			}

			#region Determine width and height of piece and populate piece
			Godot.GD.Print($"Finished expanding city room piece with {roomsInThisPiece.Count} rooms, and following offsets: {string.Join(", ", roomsInThisPiece.Select(r => $"({r.Item1.X},{r.Item1.Y}:'{r.Item2.Name}')"))}");

			// Offsets can be negative after expanding left or up. Subtracting the minimums moves
			// the piece so its top-left is at (0, 0). For example, offsets (-1,0) and (0,0) become
			// (0,0) and (1,0), giving width 2.
			int minX = roomsInThisPiece.Min(r => r.Item1.X);
			int maxX = roomsInThisPiece.Max(r => r.Item1.X);
			int minY = roomsInThisPiece.Min(r => r.Item1.Y);
			int maxY = roomsInThisPiece.Max(r => r.Item1.Y);

			int width = maxX - minX + 1;
			int height = maxY - minY + 1;

			var piece = new CityProcgenPiece(width, height);
			foreach ((Vector2I offset, ProcGenRoom room2) in roomsInThisPiece)
			{
				int adjustedX = offset.X - minX; // Normalize to piece coordinates
				int adjustedY = offset.Y - minY; // Normalize to piece coordinates
				piece.AddRoom(room2, adjustedX, adjustedY);
			}

			placedPieces.Add(piece);
			Godot.GD.Print($"Created CityProcgenPiece {piece}");
			#endregion
		}

		// now process valid strata positions and apply pieces to locations
		do
		{
			// Always the leftmost empty cell in the top unfilled city row. The piece's top-left is
			// anchored there.
			Vector2I? unfilledRoomCoords = FindRandomUnfilledRoomInStrata(roomMatrix, CITY_HI_LEVEL, CITY_LO_LEVEL);
			if (unfilledRoomCoords != null)
			{
				if (unfilledRoomCoords.Value.Y < CITY_HI_LEVEL || unfilledRoomCoords.Value.Y > CITY_LO_LEVEL)
				{
					Godot.GD.PrintErr($"Selected room is out of city strata bounds {unfilledRoomCoords.Value}, discarding.");
					unfilledRoomCoords = null; // Reset to null if out of bounds
				}
			}

			if (unfilledRoomCoords == null)
			{
				Godot.GD.PrintErr("No unfilled rooms found in the city strata.");
				return roomMatrix;
			}
			Godot.GD.Print($"Random unfilled city room found at {unfilledRoomCoords.Value}");

			int targetX = unfilledRoomCoords.Value.X;
			int targetY = unfilledRoomCoords.Value.Y;

			var validCandidatePieces = new List<CityProcgenPiece>();
			foreach (var cityPiece in placedPieces)
			{
				bool fitsInRange = true;
				
				// A piece fits only if every cell is in bounds, each room's Hi/Lo tag matches its
				// row (15 for Hi, 16 for Lo), and the target cell is empty. Holes in the piece are
				// ignored.
				for (int PieceY = 0; PieceY < cityPiece.Height; PieceY++)
				{
					for (int pieceX = 0; pieceX < cityPiece.Width; pieceX++)
					{
						int newX = targetX + pieceX; // Normalize to piece coordinates
                        int newY = targetY + PieceY; // Normalize to piece coordinates
						if (newX < 0 || newX >= roomMatrix.GetLength(1) || newY < 0 || newY >= roomMatrix.GetLength(0))
						{
							fitsInRange = false;
							break; // Out of bounds, this room won't fit
						}

						if (cityPiece.Rooms[pieceX, PieceY] != null)
						{
							var room = cityPiece.Rooms[pieceX, PieceY];

                            // A piece taller than two rows can never fit, because rows outside 15
                            // and 16 fail this test.
                            if (!((newY == CITY_HI_LEVEL && room.Tags.Contains("Hi")) || (newY == CITY_LO_LEVEL && room.Tags.Contains("Lo"))))
							{
								fitsInRange = false;
								break; // Room doesn't match the expected depth, this piece won't fit
							}
							if (!string.IsNullOrEmpty(roomMatrix[newY, newX])) 
							{
								fitsInRange = false;
								break;// Room already placed, this piece cannot be placed here. try again
							}
						}
					}
					if (!fitsInRange) break; // Exit the loop if this piece doesn't fit
				}
				if (fitsInRange) validCandidatePieces.Add(cityPiece);
			}

            // Pieces are reused, so one template can appear several times across the band.
            if (validCandidatePieces.Count > 0)
            {
                // choose a random piece from the valid candidates
                var chosenPiece = Utils.Random(validCandidatePieces);

                // place this entire piece
                for (int pieceX = 0; pieceX < chosenPiece.Width; pieceX++)
                {
                    for (int pieceY = 0; pieceY < chosenPiece.Height; pieceY++)
                    {
                        int newX = targetX + pieceX;
                        int newY = targetY + pieceY;
                        if (chosenPiece.Rooms[pieceX, pieceY] != null) // Check if the room exists in the piece
                        {
                            Godot.GD.Print($"Placing room '{chosenPiece.Rooms[pieceX, pieceY].Name}' at ({newX}, {newY})");
                            PlaceRoom(newX, newY, chosenPiece.Rooms[pieceX, pieceY].Name, roomMatrix);
                        }
                    }
                }
            }
            else
            {
                Godot.GD.PrintErr("No fitting city pieces found for placement.");
                // With nothing that fits, the rest of the city rows stay empty. Unlike the other
                // failures, the code carries on to the next band instead of returning.
                break;
            }
        } while (FindRandomUnfilledRoomInStrata(roomMatrix, CITY_HI_LEVEL, CITY_LO_LEVEL) != null);
		Godot.GD.Print("Placed all city rooms.");

        // BIOME 3 ROOMS
        if (GetRoomNamesWithTag("Biome3").Length == 0)
        {
            Godot.GD.PrintErr("No rooms found with tag 'Biome3', cannot place Biome3 rooms.");
            return roomMatrix;
        }
        // Each cell of the tag matrix holds the full set of tags a lab room must have. Techbase
        // cells form a left-to-right path across the three dark rows.
        var tagMatrix = GenerateBiome3RoomTagMatrix();

		List<int> availableTechBaseXValuesInTopRow = new List<int>();
		List<int> availableTechBaseXValuesInMidRow = new List<int>();
        for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
        {
            // Lab NPC rooms go only in cells off the path. The lower NPC is limited to the middle
            // row.
            if (!tagMatrix[x, 0].Contains(TECHBASE_TAG))
            {
                availableTechBaseXValuesInTopRow.Add(x);
            }
            if (!tagMatrix[x, 1].Contains(TECHBASE_TAG))
            {
                availableTechBaseXValuesInMidRow.Add(x);
            }
        }

		int upperNpcX = availableTechBaseXValuesInTopRow.Count > 0 ? Utils.Random(availableTechBaseXValuesInTopRow) : settings.NpcLabsHiX; // If no available rooms, use the provided X value
		int lowerNpcX = availableTechBaseXValuesInMidRow.Count > 0 ? Utils.Random(availableTechBaseXValuesInMidRow) : settings.NpcLabsLoX; // If no available rooms, use the provided X value


		PlaceRoom(upperNpcX, DARK_HI_LEVEL, "labs_npc_hi", roomMatrix);
		// Moves the lab merchants to the columns chosen here, replacing the provisional X values
		// set in GenerateWorldAsync.
		npcStates[6].TilePosition = GetCoordsInCenterOfRoom(upperNpcX, DARK_HI_LEVEL);

		PlaceRoom(lowerNpcX, DARK_MID_LEVEL, "labs_npc_lo", roomMatrix);
        npcStates[7].TilePosition = GetCoordsInCenterOfRoom(lowerNpcX, DARK_MID_LEVEL);

        for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
        {
            for (int y = 0; y < BIOME_3_HEIGHT_IN_ROOMS; y++)
            {
                // The NPC rooms already fill their cells, so they are skipped here.
                if (string.IsNullOrEmpty(roomMatrix[DARK_HI_LEVEL + y, x]))
                {
                    var tagsForThisCell = tagMatrix[x, y];
                    string[] roomNamesInThisBiomeTagMatrixCell = GetRoomNamesWithAllTags(
                        tagsForThisCell.ToArray()
                    );

					Vector2I worldPos = new Vector2I(x, DARK_HI_LEVEL + y);

					if (roomNamesInThisBiomeTagMatrixCell.Length == 0)
                    {
						Godot.GD.PrintErr($"No rooms found with tags {string.Join(", ", tagsForThisCell)} for Biome 3 cell ({x}, {y}), cannot place room.");
						// If no room carries every required tag, the cell falls back to any Dark
						// room. If Dark is empty as well, Utils.Random is given an empty array.
						var emergencyFillRoom = Utils.Random(GetRoomNamesWithTag("Dark"));
						PlaceRoom(worldPos.X, worldPos.Y, emergencyFillRoom, roomMatrix);
                        continue;
                    }

					string chosenRoom = Utils.Random(roomNamesInThisBiomeTagMatrixCell);
					PlaceRoom(worldPos.X, worldPos.Y, chosenRoom, roomMatrix);
                }
            }
        }


		string[] darkRoomNames = GetRoomNamesWithTag("Dark");
        if (darkRoomNames.Length == 0)
        {
            Godot.GD.PrintErr("No rooms found with tag 'Dark', cannot place dark rooms.");
            return roomMatrix;
        }

        // Fills rows 20 and below with Dark rooms. The lava and space passes below then overwrite
        // rows 20 to 31, so this leaves its rooms only in cells nothing else writes.
        for (int y = DARK_LO_LEVEL + 1; y < roomMatrix.GetLength(0); y++)
        {
			for (int x = 0; x < roomMatrix.GetLength(1); x++)
			{
				if (string.IsNullOrEmpty(roomMatrix[y, x]))
				{
					string chosenRoom = Utils.Random(darkRoomNames);
					PlaceRoom(x, y, chosenRoom, roomMatrix);
				}
			}
		}


		Godot.GD.Print("Placed all dark rooms.");

		// LAVA CAVES ROOMS
		Godot.GD.Print("Generating lava caves.");
        string lavaCaveTag = "LavaCaves"; // Using only LavaCaves, we need to test biome to determine Hi/Lo

		// The lava rows are filled from the bottom up: Y4 hallway or intersection at row 23, Y3
		// lake or tower at 22, Y2 islands or tower at 21, and Y1 ceiling or tower at 20. Tower
		// columns get the tower pieces, so each forms a vertical shaft.
		for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
        {
			#region Bottom Tower
			if (isTowerXValue(x))
			{
				string[] intersectionRooms = GetRoomNamesWithAllTags(lavaCaveTag, "Y4", "Intersection");
				if (intersectionRooms.Length > 0)
				{
					string chosenRoom = Utils.Random(intersectionRooms);
					// Assigned directly without PlaceRoom, so the occupancy lists are not updated.
					// Nothing reads them after this point.
					roomMatrix[LAVA_LO_LEVEL, x] = chosenRoom; // Place the intersection room in the bottom row
				}
				else
				{
					Godot.GD.PrintErr($"No rooms found with tags '{lavaCaveTag}', 'Y4', and 'Intersection', cannot place intersection room at ({x}, {LAVA_LO_LEVEL})");
					roomMatrix[LAVA_LO_LEVEL, x] = EMPTY_ROOM; 
				}
			}
			else
			{
				string[] hallwayRooms = GetRoomNamesWithAllTags(lavaCaveTag, "Y4", "Hallway");
				if (hallwayRooms.Length > 0)
				{
					string chosenRoom = Utils.Random(hallwayRooms);
					roomMatrix[LAVA_LO_LEVEL, x] = chosenRoom; // Place the hallway room in the bottom row
				}
				else
				{
					Godot.GD.PrintErr($"No rooms found with tags '{lavaCaveTag}', 'Y4', and 'Hallway', cannot place hallway room at ({x}, {LAVA_LO_LEVEL})");
					roomMatrix[LAVA_LO_LEVEL, x] = EMPTY_ROOM; 
				}
			}
			#endregion
		}

		for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
		{
			#region Second Level Up
			if (isTowerXValue(x))
			{
				string[] towerRooms = GetRoomNamesWithAllTags(lavaCaveTag, "Y3", "Tower");
				if (towerRooms.Length > 0)
				{  
					string chosenRoom = Utils.Random(towerRooms);
					roomMatrix[22, x] = chosenRoom; // Place the tower room in the second row up
				}
				else
				{
					Godot.GD.PrintErr($"No rooms found with tags '{lavaCaveTag}', 'Y3', and 'Tower', cannot place tower room at ({x}, 22)");
					roomMatrix[22, x] = EMPTY_ROOM; 
				}
			}
			else
			{
				string[] lakeRooms = GetRoomNamesWithAllTags(lavaCaveTag, "Y3", "Lake");
				if (lakeRooms.Length > 0)
				{
					string chosenRoom = Utils.Random(lakeRooms);
					roomMatrix[22, x] = chosenRoom; // Place the lava cave room in the second row up
				}
				else
				{
					Godot.GD.PrintErr($"No rooms found with tags '{lavaCaveTag}', 'Y3', and 'Lake', cannot place lava cave room at ({x}, 22)");
					roomMatrix[22, x] = EMPTY_ROOM; 
				}
			}
			#endregion
		}

		for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
		{
			#region Third Level Up
			if (isTowerXValue(x))
			{
				string[] towerRooms = GetRoomNamesWithAllTags(lavaCaveTag, "Y2", "Tower");
				if (towerRooms.Length > 0)
				{
					string chosenRoom = Utils.Random(towerRooms);
					roomMatrix[21, x] = chosenRoom; // Place the tower room in the third row up
				}
				else
				{
					Godot.GD.PrintErr($"No rooms found with tags '{lavaCaveTag}', 'Y2', and 'Tower', cannot place tower room at ({x}, 21)");
					roomMatrix[21, x] = EMPTY_ROOM; 
				}
			}
			else
			{
				string[] islandRooms = GetRoomNamesWithAllTags(lavaCaveTag, "Y2", "Islands");
				if (islandRooms.Length > 0)
				{
					string chosenRoom = Utils.Random(islandRooms);
					roomMatrix[21, x] = chosenRoom; // Place the lava cave room in the third row up
				}
				else
				{
					Godot.GD.PrintErr($"No rooms found with tags '{lavaCaveTag}', 'Y2', and 'Islands', cannot place lava cave room at ({x}, 21)");
					roomMatrix[21, x] = EMPTY_ROOM; 
				}
			}
			#endregion
		}

		for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
		{
			#region Fourth Level Up
			if (isTowerXValue(x))
			{
				string[] towerRooms = GetRoomNamesWithAllTags(lavaCaveTag, "Y1", "Tower");
				if (towerRooms.Length > 0)
				{
					string chosenRoom = Utils.Random(towerRooms);
					roomMatrix[20, x] = chosenRoom; // Place the tower room in the fourth row up
				}
				else
				{
					Godot.GD.PrintErr($"No rooms found with tags '{lavaCaveTag}', 'Y1', and 'Tower', cannot place tower room at ({x}, 20)");
					roomMatrix[20, x] = EMPTY_ROOM; 
				}
			}
			else
			{
				string[] ceilingRooms = GetRoomNamesWithAllTags(lavaCaveTag, "Y1", "Ceiling");
				if (ceilingRooms.Length > 0)
				{
					string chosenRoom = Utils.Random(ceilingRooms);
					roomMatrix[20, x] = chosenRoom; // Place the lava cave room in the fourth row up
				}
				else
				{
					Godot.GD.PrintErr($"No rooms found with tags '{lavaCaveTag}', 'Y1', and 'Ceiling', cannot place ceiling room at ({x}, 20)");
					roomMatrix[20, x] = EMPTY_ROOM; 
				}
			}
			#endregion
		}
		Godot.GD.Print("Placed all lava cave rooms.");

		// fill in remainder with lava rooms
		for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
		{
			// LAVA_HI_LEVEL + 4 equals MAGMA_LEVEL (24), so this fills rows 24 to 31.
			for (int y = LAVA_HI_LEVEL + 4; y < roomMatrix.GetLength(0); y++)
			{
				roomMatrix[y, x] = "lava_room";
			}
		}


        // SPACE ROOMS
        Godot.GD.Print("Generating space rooms.");
        string spaceTag = "Space"; // Using only Space, we need to test biome to determine Hi/Lo
        string[] spaceRooms = GetRoomNamesWithAllTags(spaceTag);
        // Two space rows per column gives 64 picks. The walk's length and its wrap-around decide
        // how often templates repeat.
        int uniqueRooms = 2 * CurrentPlanetSettings.RoomsWide; // 2 rooms per column (top and bottom)
        int[] randomWalkedArr = Utils.GenerateRandomWalk(spaceRooms.Length, uniqueRooms, seed);
        int randomWalkedIndex = 0;
        for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
        {
            if (spaceRooms.Length > 0)
            {
                // The modulo keeps indexing inside the walk even if it comes back shorter than
                // asked for. If spaceRooms is empty, this branch is never reached.
                roomMatrix[SPACE_HI_LEVEL, x] = spaceRooms[randomWalkedArr[randomWalkedIndex % randomWalkedArr.Length]];
            }
            else
            {
                Godot.GD.PrintErr($"No rooms found with tags '{spaceTag}', cannot place intersection room at ({x}, {SPACE_HI_LEVEL})");
                roomMatrix[SPACE_HI_LEVEL, x] = EMPTY_ROOM; 
            }

            randomWalkedIndex++; // each of these is unique, until the next run through

            if (spaceRooms.Length > 0)
            {
                roomMatrix[SPACE_LO_LEVEL, x] = spaceRooms[randomWalkedArr[randomWalkedIndex % randomWalkedArr.Length]];
            }
            else
            {
                Godot.GD.PrintErr($"No rooms found with tags '{spaceTag}', cannot place intersection room at ({x}, {SPACE_LO_LEVEL})");
                roomMatrix[SPACE_LO_LEVEL, x] = EMPTY_ROOM;
			}

            randomWalkedIndex++; // each of these is unique, until the next run through
        }
		Godot.GD.Print("Placed all space rooms.");


        // FIN
        return roomMatrix;
    }


    #region Biome 3
    /// <summary>
    /// Builds a RoomsWide x 3 tag matrix. Each cell starts with Biome3 and then gains either path
    /// tags (Techbase, opening directions, Terminus) or one scarce-mineral tag.
    /// </summary>
    private static HashSet<string>[,] GenerateBiome3RoomTagMatrix()
    {
        var tagMatrix = new HashSet<string>[CurrentPlanetSettings.RoomsWide, 3]; // 3 rows for Biome 3, each cell can have multiple tags
        for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
        {
            for (int y = 0; y < 3; y++)
            {
                tagMatrix[x, y] = new HashSet<string> { "Biome3" }; // Initialize with Biome3 tag
            }
        }

		// Step A: Pick a Starting Column (Left Edge). Start in left column
		int currentY = (int) (Godot.GD.Randi() % 3); // Random row for the start


        var currentPathPosition = new Vector2I(0, currentY); // Start at the left edge
        tagMatrix[currentPathPosition.X, currentPathPosition.Y].Add(TECHBASE_TAG); // Mark this room as a "TechBase" room
        tagMatrix[currentPathPosition.X, currentPathPosition.Y].Add("Terminus"); // it is an end of the path, in the left column of the matrix
        tagMatrix[currentPathPosition.X, currentPathPosition.Y].Add("Right"); // it opens onto the next room in the matrix, to the right



		// Define human-readable directional tags
		Dictionary<CardinalDirection, string> directionTags = new Dictionary<CardinalDirection, string>()
        {
            { CardinalDirection.Up, "Up" },
            { CardinalDirection.Down, "Down" },
            { CardinalDirection.Left, "Left" },
            { CardinalDirection.Right, "Right" }
        };

        // Step 3: Generate a random path
        CardinalDirection incomingDirection = CardinalDirection.Right; // Start moving right

        do // March right, adding each to vertical path
        {
            // The direction is chosen before moving, but the step uses the previous
            // incomingDirection. The tags placed on the next cell therefore describe the direction
            // the path takes when it leaves that cell.
            CardinalDirection outgoingDirection = PickOutgoingDirectionOfNextRoom(incomingDirection, currentPathPosition);

            // move in the next direction to compute the next path position
            Vector2I nextPathPosition = Utils.MoveInDirection(currentPathPosition, incomingDirection);

            // Step C: Update Tags for the current path position
            if (nextPathPosition.X == CurrentPlanetSettings.RoomsWide - 1) // End of the path
            {
                tagMatrix[CurrentPlanetSettings.RoomsWide - 1, currentPathPosition.Y].Add(TECHBASE_TAG); // Mark this room as a "TechBase" room
                tagMatrix[CurrentPlanetSettings.RoomsWide - 1, currentPathPosition.Y].Add("Terminus"); // it is the other end of the path
                tagMatrix[CurrentPlanetSettings.RoomsWide - 1, currentPathPosition.Y].Add("Left"); // Mark this room as "Left" only                      
            }
            else
            {
                tagMatrix[nextPathPosition.X, nextPathPosition.Y].Add(TECHBASE_TAG); // Mark this room as a "TechBase" room
                tagMatrix[nextPathPosition.X, nextPathPosition.Y].Add(directionTags[Utils.GetOpposite(incomingDirection)]);
                tagMatrix[nextPathPosition.X, nextPathPosition.Y].Add(directionTags[outgoingDirection]);
            }

			// Step D: Move to the next position
			currentPathPosition = nextPathPosition;
            incomingDirection = outgoingDirection;

        } while (currentPathPosition.X < CurrentPlanetSettings.RoomsWide - 1);


		#region Scarcity Placement Logic
		// Non-path cells cycle through the five shuffled tags in column-major order, so each
		// mineral turns up about equally often.
		string[] scarceMinableTags = { "Oil", "Rare", "Titanium", "Palladium", "Tungsten" };
		Utils.Scramble(scarceMinableTags); // Scramble the scarce minable tags to randomize the order of placement

		int scarceMinableTagsUsed = 0;
		for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
		{
			for (int y = 0; y < 3; y++)
			{
				if (!tagMatrix[x, y].Contains(TECHBASE_TAG)) // the "Techbase" tagged rooms get no minable tag
				{
					tagMatrix[x, y].Add(scarceMinableTags[scarceMinableTagsUsed]);
					scarceMinableTagsUsed = (scarceMinableTagsUsed + 1) % scarceMinableTags.Length;
				}
			}
		}
		#endregion


		return tagMatrix;
    }

    /// <summary>
    /// Only Right as the incoming direction branches. Top and bottom rows never choose a move that
    /// would leave the three rows. Any other incoming direction, such as after a vertical move,
    /// always goes Right, so the path never makes two vertical steps in a row.
    /// </summary>
    private static CardinalDirection PickOutgoingDirectionOfNextRoom(CardinalDirection incomingDirection, Vector2I roomCoords)
    {
        if (incomingDirection == CardinalDirection.Right)
        {
            if (roomCoords.Y == 0)
            {
                return GD.Randi() % 2 == 0 ? CardinalDirection.Right : CardinalDirection.Down;
            }
            else if (roomCoords.Y == 1)
            {
                switch (GD.Randi() % 3)
                {
                    case 0: return CardinalDirection.Right;
                    case 1: return CardinalDirection.Down;
                    case 2: return CardinalDirection.Up;
                }
            }
            else if (roomCoords.Y == 2)
            {
                return GD.Randi() % 2 == 0 ? CardinalDirection.Right : CardinalDirection.Up;
            }
        }
        return CardinalDirection.Right; // default fallback
    }
    #endregion

    #region Caves
    /// <summary>
    /// Despite the name, this is deterministic: it returns the first empty cell, scanning rows minY
    /// to maxY and then left to right. It returns null when the band is full. It also logs every
    /// cell it checks.
    /// </summary>
    private static Vector2I? FindRandomUnfilledRoomInStrata(string[,] roomMatrix, int minY, int maxY)
    {
        Godot.GD.Print($"Finding random unfilled room in strata between Y={minY} and Y={maxY}...");
        Godot.GD.Print($"RoomMatrix size: {roomMatrix.GetLength(0)} rows, {roomMatrix.GetLength(1)} columns");

        for (int y = minY; y <= maxY; y++)
        {
            for (int x = 0; x < roomMatrix.GetLength(1); x++)
            {
                Godot.GD.Print($"Checking position ({x}, {y}): '{roomMatrix[y, x]}'");
                if (roomMatrix[y, x] == null || roomMatrix[y, x] == "")
                {
                    return new Vector2I(x, y); // Return the first unfilled room found in the specified strata
                }
            }
        }
        return null; // No unfilled rooms found in the specified strata
    }

    /// <summary>
    /// Depth-first growth of a city piece. Each direction follows only the first SpecificRooms
    /// entry, and only when that name is still in the pool. Taking the name out of the pool stops
    /// cycles and reuse. The list is passed by ref because it gets replaced, not changed in place.
    /// </summary>
    private static void ExpandCityRoom(Vector2I currentOffset, ProcGenRoom currentRoom, List<(Vector2I, ProcGenRoom)> roomsInThisPiece, ref List<string> cityRoomNamesRemaining)
    {
        Godot.GD.Print("City room names remaining: " + string.Join(", ", cityRoomNamesRemaining));
		if (currentRoom.Left.SpecificRooms.Count > 0)
		{
			string leftRoomName = currentRoom.Left.SpecificRooms[0];
			if (cityRoomNamesRemaining.Contains(leftRoomName))
			{
				Godot.GD.Print("Expanding left from room '" + currentRoom.Name + "'...");
				cityRoomNamesRemaining = cityRoomNamesRemaining.Where(r => r != leftRoomName).ToList();
				var leftRoom = ProcGenRooms.Data[leftRoomName];
				if (leftRoom != null)
				{
					// Offsets are in room units, with negative Y going up. Two branches can still
					// land on the same offset, and a later one overwrites the earlier one in the
					// piece.
					roomsInThisPiece.Add((currentOffset + new Vector2I(-1, 0), leftRoom)); // left room is at left of current room
					if (leftRoom.RequiresAnySpecificAdjacentRooms)
					{
						ExpandCityRoom(currentOffset + new Vector2I(-1, 0), leftRoom, roomsInThisPiece, ref cityRoomNamesRemaining);
					}
				}
				else
				{
					Godot.GD.PrintErr("No room found with name '" + leftRoomName + "', skipping.");
				}
			}
		}

		// Process right expansion
		if (currentRoom.Right.SpecificRooms.Count > 0)
		{
			string rightRoomName = currentRoom.Right.SpecificRooms[0];
			if (cityRoomNamesRemaining.Contains(rightRoomName))
			{
				Godot.GD.Print("Expanding right from room '" + currentRoom.Name + "'...");
				cityRoomNamesRemaining = cityRoomNamesRemaining.Where(r => r != rightRoomName).ToList();
				var rightRoom = ProcGenRooms.Data[rightRoomName];
				if (rightRoom != null)
				{
					roomsInThisPiece.Add((currentOffset + new Vector2I(1, 0), rightRoom)); // right room is at right of current room
					if (rightRoom.RequiresAnySpecificAdjacentRooms)
					{
						ExpandCityRoom(currentOffset + new Vector2I(1, 0), rightRoom, roomsInThisPiece, ref cityRoomNamesRemaining);
					}
				}
				else
				{
					Godot.GD.PrintErr("No room found with name '" + rightRoomName + "', skipping.");
				}
			}
		}

		// Process up expansion
		if (currentRoom.Up.SpecificRooms.Count > 0)
		{
			string upRoomName = currentRoom.Up.SpecificRooms[0];
			if (cityRoomNamesRemaining.Contains(upRoomName))
			{
				Godot.GD.Print("Expanding up from room '" + currentRoom.Name + "'...");
				cityRoomNamesRemaining = cityRoomNamesRemaining.Where(r => r != upRoomName).ToList();
				var upRoom = ProcGenRooms.Data[upRoomName];
				if (upRoom != null)
				{
					roomsInThisPiece.Add((currentOffset + new Vector2I(0, -1), upRoom)); // up room is above current room
					if (upRoom.RequiresAnySpecificAdjacentRooms)
					{
						ExpandCityRoom(currentOffset + new Vector2I(0, -1), upRoom, roomsInThisPiece, ref cityRoomNamesRemaining);
					}
				}
				else
				{
					Godot.GD.PrintErr("No room found with name '" + upRoomName + "', skipping.");
				}
			}
		}

		// Process down expansion
		if (currentRoom.Down.SpecificRooms.Count > 0)
		{
			string downRoomName = currentRoom.Down.SpecificRooms[0];
			if (cityRoomNamesRemaining.Contains(downRoomName))
			{
				Godot.GD.Print("Expanding down from room '" + currentRoom.Name + "'...");
				cityRoomNamesRemaining = cityRoomNamesRemaining.Where(r => r != downRoomName).ToList();
				var downRoom = ProcGenRooms.Data[downRoomName];
				if (downRoom != null)
				{
					roomsInThisPiece.Add((currentOffset + new Vector2I(0, 1), downRoom)); // down room is below current room
					if (downRoom.RequiresAnySpecificAdjacentRooms)
					{
						ExpandCityRoom(currentOffset + new Vector2I(0, 1), downRoom, roomsInThisPiece, ref cityRoomNamesRemaining);
					}
				}
				else
				{
					Godot.GD.PrintErr("No room found with name '" + downRoomName + "', skipping.");
				}
			}
		}
	}

    /// <summary>
    /// Filters cave templates for a cell. A candidate needs the Caves tag and a Hi/Lo tag matching
    /// its row (13 or 14). It must not open off the matrix edge, and each opening must match what
    /// an occupied neighbour shows on the shared side; an empty side imposes nothing.
    /// </summary>
    private static List<ProcGenRoom> FindValidCaveRoomsForTargetPosition(int targetX, int targetY, string[] caveRoomNames, string[,] roomMatrix)
    {
        // Get neighbors
        ProcGenRoom left = null, right = null, up = null, down = null;

        if (targetX > 0)
        {
            // The indexer throws if a neighbour's name is not a known template.
            left = roomMatrix[targetY, targetX - 1] != null
                ? ProcGenRooms.Data[roomMatrix[targetY, targetX - 1]]
                : null;
        }
        if (targetX < roomMatrix.GetLength(1) - 1)
        {
            right = roomMatrix[targetY, targetX + 1] != null
                ? ProcGenRooms.Data[roomMatrix[targetY, targetX + 1]]
                : null;
        }
        if (targetY > 0)
        {
            up = roomMatrix[targetY - 1, targetX] != null
                ? ProcGenRooms.Data[roomMatrix[targetY - 1, targetX]]
                : null;
        }
        if (targetY < roomMatrix.GetLength(0) - 1)
        {
            down = roomMatrix[targetY + 1, targetX] != null
                ? ProcGenRooms.Data[roomMatrix[targetY + 1, targetX]]
                : null;
        }

        // Keep the bool checks for compatibility flags
        bool leftExpectsOpeningRight = left != null && left.Tags.Contains("Right");
        bool rightExpectsOpeningLeft = right != null && right.Tags.Contains("Left");
        bool upExpectsOpeningDown = up != null && up.Tags.Contains("Down");
        bool downExpectsOpeningUp = down != null && down.Tags.Contains("Up");

        // A placed neighbour with no opening toward this cell rules out any candidate that opens
        // toward it.
        bool leftExpectsNoOpeningRight = left != null && !left.Tags.Contains("Right");
        bool rightExpectsNoOpeningLeft = right != null && !right.Tags.Contains("Left");
        bool upExpectsNoOpeningDown = up != null && !up.Tags.Contains("Down");
        bool downExpectsNoOpeningUp = down != null && !down.Tags.Contains("Up");

        // List to hold valid candidate rooms
        List<ProcGenRoom> validCandidateRooms = new List<ProcGenRoom>();

        // Iterate over all cave rooms
        foreach (var roomName in caveRoomNames)
        {
            Godot.GD.Print($"Evaluating cave room '{roomName}' for position ({targetX}, {targetY})...");
            // Ensure the room exists in the dictionary
            if (!ProcGenRooms.Data.TryGetValue(roomName, out var candidateRoom))
            {
                Godot.GD.PrintErr($"Room '{roomName}' not found.");
                continue;
            }

            // Skip rooms without required tags
            if (!candidateRoom.Tags.Contains("Caves"))
                continue;

            // Rooms are limited to the two cave rows. Expansion into other rows finds no
            // candidates, so it stops there.
            if (!(
                targetY == CAVES_HI_LEVEL && candidateRoom.Tags.Contains("Hi") ||
                targetY == CAVES_LO_LEVEL && candidateRoom.Tags.Contains("Lo")
            ))
            {
				continue;
			}

            if (targetX == 0 && candidateRoom.Tags.Contains("Left")) continue; // Left room is not valid for caves on the left edge
			if (targetX == roomMatrix.GetLength(1) - 1 && candidateRoom.Tags.Contains("Right")) continue; // Right room is not valid for caves on the right edge
			if (targetY == 0 && candidateRoom.Tags.Contains("Up")) continue; // Up room is not valid for caves on the top edge
			if (targetY == roomMatrix.GetLength(0) - 1 && candidateRoom.Tags.Contains("Down")) continue; // Down room is not valid for caves on the bottom edge

			// Check adjacency rules
			if (leftExpectsOpeningRight && !candidateRoom.Tags.Contains("Left")) continue;
			if (rightExpectsOpeningLeft && !candidateRoom.Tags.Contains("Right")) continue;
			if (upExpectsOpeningDown && !candidateRoom.Tags.Contains("Up")) continue;
			if (downExpectsOpeningUp && !candidateRoom.Tags.Contains("Down")) continue;

            if (leftExpectsNoOpeningRight && candidateRoom.Tags.Contains("Left")) continue;
            if (rightExpectsNoOpeningLeft && candidateRoom.Tags.Contains("Right")) continue;
            if (upExpectsNoOpeningDown && candidateRoom.Tags.Contains("Up")) continue;
            if (downExpectsNoOpeningUp && candidateRoom.Tags.Contains("Down")) continue;

            Godot.GD.Print($"Room '{candidateRoom.Name}' is a valid candidate for position ({targetX}, {targetY}).");
            // If all checks passed, add to candidates
            validCandidateRooms.Add(candidateRoom);
        }

        Godot.GD.Print($"Found {validCandidateRooms.Count} candidate cave rooms for position ({targetX}, {targetY}). {string.Join(", ", validCandidateRooms.Select(r => r.Name))}");
        return validCandidateRooms;
	}

    /// <summary>
    /// Recursively expands place cave rooms based on a given room's connection tags.
    /// </summary>
    /// <param name="x">The x coordinate of the current room</param>
    /// <param name="y">The y coordinate of the current room</param>
    /// <param name="caveRoomNames">Pre-gathered array of rooms with the "Caves" tag</param>
    /// <param name="roomMatrix">The room matrix being used for room selection</param>
    private static void ExpandCaveRoom(string currentRoomName, int x, int y, string[] caveRoomNames, string[,] roomMatrix)
    {
        // Ensure the current room exists in the dictionary
        if (!ProcGenRooms.Data.TryGetValue(currentRoomName, out var currentRoom))
        {
            Godot.GD.PrintErr($"Room '{currentRoomName}' not found.");
            return;
        }

        // Opening directions are taken from the room's own tags. A tag that appears twice is
        // expanded twice.
        var connections = currentRoom.Tags.FindAll(tag => tag == "Up" || tag == "Down" || tag == "Left" || tag == "Right");
        Godot.GD.Print($"Room '{currentRoomName}' has connection tags: {string.Join(", ", connections)}");

        // Process each connection tag
        foreach (var tag in connections)
        {
            int targetX = x, targetY = y;

            switch (tag)
            {
                case "Up": targetY--; break;
                case "Down": targetY++; break;
                case "Left": targetX--; break;
                case "Right": targetX++; break;
            }

            // Checks the occupancy list rather than the matrix. A cell that PlaceRoom filled with
            // null still counts as occupied here.
            if (!IsValidRoomPosition(targetX, targetY))
            {
                Godot.GD.Print($"Target position ({targetX}, {targetY}) is not valid.");
                continue; // Skip invalid positions
            }
            
            // Find valid cave rooms for this position
            var validCandidates = FindValidCaveRoomsForTargetPosition(targetX, targetY, caveRoomNames, roomMatrix);

            if (validCandidates.Count > 0)
            {
                // Randomly choose one of the valid cave rooms
                var chosenRoom = Utils.Random(validCandidates);
                Godot.GD.Print($"Chosen room for expansion at ({targetX}, {targetY}): '{chosenRoom.Name}'");

                // Place the chosen room in the room matrix
                PlaceRoom(targetX, targetY, chosenRoom.Name, roomMatrix);

                // Recursively expand from the chosen room
                ExpandCaveRoom(chosenRoom.Name, targetX, targetY, caveRoomNames, roomMatrix);
            }
        }
    }
    #endregion
    /// <summary>
    /// Gets the coordinates of the start room in the room matrix based on the "Start" tag.
    /// </summary>
    public static Vector2I GetCoordsOfStartRoom(string[,] roomMatrix)
    {
        Godot.GD.Print($"{nameof(ProcGen_Ignis)}->{nameof(GetCoordsOfStartRoom)}: Finding start room...");
        Godot.GD.Print($"RoomMatrix size: {roomMatrix.GetLength(0)} rows, {roomMatrix.GetLength(1)} columns");
        for (int y = 0; y < roomMatrix.GetLength(0); y++)
        {
            for (int x = 0; x < roomMatrix.GetLength(1); x++)
            {
                if (roomMatrix[y, x] != null)
                {
                    Godot.GD.Print($"Checking position ({x}, {y}): '{roomMatrix[y, x]}'");
                    ProcGenRooms.Data.TryGetValue(roomMatrix[y, x], out var room);
                    Godot.GD.Print($"Room at ({x}, {y}): {(room != null ? room.Name : "null")}");
                    if (room != null && room.Tags != null && room.Tags.Contains("Start"))
                    {
                        Godot.GD.Print($"Found start room '{room.Name}' at ({x}, {y})");
                        return new Vector2I(x, y);
                    }
                    else
                    {
                        Godot.GD.Print($"Checked position ({x}, {y}): '{roomMatrix[y, x]}'");
                    }
                }
            }
        }
        return new Vector2I(-1, -1); // Not found
    }
    #endregion

    #region Helper Functions
    /// <summary>
    /// Returns the names of rooms with the specified tag.
    /// </summary>
    private static string[] GetRoomNamesWithTag(string targetTag)
    {
        // check the dictionary for the tag
        if (ProcGenRoomsByTag.TryGetValue(targetTag, out var roomList))
        {
            Godot.GD.Print($"Found {roomList.Count} rooms with tag '{targetTag}'. They are: {string.Join(", ", roomList.Select(r => r.Name))}");
            var roomNames = new List<string>(); // Create a list to hold the room names
            foreach (var room in roomList)
            {
                roomNames.Add(room.Name);
            }
            return roomNames.ToArray(); // Return the room names as an array
        }
        return new string[] {}; // Return an empty array if no rooms found
    }

    /// <summary>
    /// Returns the names of rooms that have all the specified tags.
    /// </summary>
    private static string[] GetRoomNamesWithAllTags(params string[] targetTags)
    {
        var roomNames = new List<ProcGenRoom>();
        foreach (var room in ProcGenRooms.Data.Values)
        {
            bool hasAllTags = true;
            foreach (var tag in targetTags)
            {
                if (!room.Tags.Contains(tag))
                {
                    hasAllTags = false;
                    break;
                }
            }

            if (hasAllTags)
            {
                roomNames.Add(room);
            }
        }

        Godot.GD.Print($"Found {roomNames.Count} rooms with all tags '{string.Join(", ", targetTags)}'. They are: {string.Join(", ", roomNames.Select(r => r.Name))}");
        var names = new List<string>();
        foreach (var room in roomNames)
        {
            names.Add(room.Name);
        }
        return names.ToArray();
    }

    /// <summary>
    /// Puts each template carrying the given tag at a random unoccupied position. The position lies
    /// within the template's strata rows and MinX/MaxX, and adjacency rules are expanded from it.
    /// </summary>
    private static void PlaceRoomsWithTag(string targetTag, string[,] roomMatrix)
        {
            foreach (var room in ProcGenRooms.Data.Values)
            {
                if (room.Tags.Contains(targetTag))
                {
					string roomTier = null;
					foreach(var tag in room.Tags)
					{
						// The first of the room's tags that is a configured strata tag sets its
						// depth range.
						if (CurrentPlanetSettings.DefaultStrataRoomTags.ContainsValue(tag))
						{
							roomTier = tag;
							break;
						}
					}

					if (roomTier == null)
					{
						Godot.GD.PrintErr($"Room '{room.Name}' has no strata tag, skipping.");
						continue;
					}

					// Check if the strata tag has a corresponding depth range
					if (StrataTagToDepthRange.TryGetValue(roomTier, out Vector2I depthRange))
					{
						var minX = room.MinX ?? 0;
						var maxX = room.MaxX ?? CurrentPlanetSettings.RoomsWide - 1;

						// Filter UnoccupiedRoomPositions to find valid positions within depth range
						var validPositions = UnoccupiedRoomPositions.FindAll(pos =>
							pos.Y >= depthRange.X && pos.Y <= depthRange.Y && // Y is within depth range
							pos.X >= minX && pos.X <= maxX // X is within bounds
						);

						if (validPositions.Count == 0)
						{
							Godot.GD.PrintErr($"No valid positions found for room '{room.Name}' with strata tag '{roomTier}' in depth range {depthRange} and X range ({minX}, {maxX})");
							continue;
						}

						// Choose a random valid position
						Vector2I chosenPosition = validPositions[GD.RandRange(0, validPositions.Count - 1)];
						int x = chosenPosition.X, y = chosenPosition.Y;

						PlaceRoom(x, y, room.Name, roomMatrix);

						// Resolve adjacency rules
						ResolveAdjacencyRules(x, y, roomMatrix);
					}
					else
					{
						Godot.GD.PrintErr("No depth range found for strata tag '" + roomTier + "'");
						continue;
					}
				}
            }
        }

        /// <summary>
        /// Places room at the specified location
        /// </summary>
        private static void PlaceRoom(int x, int y, string roomName, string[,] roomMatrix)
        {
            roomMatrix[y, x] = roomName;

            // Update room position tracking
            UnoccupiedRoomPositions.Remove(new Vector2I(x, y));
            OccupiedRoomPositions.Add(new Vector2I(x, y));

            Godot.GD.Print($"Placed '{roomName}' at ({x}, {y})");
        }

        /// <summary>
        /// Checks if a position is valid for placing a room.
        /// </summary>
        private static bool IsValidRoomPosition(int x, int y)
        {
            // Check if position is within planet bounds
            return x >= 0 && x < CurrentPlanetSettings.RoomsWide &&
                   y >= 0 && y < CurrentPlanetSettings.RoomsTall &&
                   !IsRoomOccupied(x, y);
        }

        /// <summary>
        /// Checks if a room position is occupied.
        /// </summary>
        private static bool IsRoomOccupied(int x, int y)
        {
            return OccupiedRoomPositions.Contains(new Vector2I(x, y));
        }

        /// <summary>
        /// Determines what room to place based on expansion settings
        /// </summary>
        private static string DecideExpansionRoomIdentity(ProcGenExpansionSettings settings, int x, int y)
        {
            // Option 1: Use specific rooms if provided
            if (settings.SpecificRooms != null && settings.SpecificRooms.Count > 0)
            {
                int randomIndex = GD.RandRange(0, settings.SpecificRooms.Count - 1);
                return settings.SpecificRooms[randomIndex];
            }

            // Option 2: Filter rooms by required tags and position constraints
            if (settings.RequiredTags == null || settings.RequiredTags.Count == 0)
            {
                // No constraints specified, return null to let the caller handle it
                return null;
            }

            var candidateRoomList = new List<ProcGenRoom>();

            // Collect rooms that match required tags
            foreach (var room in ProcGenRooms.Data.Values)
            {
                if (room.Tags != null && room.Tags.Count > 0)
                {
                    // Check if this room has all required tags
                    bool hasAllTags = true;
                    foreach (string requiredTag in settings.RequiredTags)
                    {
                        if (!room.Tags.Contains(requiredTag))
                        {
                            hasAllTags = false;
                            break;
                        }
                    }

                    if (hasAllTags)
                    {
                        candidateRoomList.Add(room);
                    }
                }
            }

            // Filter by position constraints (MinX/MaxX, MinY/MaxY) where both bounds of a pair exist
            var validRoomCandidates = new List<ProcGenRoom>();
            foreach (var room in candidateRoomList)
            {
                // A bound pair is enforced only when both ends are set. A single bound on its own
                // is ignored.
                bool withinXBounds = !(room.MinX.HasValue && room.MaxX.HasValue) ||
                                    (x >= room.MinX.Value && x <= room.MaxX.Value);
                bool withinYBounds = !(room.MinY.HasValue && room.MaxY.HasValue) ||
                                    (y >= room.MinY.Value && y <= room.MaxY.Value);

                if (withinXBounds && withinYBounds)
                {
                    validRoomCandidates.Add(room);
                }
            }

            // Randomly select from valid candidates
            if (validRoomCandidates.Count > 0)
            {
                int randomIndex = GD.RandRange(0, validRoomCandidates.Count - 1);
                return validRoomCandidates[randomIndex].Name;
            }

            // No matching rooms found
            return null;
        }
    #endregion
    
    #region Recursive Adjacency Rules Algorithm
    /// <summary>
    /// Recursively resolves adjacency rules for a newly placed room
    /// </summary>
    /// <param name="x">X coordinate of the new room</param>
    /// <param name="y">Y coordinate of the new room</param>
    /// <param name="roomMatrix">The room matrix being populated</param>
    private static void ResolveAdjacencyRules(int x, int y, string[,] roomMatrix)
    {
        // Look up room in registry instead of trying to instantiate
        string roomName = roomMatrix[y, x];
		if (string.IsNullOrEmpty(roomName))
		{
			Godot.GD.PrintErr($"No room found at ({x}, {y}), cannot resolve adjacency rules.");
			return;
		}
		var room = ProcGenRooms.Data[roomName];
		if (room == null)
        {
            Godot.GD.PrintErr($"No room found with name '{roomName}', cannot resolve adjacency rules.");
            return;
        }

        // Check and process expansions in each direction
        // Each expansion can specify a specific room name and/or a type/group name
        // For specific rooms, decide which to place from the list of possible rooms
        // For type names, find all rooms of that type and pick randomly from valid candidates

        // Up expansion
        if (room.Up != null)
        {
            int newX = x;
            int newY = y - 1;
            if (IsValidRoomPosition(newX, newY))
            {
                string roomToPlace = DecideExpansionRoomIdentity(room.Up, newX, newY);
                if (roomToPlace != null)
                {
                    PlaceRoom(newX, newY, roomToPlace, roomMatrix);
                    // Recursively resolve adjacency rules for the newly placed room
                    ResolveAdjacencyRules(newX, newY, roomMatrix);
                }
            }
        }

        // Down expansion
        if (room.Down != null)
        {
            int newX = x;
            int newY = y + 1;
            if (IsValidRoomPosition(newX, newY))
            {
                string roomToPlace = DecideExpansionRoomIdentity(room.Down, newX, newY);
                if (roomToPlace != null)
                {
                    PlaceRoom(newX, newY, roomToPlace, roomMatrix);
                    ResolveAdjacencyRules(newX, newY, roomMatrix);
                }
            }
        }

        // Left expansion
        if (room.Left != null)
        {
            int newX = x - 1;
            int newY = y;
            if (IsValidRoomPosition(newX, newY))
            {
                string roomToPlace = DecideExpansionRoomIdentity(room.Left, newX, newY);
                if (roomToPlace != null)
                {
                    PlaceRoom(newX, newY, roomToPlace, roomMatrix);
                    ResolveAdjacencyRules(newX, newY, roomMatrix);
                }
            }
        }

        // Right expansion
        if (room.Right != null)
        {
            int newX = x + 1;
            int newY = y;
            if (IsValidRoomPosition(newX, newY))
            {
                string roomToPlace = DecideExpansionRoomIdentity(room.Right, newX, newY);
                if (roomToPlace != null)
                {
                    PlaceRoom(newX, newY, roomToPlace, roomMatrix);
                    ResolveAdjacencyRules(newX, newY, roomMatrix);
                }
            }
        }
    }
    #endregion



    #region Other Helper Functions
    /// <summary>
    /// Turns the per-row strata tags into inclusive row ranges. A tag found in separate runs of
    /// rows gets a range from its first row to its last, spanning the gap.
    /// </summary>
    private static void CompileDepthRangesForStrataTags()
    {
        StrataTagToDepthRange = new Dictionary<string, Vector2I>();
        for (int i = 0; i < CurrentPlanetSettings.RoomsTall; i++)
        {
            string strataTag = CurrentPlanetSettings.GetStrataTagForDepth(i);
            if (strataTag != null)
            {
                if (!StrataTagToDepthRange.ContainsKey(strataTag))
                {
                    StrataTagToDepthRange[strataTag] = new Vector2I(i, i); // Start and end at the same index
                }
                else
                {
                    // Vector2I is a struct, so the copy has to be written back into the
                    // dictionary.
                    var existingRange = StrataTagToDepthRange[strataTag];
                    existingRange.Y = i; // Update the end of the range
                    StrataTagToDepthRange[strataTag] = existingRange;
                }
            }
        }
    }

    /// <summary>
    /// Indexes templates by each tag. Strata tags always get an entry, even an empty list.
    /// Rebuilding replaces the whole index.
    /// </summary>
    private static void PopulateTags()
    {
        ProcGenRoomsByTag = new Dictionary<string, List<ProcGenRoom>>();

        // First pass: Initialize dictionary with all strata tags
        foreach (var strataTag in CurrentPlanetSettings.DefaultStrataRoomTags.Values)
        {
            if (!ProcGenRoomsByTag.ContainsKey(strataTag))
            {
                ProcGenRoomsByTag[strataTag] = new List<ProcGenRoom>();
            }
        }

        // Second pass: Populate rooms by tag
        foreach (var room in ProcGenRooms.Data.Values)
        {
            foreach (var tag in room.Tags)
            {
                if (!ProcGenRoomsByTag.ContainsKey(tag))
                {
                    ProcGenRoomsByTag[tag] = new List<ProcGenRoom>();
                }
                ProcGenRoomsByTag[tag].Add(room);
            }
        }
    }

    /// <summary>
    /// Rebuilds the two city rows of a live world with fresh random choices and stamps them into
    /// the simulation field. It uses a blank matrix, so other bands are not consulted.
    /// </summary>
    public static void GenerateBiome2AtRuntime()
    {
		// CITY ROOMS
		string[] cityRoomNames = GetRoomNamesWithTag("City");
		if (cityRoomNames.Length == 0)
		{
			Godot.GD.PrintErr("No rooms found with tag 'City', cannot place city rooms.");
			return;
		}

		// A blank scratch matrix with every row empty.
		string[,] roomMatrix = new string[CurrentPlanetSettings.RoomsTall, CurrentPlanetSettings.RoomsWide];

		int npcCityHiX = GD.RandRange(8, 24);
		int npcCityLoX = GD.RandRange(8, 24);
		PlaceRoom(npcCityHiX, CITY_HI_LEVEL, "city_pocket_hi_npc", roomMatrix);
		PlaceRoom(npcCityLoX, CITY_LO_LEVEL, "city_pocket_lo_npc", roomMatrix);


		var placedPieces = new List<CityProcgenPiece>();
		var allRoomNames = new List<string>(cityRoomNames);

		while (allRoomNames.Count > 0)
		{
 			var roomsInThisPiece = new List<(Vector2I, ProcGenRoom)>(); // offset, room
			string randomCityRoom = Utils.Random(allRoomNames);
			allRoomNames = allRoomNames.Where(r => r != randomCityRoom).ToList();
			var room = ProcGenRooms.Data[randomCityRoom];
			if (room == null)
			{
				Godot.GD.PrintErr("No room found with name '" + randomCityRoom + "', skipping.");
				continue;
			}

			var roomOffset = new Vector2I(0, 0); // start with the first tile
			roomsInThisPiece.Add((roomOffset, room));


			if (room.RequiresAnySpecificAdjacentRooms)
			{
				Godot.GD.Print("Expanding city room piece starting with '" + room.Name + "'...");
				ExpandCityRoom(roomOffset, room, roomsInThisPiece, ref allRoomNames);
			}

			#region Determine width and height of piece and populate piece
			Godot.GD.Print($"Finished expanding city room piece with {roomsInThisPiece.Count} rooms, and following offsets: {string.Join(", ", roomsInThisPiece.Select(r => $"({r.Item1.X},{r.Item1.Y}:'{r.Item2.Name}')"))}");

			int minX = roomsInThisPiece.Min(r => r.Item1.X);
			int maxX = roomsInThisPiece.Max(r => r.Item1.X);
			int minY = roomsInThisPiece.Min(r => r.Item1.Y);
			int maxY = roomsInThisPiece.Max(r => r.Item1.Y);

			int width = maxX - minX + 1;
			int height = maxY - minY + 1;

			var piece = new CityProcgenPiece(width, height);
			foreach ((Vector2I offset, ProcGenRoom room2) in roomsInThisPiece)
			{
				int adjustedX = offset.X - minX; // Normalize to piece coordinates
				int adjustedY = offset.Y - minY; // Normalize to piece coordinates
				piece.AddRoom(room2, adjustedX, adjustedY);
			}

			placedPieces.Add(piece);
			Godot.GD.Print($"Created CityProcgenPiece {piece}");
			#endregion
		}

		// now process valid strata positions and apply pieces to locations
		do
		{
			Vector2I? unfilledRoomCoords = FindRandomUnfilledRoomInStrata(roomMatrix, CITY_HI_LEVEL, CITY_LO_LEVEL);
			if (unfilledRoomCoords != null)
			{
				if (unfilledRoomCoords.Value.Y < CITY_HI_LEVEL || unfilledRoomCoords.Value.Y > CITY_LO_LEVEL)
				{
					Godot.GD.PrintErr($"Selected room is out of city strata bounds {unfilledRoomCoords.Value}, discarding.");
					unfilledRoomCoords = null; // Reset to null if out of bounds
				}
			}

			if (unfilledRoomCoords == null)
			{
				Godot.GD.PrintErr("No unfilled rooms found in the city strata.");
				return;
			}
			Godot.GD.Print($"Random unfilled city room found at {unfilledRoomCoords.Value}");

			int targetX = unfilledRoomCoords.Value.X;
			int targetY = unfilledRoomCoords.Value.Y;

			var validCandidatePieces = new List<CityProcgenPiece>();
			foreach (var cityPiece in placedPieces)
			{
				bool fitsInRange = true;

				for (int PieceY = 0; PieceY < cityPiece.Height; PieceY++)
				{
					for (int pieceX = 0; pieceX < cityPiece.Width; pieceX++)
					{
						int newX = targetX + pieceX; // Normalize to piece coordinates
						int newY = targetY + PieceY; // Normalize to piece coordinates
						if (newX < 0 || newX >= roomMatrix.GetLength(1) || newY < 0 || newY >= roomMatrix.GetLength(0))
						{
							fitsInRange = false;
							break; // Out of bounds, this room won't fit
						}

						if (cityPiece.Rooms[pieceX, PieceY] != null)
						{
							var room = cityPiece.Rooms[pieceX, PieceY];

							if (!((newY == CITY_HI_LEVEL && room.Tags.Contains("Hi")) || (newY == CITY_LO_LEVEL && room.Tags.Contains("Lo"))))
							{
								fitsInRange = false;
								break; // Room doesn't match the expected depth, this piece won't fit
							}
							if (!string.IsNullOrEmpty(roomMatrix[newY, newX]))
							{
								fitsInRange = false;
								break;// Room already placed, this piece cannot be placed here. try again
							}
						}
					}
					if (!fitsInRange) break; // Exit the loop if this piece doesn't fit
				}
				if (fitsInRange) validCandidatePieces.Add(cityPiece);
			}

			if (validCandidatePieces.Count > 0)
			{
				// choose a random piece from the valid candidates
				var chosenPiece = Utils.Random(validCandidatePieces);

				// place this entire piece
				for (int pieceX = 0; pieceX < chosenPiece.Width; pieceX++)
				{
					for (int pieceY = 0; pieceY < chosenPiece.Height; pieceY++)
					{
						int newX = targetX + pieceX;
						int newY = targetY + pieceY;
						if (chosenPiece.Rooms[pieceX, pieceY] != null) // Check if the room exists in the piece
						{
							Godot.GD.Print($"Placing room '{chosenPiece.Rooms[pieceX, pieceY].Name}' at ({newX}, {newY})");
							PlaceRoom(newX, newY, chosenPiece.Rooms[pieceX, pieceY].Name, roomMatrix);
						}
					}
				}
			}
			else
			{
				Godot.GD.PrintErr("No fitting city pieces found for placement.");
				break;
			}
		} while (FindRandomUnfilledRoomInStrata(roomMatrix, CITY_HI_LEVEL, CITY_LO_LEVEL) != null);
        // Null cells from a failed fit are skipped by PlaceRoomAtRuntime, leaving the old contents
        // of those rooms in place.
        for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
        {
			PlaceRoomAtRuntime(x, CITY_HI_LEVEL, roomMatrix[CITY_HI_LEVEL, x]);
			PlaceRoomAtRuntime(x, CITY_LO_LEVEL, roomMatrix[CITY_LO_LEVEL, x]);
		}
	}

	/// <summary>
	/// Rebuilds the three dark rows with a new path. No NPC rooms are added, and cells with no
	/// matching template keep their existing contents.
	/// </summary>
	public static void GenerateBiome3AtRuntime()
	{
		// BIOME 3 ROOMS
		var tagMatrix = GenerateBiome3RoomTagMatrix();
        for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
        {
            for (int y = 0; y < BIOME_3_HEIGHT_IN_ROOMS; y++)
            {
                var tagsForThisCell = tagMatrix[x, y];
                string[] roomNamesInThisBiomeTagMatrixCell = GetRoomNamesWithAllTags(
                    tagsForThisCell.ToArray()
                );

                Vector2I worldPos = new Vector2I(x, DARK_HI_LEVEL + y);

                if (roomNamesInThisBiomeTagMatrixCell.Length == 0)
                {
                    continue;
                }

                string chosenRoom = Utils.Random(roomNamesInThisBiomeTagMatrixCell);
				PlaceRoomAtRuntime(worldPos.X, worldPos.Y, chosenRoom);
            }
        }
    }

	/// <summary>
	/// Restamps the lava rows and the magma row. Only row 24 is refilled with lava_room, while
	/// world creation filled rows 24 to 31.
	/// </summary>
	public static void GenerateBiome4AtRuntime()
	{
		bool isTowerXValue(int x) => x % 4 == 2;
		string lavaCaveTag = "LavaCaves"; // Using only LavaCaves, we need to test biome to determine Hi/Lo

		for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
		{
			#region Bottom Tower
			if (isTowerXValue(x))
			{
				string[] intersectionRooms = GetRoomNamesWithAllTags(lavaCaveTag, "Y4", "Intersection");
				if (intersectionRooms.Length > 0)
				{
					string chosenRoom = Utils.Random(intersectionRooms);
					PlaceRoomAtRuntime(x, LAVA_LO_LEVEL, chosenRoom);
				}
				else
				{
					Godot.GD.PrintErr($"No rooms found with tags '{lavaCaveTag}', 'Y4', and 'Intersection', cannot place intersection room at ({x}, {LAVA_LO_LEVEL})");
				}
			}
			else
			{
				string[] hallwayRooms = GetRoomNamesWithAllTags(lavaCaveTag, "Y4", "Hallway");
				if (hallwayRooms.Length > 0)
				{
					string chosenRoom = Utils.Random(hallwayRooms);
					PlaceRoomAtRuntime(x, LAVA_LO_LEVEL, chosenRoom); // Place the hallway room in the bottom row
				}
				else
				{
					Godot.GD.PrintErr($"No rooms found with tags '{lavaCaveTag}', 'Y4', and 'Hallway', cannot place hallway room at ({x}, {LAVA_LO_LEVEL})");
				}
			}
			#endregion
		}

		for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
		{
			#region Second Level Up
			if (isTowerXValue(x))
			{
				string[] towerRooms = GetRoomNamesWithAllTags(lavaCaveTag, "Y3", "Tower");
				if (towerRooms.Length > 0)
				{  
					string chosenRoom = Utils.Random(towerRooms);
					PlaceRoomAtRuntime(x, 22, chosenRoom); // Place the tower room in the second row up
				}
				else
				{
					Godot.GD.PrintErr($"No rooms found with tags '{lavaCaveTag}', 'Y3', and 'Tower', cannot place tower room at ({x}, 22)");
				}
			}
			else
			{
				string[] lakeRooms = GetRoomNamesWithAllTags(lavaCaveTag, "Y3", "Lake");
				if (lakeRooms.Length > 0)
				{
					string chosenRoom = Utils.Random(lakeRooms);
					PlaceRoomAtRuntime(x, 22, chosenRoom); // Place the lava cave room in the second row up
				}
				else
				{
					Godot.GD.PrintErr($"No rooms found with tags '{lavaCaveTag}', 'Y3', and 'Lake', cannot place lava cave room at ({x}, 22)");
				}
			}
			#endregion
		}

		for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
		{
			#region Third Level Up
			if (isTowerXValue(x))
			{
				string[] towerRooms = GetRoomNamesWithAllTags(lavaCaveTag, "Y2", "Tower");
				if (towerRooms.Length > 0)
				{
					string chosenRoom = Utils.Random(towerRooms);
					PlaceRoomAtRuntime(x, 21, chosenRoom); // Place the tower room in the third row up
				}
				else
				{
					Godot.GD.PrintErr($"No rooms found with tags '{lavaCaveTag}', 'Y2', and 'Tower', cannot place tower room at ({x}, 21)");
				}
			}
			else
			{
				string[] islandRooms = GetRoomNamesWithAllTags(lavaCaveTag, "Y2", "Islands");
				if (islandRooms.Length > 0)
				{
					string chosenRoom = Utils.Random(islandRooms);
					PlaceRoomAtRuntime(x, 21, chosenRoom); // Place the lava cave room in the third row up
                }
				else
				{
					Godot.GD.PrintErr($"No rooms found with tags '{lavaCaveTag}', 'Y2', and 'Islands', cannot place lava cave room at ({x}, 21)");
				}
			}
			#endregion
		}

		for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
		{
			#region Fourth Level Up
			if (isTowerXValue(x))
			{
				string[] towerRooms = GetRoomNamesWithAllTags(lavaCaveTag, "Y1", "Tower");
				if (towerRooms.Length > 0)
				{
					string chosenRoom = Utils.Random(towerRooms);
					PlaceRoomAtRuntime(x, 20, chosenRoom); // Place the tower room in the fourth row up
				}
				else
				{
					Godot.GD.PrintErr($"No rooms found with tags '{lavaCaveTag}', 'Y1', and 'Tower', cannot place tower room at ({x}, 20)");
				}
			}
			else
			{
				string[] ceilingRooms = GetRoomNamesWithAllTags(lavaCaveTag, "Y1", "Ceiling");
				if (ceilingRooms.Length > 0)
				{
					string chosenRoom = Utils.Random(ceilingRooms);
					PlaceRoomAtRuntime(x, 20, chosenRoom); // Place the lava cave room in the fourth row up
				}
				else
				{
					Godot.GD.PrintErr($"No rooms found with tags '{lavaCaveTag}', 'Y1', and 'Ceiling', cannot place ceiling room at ({x}, 20)");
				}
			}
			#endregion
		}

		// fill the magma row with lava rooms
		for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
		{
			PlaceRoomAtRuntime(x, MAGMA_LEVEL, "lava_room");
		}
	}

	/// <summary>
	/// Seeds the walk from the world name, so for a given name this is the same every time.
	/// </summary>
	public static void GenerateBiome5AtRuntime()
	{
		// SPACE ROOMS
		Godot.GD.Print("Generating space rooms.");

		int seed = Utils.StringToSeed(Game.SaveData_World.Name);

		string spaceTag = "Space"; // Using only Space, we need to test biome to determine Hi/Lo
		string[] spaceRooms = GetRoomNamesWithAllTags(spaceTag);
		int uniqueRooms = 2 * ProcGen_Ignis.CurrentPlanetSettings.RoomsWide; // 2 rooms per column (top and bottom)
		int[] randomWalkedArr = Utils.GenerateRandomWalk(spaceRooms.Length, uniqueRooms, seed);
		int randomWalkedIndex = 0;
		for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
		{
			if (spaceRooms.Length > 0)
			{
				PlaceRoomAtRuntime(x, SPACE_HI_LEVEL, spaceRooms[randomWalkedArr[randomWalkedIndex % randomWalkedArr.Length]]);
			}
			else
			{
				Godot.GD.PrintErr($"No rooms found with tags '{spaceTag}', cannot place intersection room at ({x}, {SPACE_HI_LEVEL})");
				PlaceRoomAtRuntime(x, SPACE_HI_LEVEL, EMPTY_ROOM);
			}

			randomWalkedIndex++; // each of these is unique, until the next run through

			if (spaceRooms.Length > 0)
			{
				PlaceRoomAtRuntime(x, SPACE_LO_LEVEL, spaceRooms[randomWalkedArr[randomWalkedIndex % randomWalkedArr.Length]]);
			}
			else
			{
				Godot.GD.PrintErr($"No rooms found with tags '{spaceTag}', cannot place intersection room at ({x}, {SPACE_LO_LEVEL})");
				PlaceRoomAtRuntime(x, SPACE_LO_LEVEL, EMPTY_ROOM);
			}

			randomWalkedIndex++; // each of these is unique, until the next run through
		}
		Godot.GD.Print("Placed all space rooms.");
	}

	/// <summary>
	/// Stamps a template straight into the live simulation arrays. It replaces that room's cells
	/// and leaves any saved room matrix unchanged.
	/// </summary>
	public static void PlaceRoomAtRuntime(int roomX, int roomY, string roomName)
	{
		if (string.IsNullOrEmpty(roomName))
		{
			Godot.GD.PrintErr($"No room name provided for placement at ({roomX}, {roomY}), skipping.");
			return;
		}

		var room = ProcGenRooms.Data[roomName];
		if (room == null)
		{
			Godot.GD.PrintErr("No room found with name '" + roomName + "', skipping.");
			return;
		}

		Godot.GD.Print($"Placing room '{room.Name}' at ({roomX}, {roomY})");
		RectInt roomSliceOnMap = new RectInt(roomX * ROOM_WIDTH, roomY * ROOM_HEIGHT, ROOM_WIDTH, ROOM_HEIGHT);
		room.Apply(Simulation.CurrentState.Field.MaterialTypeIdMap, Simulation.CurrentState.Field.HeatMap, Simulation.CurrentState.Field.Width, roomSliceOnMap);
	}
#endregion
}
