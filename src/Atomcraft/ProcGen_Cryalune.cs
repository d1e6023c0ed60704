using Godot;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Atomcraft;

public static partial class ProcGen_Cryalune
{
    /// <summary>
    /// Rooms are square blocks of cells, and every cell-coordinate conversion in this class
    /// multiplies a room index by these sizes: room (3, 12) starts at cell (576, 2304).
    /// </summary>
    public const int ROOM_WIDTH = 192;
    public const int ROOM_HEIGHT = 192;
    public const int HALF_WIDTH = ROOM_WIDTH / 2;
    public const int HALF_HEIGHT = ROOM_HEIGHT / 2;
    public const int QUARTER_WIDTH = ROOM_WIDTH / 4;
    public const int QUARTER_HEIGHT = ROOM_HEIGHT / 4;
    public const int EIGHTH_WIDTH = ROOM_WIDTH / 8;
    public const int EIGHTH_HEIGHT = ROOM_HEIGHT / 8;

    /// <summary>
    /// Column 0 is kept out of the spawn range, so the leftmost spawn point is one room width in,
    /// at 192.
    /// </summary>
    public static float FarthestLeftSpawnPositionInGlobalPosition => ROOM_WIDTH * 1;
    /// <summary>
    /// With 32 rooms wide this is 31 * 192 = 5952, the left edge of the last column, so the final
    /// column is excluded as well.
    /// </summary>
    public static float FarthestRightSpawnPositionInGlobalPosition => (CurrentPlanetSettings.RoomsWide - 1) * ROOM_WIDTH;

    /// <summary>
    /// These boundaries are measured in units of 1024 and are independent of the room-row constants
    /// below. They are public mutable statics, so any code can shift them at runtime.
    /// </summary>
    public static float TOP_OF_ATMOSPHERE_IN_GLOBALPOSITION = 15 * 1024;
    public static float TOP_OF_SURFACE_IN_GLOBALPOSITION = 18 * 1024;
    public static float TOP_OF_CAVES_IN_GLOBALPOSITION = 19.5f * 1024;
    public static float TOP_OF_CITY_IN_GLOBALPOSITION = 22.5f * 1024;
    public static float TOP_OF_DARK_IN_GLOBALPOSITION = 25.5f * 1024;
    public static float TOP_OF_LAVA_IN_GLOBALPOSITION = 30 * 1024;
    public static float BOTTOM_OF_WORLD_IN_GLOBALPOSITION = 48 * 1024;

    /// <summary>
    /// Biome 3 is three room rows deep. GenerateBiome3AtRuntime maps tag-matrix row 0..2 onto world
    /// rows 17..19, which are DARK_HI_LEVEL through DARK_LO_LEVEL.
    /// </summary>
    private const int BIOME_3_HEIGHT_IN_ROOMS = 3;
    private static Dictionary<string, Vector2I> StrataTagToDepthRange;

    /// <summary>
    /// Room-row indices, counted from the top of the room matrix. Several methods also use the bare
    /// numbers (8, 9, 12, 15, 16, 17, 22), so changing a value here does not move those placements.
    /// </summary>
    public const int SPACE_HI_LEVEL = 8;
    public const int SPACE_LO_LEVEL = 9;
    public const int ATMOSPHERE_HI_LEVEL = 10;
    public const int SURFACE_LEVEL = 12;
    public const int CAVES_HI_LEVEL = 13;
    public const int CAVES_LO_LEVEL = 14;
    public const int CITY_HI_LEVEL = 15;
    public const int CITY_LO_LEVEL = 16;
    public const int DARK_HI_LEVEL = 17;
    public const int DARK_MID_LEVEL = 18;
    public const int DARK_LO_LEVEL = 19;
    public const int LAVA_HI_LEVEL = 20;
    public const int LAVA_LO_LEVEL = 23;
    public const int MAGMA_LEVEL = 24;
    public const int BOTTOM_OF_WORLD = 32;

    /// <summary>
    /// This fixed width sizes the runtime world passed to room.Apply.
    /// CurrentPlanetSettings.RoomsWide is set to the same 32 in Init, and the two must stay equal
    /// or runtime placement will index rows with the wrong stride.
    /// </summary>
    public const int ROOMS_WIDE = 32;
    public const int QUARTER_OF_ROOMS_WIDE = ROOMS_WIDE / 4;
    public const int THREE_QUARTERS_OF_ROOMS_WIDE = ROOMS_WIDE * 3 / 4;
    public const int THREE_EIGHTS_OF_ROOMS_WIDE = ROOMS_WIDE * 3 / 8;
    public const int FIVE_EIGHTS_OF_ROOMS_WIDE = ROOMS_WIDE * 5 / 8;
    /// <summary>
    /// 32 * 192 = 6144 cells. This is the row stride of the live material and heat maps.
    /// </summary>
    public const int WORLD_WIDTH_IN_CELLS = ROOMS_WIDE * ROOM_WIDTH;

    /// <summary>
    /// Returns the cell rectangle of the room holding a cell. A cell at (400, 50) lies in room (2,
    /// 0), so the result is (384, 0, 192, 192).
    /// </summary>
    public static RectInt GetExtentsOfRoomContainingCoords(Vector2I worldCoords)
    {
        // Float division followed by an int cast truncates toward zero. A negative coordinate such
        // as -10 therefore lands in room 0, not room -1.
        int roomX = (int)(worldCoords.X / (float)ROOM_WIDTH);
        int roomY = (int)(worldCoords.Y / (float)ROOM_HEIGHT);
        return new RectInt(roomX * ROOM_WIDTH, roomY * ROOM_HEIGHT, ROOM_WIDTH, ROOM_HEIGHT);
    }

    private static Vector2I SpaceshipWorldCoords;

    private const string EMPTY_ROOM = "empty_room";
    private const string TECHBASE_TAG = "Techbase";
    public static ProcGenPlanetSettings CurrentPlanetSettings { get; private set; }

    public static Dictionary<string, List<ProcGenRoom>> ProcGenRoomsByTag { get; private set; }

    /// <summary>
    /// Must run before any generation call. PopulateTags and the depth-range table both read
    /// CurrentPlanetSettings, and PopulateTags also reads ProcGenRooms.Data, which therefore has to
    /// be loaded first.
    /// </summary>
    public static void Init()
    {
        // DefaultStrataRoomTags starts empty, so no strata tags are registered and
        // PlaceRoomsWithTag will skip every room with a "no strata tag" error until entries are
        // added.
        CurrentPlanetSettings = new ProcGenPlanetSettings
        {
            RoomsTall = 32,
            RoomsWide = 32,
            DefaultStrataRoomTags = new Dictionary<int, string>(),
            RequiredRooms = new List<string>(),
        };
        // The tag index is built from ProcGenRooms.Data as it is at this moment. Rooms added
        // afterwards will not be found by GetRoomNamesWithTag.
        PopulateTags();
        CompileDepthRangesForStrataTags(); // Make sure to initialize the depth ranges
    }

    /// <summary>
    /// Centre cell of a room. Room (10, 12) gives (10*192+96, 12*192+96) = (2016, 2400).
    /// </summary>
    private static Vector2I GetCoordsInCenterOfRoom(int roomX, int roomY)
    {
        return new Vector2I(roomX * ROOM_WIDTH + HALF_WIDTH, roomY * ROOM_HEIGHT + HALF_HEIGHT);
    }

    /// <summary>
    /// Returns the map record, the flat material and heat arrays (row-major, cellsWide per row), an
    /// always-empty portal dictionary, and the eight NPC states. The seed seeds the global GD
    /// random state that the NPC columns and room choices come from, and the space-row walk.
    /// </summary>
    public static async Task<(SaveData_Map, short[], short[], Dictionary<string, Vector2I?>, List<SaveData_NPCState>)> GenerateWorldAsync(int seed)
    {
        GD.Seed((ulong)seed);
        // Create the settings

        ProcgenRoomMatrixSettings settings = new ProcgenRoomMatrixSettings
        {
            NpcSurfaceLeftX = (int)GD.RandRange(8, 12),
            NpcSurfaceRightX = (int)GD.RandRange(20, 24),
            NpcCaveHiX = (int)GD.RandRange(8, 24),
            NpcCaveLoX = (int)GD.RandRange(8, 24),
            NpcCityHiX = (int)GD.RandRange(8, 24),
            NpcCityLoX = (int)GD.RandRange(8, 24),
            NpcLabsHiX = (int)GD.RandRange(8, 24),
            NpcLabsLoX = (int)GD.RandRange(8, 24),
        };

        // Create NPCStates
        List<string> npcTypeNames = new()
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

        // The list order follows npcTypeNames index by index: two surface shops, two caves shops,
        // two city shops, and two dark-level shops. Each starts with a sale time of -300, so none
        // is treated as recently sold to.
        List<SaveData_NPCState> NPCStates = new();
        NPCStates.Add(new()
        {
            NPCTypeName = npcTypeNames[0],
            TilePosition = GetCoordsInCenterOfRoom(settings.NpcSurfaceLeftX, SURFACE_LEVEL) + new Vector2I(70, 32),
            ItemsBought = 0,
            LastTimeTheyWereSoldAnItem = -300,
            IsShipRepaired = false,
        });

        NPCStates.Add(new()
        {
            NPCTypeName = npcTypeNames[1],
            TilePosition = GetCoordsInCenterOfRoom(settings.NpcSurfaceRightX, SURFACE_LEVEL) + new Vector2I(-64, 32),
            ItemsBought = 0,
            LastTimeTheyWereSoldAnItem = -300,
            IsShipRepaired = false,
        });

        NPCStates.Add(new()
        {
            NPCTypeName = npcTypeNames[2],
            TilePosition = GetCoordsInCenterOfRoom(settings.NpcCaveHiX, CAVES_HI_LEVEL),
            ItemsBought = 0,
            LastTimeTheyWereSoldAnItem = -300,
            IsShipRepaired = false,
        });

        NPCStates.Add(new()
        {
            NPCTypeName = npcTypeNames[3],
            TilePosition = GetCoordsInCenterOfRoom(settings.NpcCaveLoX, CAVES_LO_LEVEL),
            ItemsBought = 0,
            LastTimeTheyWereSoldAnItem = -300,
            IsShipRepaired = false,
        });

        NPCStates.Add(new()
        {
            NPCTypeName = npcTypeNames[4],
            TilePosition = GetCoordsInCenterOfRoom(settings.NpcCityHiX, CITY_HI_LEVEL),
            ItemsBought = 0,
            LastTimeTheyWereSoldAnItem = -300,
            IsShipRepaired = false,
        });

        NPCStates.Add(new()
        {
            NPCTypeName = npcTypeNames[5],
            TilePosition = GetCoordsInCenterOfRoom(settings.NpcCityLoX, CITY_LO_LEVEL),
            ItemsBought = 0,
            LastTimeTheyWereSoldAnItem = -300,
            IsShipRepaired = false,
        });

        NPCStates.Add(new()
        {
            NPCTypeName = npcTypeNames[6],
            TilePosition = GetCoordsInCenterOfRoom(settings.NpcLabsHiX, DARK_HI_LEVEL),
            ItemsBought = 0,
            LastTimeTheyWereSoldAnItem = -300,
            IsShipRepaired = false,
        });

        NPCStates.Add(new()
        {
            NPCTypeName = npcTypeNames[7],
            TilePosition = GetCoordsInCenterOfRoom(settings.NpcLabsLoX, DARK_MID_LEVEL),
            ItemsBought = 0,
            LastTimeTheyWereSoldAnItem = -300,
            IsShipRepaired = false,
        });

        // Create the room matrix
        string[,] roomMatrix = CreateRoomMatrix(settings, NPCStates, seed);

        // Get the coords of the start room
        Vector2I startRoomCoords = GetCoordsOfStartRoom(roomMatrix);
        GD.Print($"Start room coords: {startRoomCoords}");

        // This is the start-room centre pushed down a quarter width (48 cells), then scaled by 8.
        // Start room (16, 12) gives (3168*8, 2448*8) = (25344, 19584).
        SpaceshipWorldCoords = new Vector2I((int)(((startRoomCoords.X * ROOM_WIDTH + HALF_WIDTH)) * 8.0f),
            (int)(((startRoomCoords.Y * ROOM_HEIGHT + HALF_HEIGHT + QUARTER_WIDTH)) * 8.0f));

        SaveData_Map saveDataMap = new SaveData_Map
        {
            RoomMatrix = roomMatrix,
            SpaceshipPosition = SpaceshipWorldCoords,
        };

        // The height uses ROOM_WIDTH; this is only correct while rooms stay square.
        int cellsWide = CurrentPlanetSettings.RoomsWide * ROOM_WIDTH;
        int cellsTall = CurrentPlanetSettings.RoomsTall * ROOM_WIDTH;

        // 6144 * 6144 = 37,748,736 cells per array, roughly 75 MB each as shorts.
        short[] materialTypeIdMap = new short[cellsWide * cellsTall];
        short[] heatMap = new short[cellsWide * cellsTall];

        GD.Print("Generating world...");

        // Fill materialTypeIdMap with -1
        GD.Print($"Filling materialTypeIdMap with -1...");
        // -1 marks cells no room writes to. Rooms that are skipped, or parts a room leaves
        // untouched, keep this value, while the heat map stays at 0.
        for (int i = 0; i < materialTypeIdMap.Length; i++)
        {
            materialTypeIdMap[i] = -1;
        }

        // Go through each room in the room matrix
        for (int y = 0; y < CurrentPlanetSettings.RoomsTall; y++)
        {
            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                string roomName = roomMatrix[y, x];
                if (!string.IsNullOrEmpty(roomName))
                {
                    // Place the room in the world at the appropriate position
                    ProcGenRoom room = ProcGenRooms.Data[roomName];
                    if (room == null)
                    {
                        GD.PrintErr($"No room found with name '{roomName}', skipping.");
                        continue;
                    }
                    GD.Print($"Placing room '{room.Name}' at ({x}, {y})");

                    RectInt placement = new RectInt(x * ROOM_WIDTH, y * ROOM_HEIGHT, ROOM_WIDTH, ROOM_HEIGHT);
                    room.Apply(materialTypeIdMap, heatMap, cellsWide, placement);
                    // The index is 1-based, so the last room of a 32x32 grid reports progress
                    // 1024/1024 = 1.0.
                    int index = y * CurrentPlanetSettings.RoomsWide + x + 1;
                    int totalRooms = CurrentPlanetSettings.RoomsWide * CurrentPlanetSettings.RoomsTall;
                    float progress = index / (float)totalRooms;
                    LoadingScreen.Instance.SetProgress(progress);
                    // We still have to await this signal because it stops the entire C# program otherwise,
                    // because there are too many print statements
                    // Yield the main thread every 15 rooms to let the game render
                    if (index % 15 == 0)
                    {
                        await Game.Instance.GetTree().ToSignal(Game.Instance.GetTree(), SceneTree.SignalName.ProcessFrame);
                    }
                }
            }
        }

        Dictionary<string, Vector2I?> portalSegments = new();

        return (saveDataMap, materialTypeIdMap, heatMap, portalSegments, NPCStates);
    }

    // --------- Core Level Generation Functions ----------

    private static int GetRandomXPositionWithinWorldBounds()
    {
        // Returns a cell column, not a room column: the range is 0 to 6143.
        return GD.RandRange(0, CurrentPlanetSettings.RoomsWide * ROOM_WIDTH - 1);
    }

    // Pick a random room column, excluding the given values.
    private static int GetXPositionWithinWorldBounds(params int[] excludeXValues)
    {
        int xPos;
        do
        {
            xPos = GD.RandRange(0, CurrentPlanetSettings.RoomsWide - 1);
        } while (excludeXValues.Contains(xPos));
        return xPos;
    }

    /// <summary>
    /// The layout order matters, because later steps overwrite earlier ones. The start room goes at
    /// (16, 12), rows 13 and below become ocean, and rows 8 and 9 become space; every cell still
    /// null then becomes empty_room. settings and npcStates are not read here.
    /// </summary>
    public static string[,] CreateRoomMatrix(ProcgenRoomMatrixSettings settings, List<SaveData_NPCState> npcStates, int seed)
    {
        GD.Print("ProcGen_Cryalune->CreateRoomMatrix: Creating room matrix...");
        // Initialize processing variables
        string[,] roomMatrix = new string[CurrentPlanetSettings.RoomsTall, CurrentPlanetSettings.RoomsWide];

        // Initialize list of unoccupied positions
        UnoccupiedRoomPositions = new List<Vector2I>();
        GD.Print("RoomsTall: " + CurrentPlanetSettings.RoomsTall);
        GD.Print("RoomsWide: " + CurrentPlanetSettings.RoomsWide);

        // Initialize UnoccupiedRoomPositions with all positions
        for (int y = 0; y < CurrentPlanetSettings.RoomsTall; y++)
        {
            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                // The matrix is new, so every cell is null and all 1024 positions get added.
                if (string.IsNullOrEmpty(roomMatrix[y, x]))
                {
                    UnoccupiedRoomPositions.Add(new Vector2I(x, y));
                }
            }
        }

        // Initialize list of occupied positions
        OccupiedRoomPositions = new List<Vector2I>();

        GD.Print($"Initialized UnoccupiedRoomPositions with {UnoccupiedRoomPositions.Count} positions.");
        // Get the names of all rooms with the 'Start' tag
        var startRoomNames = GetRoomNamesWithTag("Start");
        GD.Print($"Found {startRoomNames.Length} rooms with tag 'Start'.");

        // Choose a random start room
        if (startRoomNames.Length == 0)
        {
            GD.PrintErr("No rooms found with tag 'Start', cannot place start room.");
            return roomMatrix;
        }

        string startRoomName = startRoomNames[GD.RandRange(0, startRoomNames.Length - 1)];
        GD.Print("Chosen start room: " + startRoomName);
        // The column is half the width, 32/2 = 16. Row 12 matches SURFACE_LEVEL, and
        // GetCoordsOfStartRoom finds the room again by its Start tag.
        int startRoomX = CurrentPlanetSettings.RoomsWide / 2;
        int startRoomY = 12;
        PlaceRoom(startRoomX, startRoomY, startRoomName, roomMatrix);

        // Fill the caves level and everything below it with ocean rooms
        for (int y = CAVES_HI_LEVEL; y < CurrentPlanetSettings.RoomsTall; y++)
        {
            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                PlaceRoom(x, y, "open_ocean", roomMatrix);
            }
        }

        // Generate space rooms
        GD.Print("Generating space rooms.");
        string requiredTag = "Space";
        string[] requiredRoomNames = GetRoomNamesWithAllTags(requiredTag);
        // Two rows times 32 columns gives 64 walk entries, which are consumed in column order: row
        // 8, then row 9, then the next column.
        int totalRequiredRooms = 2 * CurrentPlanetSettings.RoomsWide;

        // Generate the walk using the id's of the room variants
        int[] randomIds = Utils.GenerateRandomWalk(requiredRoomNames.Length, totalRequiredRooms, seed);
        int currentIdIndex = 0; // To track the position in randomIds

        for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
        {
            // First row: y8
            if (requiredRoomNames.Length > 0)
            {
                // The modulo keeps the read inside randomIds even if the walk comes back shorter
                // than requested. It would still divide by zero on an empty array.
                roomMatrix[8, x] = requiredRoomNames[randomIds[currentIdIndex % randomIds.Length]];
            }
            else
            {
                GD.PrintErr($"No rooms found with tags '{requiredTag}', cannot place intersection room at ({x}, {8})");
                roomMatrix[8, x] = EMPTY_ROOM; // Placeholder if no room is found
            }

            currentIdIndex++;

            // Second row: y9
            if (requiredRoomNames.Length > 0)
            {
                roomMatrix[9, x] = requiredRoomNames[randomIds[currentIdIndex % randomIds.Length]];
            }
            else
            {
                GD.PrintErr($"No rooms found with tags '{requiredTag}', cannot place intersection room at ({x}, {9})");
                roomMatrix[9, x] = EMPTY_ROOM; // Placeholder if no room is found
            }

            currentIdIndex++;
        }

        GD.Print("Placed all space rooms.");

        // Final cleanup - replace any remaining null values with 'Empty' room
        for (int y = 0; y < CurrentPlanetSettings.RoomsTall; y++)
        {
            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                if (string.IsNullOrEmpty(roomMatrix[y, x]))
                {
                    roomMatrix[y, x] = EMPTY_ROOM;
                }
            }
        }

        return roomMatrix;
    }

    // Generate a tag matrix for Biome 3
    private static HashSet<string>[,] GenerateBiome3RoomTagMatrix()
    {
        // Initialize the tag matrix
        var roomTagMatrix = new HashSet<string>[CurrentPlanetSettings.RoomsWide, BIOME_3_HEIGHT_IN_ROOMS];
        // The loop names are swapped: y walks the columns and x walks the rows. The indexing [y,
        // x] still matches the [column, row] layout.
        for (int y = 0; y < CurrentPlanetSettings.RoomsWide; y++)
        {
            for (int x = 0; x < BIOME_3_HEIGHT_IN_ROOMS; x++)
            {
                roomTagMatrix[y, x] = new HashSet<string> { "Biome3" };
            }
        }

        // Initialize the current position (random row on the left)
        int startRowIndex = (int)(GD.Randi() % BIOME_3_HEIGHT_IN_ROOMS);
        Vector2I currentPosition = new Vector2I(0, startRowIndex);
        roomTagMatrix[currentPosition.X, currentPosition.Y].Add(TECHBASE_TAG);
        roomTagMatrix[currentPosition.X, currentPosition.Y].Add("Terminus");
        roomTagMatrix[currentPosition.X, currentPosition.Y].Add("Right");
        // Directional corridors
        var oppositeTags = new Dictionary<CardinalDirection, string>
        {
            { CardinalDirection.Up, "Up" },
            { CardinalDirection.Down, "Down" },
            { CardinalDirection.Left, "Left" },
            { CardinalDirection.Right, "Right" },
        };
        // Start facing right
        CardinalDirection prevDirection = CardinalDirection.Right;

        // Generate the longest path across the matrix
        while (true)
        {
            // Up or Down is offered only when the previous move was Right, so the path never moves
            // vertically twice in a row. Row 0 cannot go Up and row 2 cannot go Down, which keeps
            // it inside the 3 rows.
            CardinalDirection direction = PickOutgoingDirectionOfNextRoom(prevDirection, currentPosition);
            Vector2I nextPosition = Utils.MoveInDirection(currentPosition, prevDirection);

            // If we've reached the last column, stop
            if (nextPosition.X == CurrentPlanetSettings.RoomsWide - 1)
            {
                roomTagMatrix[CurrentPlanetSettings.RoomsWide - 1, currentPosition.Y].Add(TECHBASE_TAG);
                roomTagMatrix[CurrentPlanetSettings.RoomsWide - 1, currentPosition.Y].Add("Terminus");
                roomTagMatrix[CurrentPlanetSettings.RoomsWide - 1, currentPosition.Y].Add("Left");
                break;
            }

            // Fill the current position with the techbase tag
            roomTagMatrix[nextPosition.X, nextPosition.Y].Add(TECHBASE_TAG);

            // Then, fill the connections with opposites
            roomTagMatrix[nextPosition.X, nextPosition.Y].Add(oppositeTags[Utils.GetOpposite(prevDirection)]);
            roomTagMatrix[nextPosition.X, nextPosition.Y].Add(oppositeTags[direction]);

            // Move to the next position
            currentPosition = nextPosition;
            prevDirection = direction;

            if (currentPosition.X >= CurrentPlanetSettings.RoomsWide - 1)
            {
                break; // Stop if we reach the far-right side
            }
        }

        // Randomize additional room placements while preserving techbase visibility

        // Only pick from this list of tags for labs that dont already have biome tags
        // Randomize the list of valid tags
        var validTags = new[] { "Oil", "Rare", "Titanium", "Palladium", "Tungsten" };
        // The mineral tags are handed out in a shuffled order, cycling every 5 non-Techbase cells
        // and scanning column by column. Neighbouring cells therefore tend to get different
        // minerals.
        Utils.Scramble(validTags);
        // Go through each position in the matrix
        int tagIndex = 0;

        for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
        {
            for (int y = 0; y < BIOME_3_HEIGHT_IN_ROOMS; y++)
            {
                if (!roomTagMatrix[x, y].Contains(TECHBASE_TAG))
                {
                    // Place a random element from valid tags
                    roomTagMatrix[x, y].Add(validTags[tagIndex]);

                    // Increment the index, and if we reach the end, reset it
                    tagIndex = (tagIndex + 1) % validTags.Length;
                }
            }
        }

        return roomTagMatrix;
    }

    /// <summary>
    /// Only row values 0 to 2 are handled. Any other row, or any incoming direction except Right,
    /// falls through to Right.
    /// </summary>
    private static CardinalDirection PickOutgoingDirectionOfNextRoom(CardinalDirection incomingDirection, Vector2I roomCoords)
    {
        // incoming direction: right
        if (incomingDirection == CardinalDirection.Right)
        {
            if (roomCoords.Y == 0)
            {
                if (GD.Randi() % 2 == 0)
                {
                    return CardinalDirection.Right;
                }
                else
                {
                    return CardinalDirection.Down;
                }
            }
            else if (roomCoords.Y == 1)
            {
                int choice = (int)(GD.Randi() % 3);
                if (choice == 0)
                {
                    return CardinalDirection.Right;
                }
                else if (choice == 1)
                {
                    return CardinalDirection.Down;
                }
                else
                {
                    return CardinalDirection.Up;
                }
            }
            else if (roomCoords.Y == 2)
            {
                if (GD.Randi() % 2 == 0)
                {
                    return CardinalDirection.Right;
                }
                else
                {
                    return CardinalDirection.Up;
                }
            }
        }

        // Otherwise, keep moving right
        return CardinalDirection.Right;
    }

    /// <summary>
    /// Despite the name, this scans in order and returns the first null or empty cell from row minY
    /// down to row maxY inclusive, left to right, so the result is deterministic. It returns null
    /// when those rows are full.
    /// </summary>
    private static Vector2I? FindRandomUnfilledRoomInStrata(string[,] roomMatrix, int minY, int maxY)
    {
        // Check room matrix is filling up
        GD.Print($"Finding random unfilled room in strata between Y={minY} and Y={maxY}...");
        GD.Print($"RoomMatrix size: {roomMatrix.GetLength(0)} rows, {roomMatrix.GetLength(1)} columns");
        for (int y = minY; y <= maxY; y++)
        {
            for (int x = 0; x < roomMatrix.GetLength(1); x++)
            {
                GD.Print($"Checking position ({x}, {y}): '{roomMatrix[y, x]}'");
                if (roomMatrix[y, x] == null || roomMatrix[y, x] == "")
                {
                    return new Vector2I(x, y);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Helper that recursively expands an existing city room piece with the rooms
    /// its sides require, as long as they are still among the remaining room names.
    /// </summary>
    /// <param name="currentOffset">Offset of currentRoom in our piece.</param>
    private static void ExpandCityRoom(
        Vector2I currentOffset,
        ProcGenRoom currentRoom,
        List<(Vector2I, ProcGenRoom)> roomsInThisPiece,
        ref List<string> cityRoomNamesRemaining
    )
    {
        // Debug: Show remaining names.
        GD.Print("City room names remaining: " + string.Join(", ", cityRoomNamesRemaining));

        // --- LEFT neighbor ---
        if (currentRoom.Left.SpecificRooms.Count > 0)
        {
            string leftRoomName = currentRoom.Left.SpecificRooms[0];
            if (cityRoomNamesRemaining.Contains(leftRoomName))
            {
                GD.Print($"Expanding left from room '{currentRoom.Name}'...");
                // cityRoomNamesRemaining is reassigned to a new list, and the ref parameter hands
                // that new list back to the caller's loop.
                cityRoomNamesRemaining = cityRoomNamesRemaining.Where(r => r != leftRoomName).ToList();
                // An unknown name throws here instead of reaching the null branch.
                ProcGenRoom leftRoom = ProcGenRooms.Data[leftRoomName];
                if (leftRoom != null)
                {
                    Vector2I offset = currentOffset + new Vector2I(-1, 0);
                    roomsInThisPiece.Add((offset, leftRoom));
                    if (leftRoom.RequiresAnySpecificAdjacentRooms)
                        ExpandCityRoom(offset, leftRoom, roomsInThisPiece, ref cityRoomNamesRemaining);
                }
                else
                {
                    GD.PrintErr($"No room found with name '{leftRoomName}', skipping.");
                }
            }
        }

        // --- RIGHT neighbor ---
        if (currentRoom.Right.SpecificRooms.Count > 0)
        {
            string rightRoomName = currentRoom.Right.SpecificRooms[0];
            if (cityRoomNamesRemaining.Contains(rightRoomName))
            {
                GD.Print($"Expanding right from room '{currentRoom.Name}'...");
                cityRoomNamesRemaining = cityRoomNamesRemaining.Where(r => r != rightRoomName).ToList();
                ProcGenRoom rightRoom = ProcGenRooms.Data[rightRoomName];
                if (rightRoom != null)
                {
                    Vector2I offset = currentOffset + new Vector2I(1, 0);
                    roomsInThisPiece.Add((offset, rightRoom));
                    if (rightRoom.RequiresAnySpecificAdjacentRooms)
                        ExpandCityRoom(offset, rightRoom, roomsInThisPiece, ref cityRoomNamesRemaining);
                }
                else
                {
                    GD.PrintErr($"No room found with name '{rightRoomName}', skipping.");
                }
            }
        }

        // --- UP neighbor ---
        if (currentRoom.Up.SpecificRooms.Count > 0)
        {
            string upRoomName = currentRoom.Up.SpecificRooms[0];
            if (cityRoomNamesRemaining.Contains(upRoomName))
            {
                GD.Print($"Expanding up from room '{currentRoom.Name}'...");
                cityRoomNamesRemaining = cityRoomNamesRemaining.Where(r => r != upRoomName).ToList();
                ProcGenRoom upRoom = ProcGenRooms.Data[upRoomName];
                if (upRoom != null)
                {
                    Vector2I offset = currentOffset + new Vector2I(0, -1);
                    roomsInThisPiece.Add((offset, upRoom));
                    if (upRoom.RequiresAnySpecificAdjacentRooms)
                        ExpandCityRoom(offset, upRoom, roomsInThisPiece, ref cityRoomNamesRemaining);
                }
                else
                {
                    GD.PrintErr($"No room found with name '{upRoomName}', skipping.");
                }
            }
        }

        // --- DOWN neighbor ---
        if (currentRoom.Down.SpecificRooms.Count > 0)
        {
            string downRoomName = currentRoom.Down.SpecificRooms[0];
            if (cityRoomNamesRemaining.Contains(downRoomName))
            {
                GD.Print($"Expanding down from room '{currentRoom.Name}'...");
                cityRoomNamesRemaining = cityRoomNamesRemaining.Where(r => r != downRoomName).ToList();
                ProcGenRoom downRoom = ProcGenRooms.Data[downRoomName];
                if (downRoom != null)
                {
                    Vector2I offset = currentOffset + new Vector2I(0, 1);
                    roomsInThisPiece.Add((offset, downRoom));
                    if (downRoom.RequiresAnySpecificAdjacentRooms)
                        ExpandCityRoom(offset, downRoom, roomsInThisPiece, ref cityRoomNamesRemaining);
                }
                else
                {
                    GD.PrintErr($"No room found with name '{downRoomName}', skipping.");
                }
            }
        }
    }

    // --- Helper Methods ---

    private static List<ProcGenRoom> FindValidCaveRoomsForTargetPosition(int targetX, int targetY, string[] caveRoomNames, string[,] roomMatrix)
    {
        // --- Precompute Neighboring Exit Requirements ---
        ProcGenRoom leftNeighbor = null;
        ProcGenRoom rightNeighbor = null;
        ProcGenRoom upNeighbor = null;
        ProcGenRoom downNeighbor = null;

        // Neighbour names are looked up with the indexer, so a neighbour name that is missing from
        // ProcGenRooms.Data throws instead of being treated as empty.
        if (targetX > 0)
            leftNeighbor = roomMatrix[targetY, targetX - 1] != null ? ProcGenRooms.Data[roomMatrix[targetY, targetX - 1]] : null;
        if (targetX < roomMatrix.GetLength(1) - 1)
            rightNeighbor = roomMatrix[targetY, targetX + 1] != null ? ProcGenRooms.Data[roomMatrix[targetY, targetX + 1]] : null;
        if (targetY > 0)
            upNeighbor = roomMatrix[targetY - 1, targetX] != null ? ProcGenRooms.Data[roomMatrix[targetY - 1, targetX]] : null;
        if (targetY < roomMatrix.GetLength(0) - 1)
            downNeighbor = roomMatrix[targetY + 1, targetX] != null ? ProcGenRooms.Data[roomMatrix[targetY + 1, targetX]] : null;

        // Determine whether each neighbor forces an exit on the corresponding side.
        bool leftNeighborForcesExit = leftNeighbor != null && leftNeighbor.Tags.Contains("Right");
        bool rightNeighborForcesExit = rightNeighbor != null && rightNeighbor.Tags.Contains("Left");
        bool upNeighborForcesExit = upNeighbor != null && upNeighbor.Tags.Contains("Down");
        bool downNeighborForcesExit = downNeighbor != null && downNeighbor.Tags.Contains("Up");

        // Determine whether each neighbor forces a blockage (if the neighbor itself does not want a connection).
        bool leftNeighborForcesBlockage = leftNeighbor != null && !leftNeighbor.Tags.Contains("Right");
        bool rightNeighborForcesBlockage = rightNeighbor != null && !rightNeighbor.Tags.Contains("Left");
        bool upNeighborForcesBlockage = upNeighbor != null && !upNeighbor.Tags.Contains("Down");
        bool downNeighborForcesBlockage = downNeighbor != null && !downNeighbor.Tags.Contains("Up");

        // Build a list of candidate rooms.
        List<ProcGenRoom> candidates = new List<ProcGenRoom>();

        // Iterate over each cave room name in the candidate list.
        foreach (string candidateRoomName in caveRoomNames)
        {
            GD.Print($"Evaluating cave room '{candidateRoomName}' for position ({targetX}, {targetY})...");
            // Retrieve the candidate room.
            if (!ProcGenRooms.Data.TryGetValue(candidateRoomName, out ProcGenRoom candidateRoom))
            {
                GD.PrintErr($"Room '{candidateRoomName}' not found.");
                continue;
            }

            if (!candidateRoom.Tags.Contains("Caves"))
                continue;

            // Check strata match: "Hi" requires row 13; "Lo" requires row 14.
            if (!((targetY == CAVES_HI_LEVEL && candidateRoom.Tags.Contains("Hi")) ||
                  (targetY == CAVES_LO_LEVEL && candidateRoom.Tags.Contains("Lo"))))
                continue;

            // --- Boundary checks ---
            // If at the left boundary, candidate must not have "Left" tag.
            if (targetX == 0 && candidateRoom.Tags.Contains("Left"))
                continue;
            // If at the right boundary, candidate must not have "Right" tag.
            if (targetX == roomMatrix.GetLength(1) - 1 && candidateRoom.Tags.Contains("Right"))
                continue;
            // If at the top boundary, candidate must not have "Up" tag.
            if (targetY == 0 && candidateRoom.Tags.Contains("Up"))
                continue;
            // If at the bottom boundary, candidate must not have "Down" tag.
            if (targetY == roomMatrix.GetLength(0) - 1 && candidateRoom.Tags.Contains("Down"))
                continue;

            // --- Neighbor forced exit and blockage checks ---
            // If a neighbor forces an exit, candidate must provide the corresponding door.
            if (leftNeighborForcesExit && !candidateRoom.Tags.Contains("Left"))
                continue;
            if (rightNeighborForcesExit && !candidateRoom.Tags.Contains("Right"))
                continue;
            if (upNeighborForcesExit && !candidateRoom.Tags.Contains("Up"))
                continue;
            if (downNeighborForcesExit && !candidateRoom.Tags.Contains("Down"))
                continue;

            // If a neighbor forces a blockage, candidate must not provide a door on that side.
            if (leftNeighborForcesBlockage && candidateRoom.Tags.Contains("Left"))
                continue;
            if (rightNeighborForcesBlockage && candidateRoom.Tags.Contains("Right"))
                continue;
            if (upNeighborForcesBlockage && candidateRoom.Tags.Contains("Up"))
                continue;
            if (downNeighborForcesBlockage && candidateRoom.Tags.Contains("Down"))
                continue;

            GD.Print($"Room '{candidateRoom.Name}' is a valid candidate for position ({targetX}, {targetY}).");
            candidates.Add(candidateRoom);
        }

        GD.Print($"Found {candidates.Count} candidate cave rooms for position ({targetX}, {targetY}). {string.Join(", ", candidates.Select(r => r.Name))}");

        // Return the list of valid candidate rooms.
        return candidates;
    }

    // Recursively expand the cave tunnel network starting from a given room.
    private static void ExpandCaveRoom(string currentRoomName, int x, int y, string[] caveRoomNames, string[,] roomMatrix)
    {
        // Get the current room's data.
        if (!ProcGenRooms.Data.TryGetValue(currentRoomName, out ProcGenRoom currentRoom))
        {
            GD.PrintErr($"Room '{currentRoomName}' not found.");
            return;
        }

        // Find all tags indicating a connection (Up, Down, Left, Right).
        List<string> connectionTags = currentRoom.Tags.FindAll(tag =>
            tag == "Up" || tag == "Down" || tag == "Left" || tag == "Right");

        GD.Print($"Room '{currentRoomName}' has connection tags: {string.Join(", ", connectionTags)}");
        foreach (string tag in connectionTags)
        {
            int targetX = x, targetY = y;
            switch (tag)
            {
                case "Up":    targetY--; break;
                case "Down":  targetY++; break;
                case "Left":  targetX--; break;
                case "Right": targetX++; break;
            }

            if (!IsValidRoomPosition(targetX, targetY))
            {
                GD.Print($"Target position ({targetX}, {targetY}) is not valid.");
                continue;
            }

            var candidateList = FindValidCaveRoomsForTargetPosition(targetX, targetY, caveRoomNames, roomMatrix);
            if (candidateList.Count > 0)
            {
                ProcGenRoom chosenCandidate = Utils.Random(candidateList);
                GD.Print($"Chosen room for expansion at ({targetX}, {targetY}): '{chosenCandidate.Name}'");
                PlaceRoom(targetX, targetY, chosenCandidate.Name, roomMatrix);
                ExpandCaveRoom(chosenCandidate.Name, targetX, targetY, caveRoomNames, roomMatrix);
            }
        }
    }

    // Find the Vector2I coordinates in the roomMatrix of a room with the start tag
    public static Vector2I GetCoordsOfStartRoom(string[,] roomMatrix)
    {
        GD.Print($"ProcGen_Cryalune->GetCoordsOfStartRoom: Finding start room...");
        GD.Print($"RoomMatrix size: {roomMatrix.GetLength(0)} rows, {roomMatrix.GetLength(1)} columns");
        // Inspect room matrix for a debug report
        for (int y = 0; y < roomMatrix.GetLength(0); y++)
        {
            for (int x = 0; x < roomMatrix.GetLength(1); x++)
            {
                if (roomMatrix[y, x] != null)
                {
                    GD.Print($"Checking position ({x}, {y}): '{roomMatrix[y, x]}'");
                    ProcGenRooms.Data.TryGetValue(roomMatrix[y, x], out var room);
                    // Print the room
                    GD.Print($"Room at ({x}, {y}): {(room != null ? room.Name : "null")}");

                    if (room != null && room.Tags != null && room.Tags.Contains("Start"))
                    {
                        GD.Print($"Found start room '{room.Name}' at ({x}, {y})");
                        return new Vector2I(x, y);
                    }

                    GD.Print($"Checked position ({x}, {y}): '{roomMatrix[y, x]}'");
                }
            }
        }

        return new Vector2I(-1, -1);
    }

    // Get the room name that has the given tag
    private static string[] GetRoomNamesWithTag(string targetTag)
    {
        if (ProcGenRoomsByTag.TryGetValue(targetTag, out var rooms))
        {
            GD.Print($"Found {rooms.Count} rooms with tag '{targetTag}'. They are: {string.Join(", ", rooms.Select(r => r.Name))}");
            // convert list of rooms to string names
            List<string> roomNames = new List<string>();
            foreach (var room in rooms)
            {
                roomNames.Add(room.Name);
            }
            return roomNames.ToArray();
        }

        // A tag listed in DefaultStrataRoomTags but held by no room maps to an empty list and
        // gives the same empty result.
        return new string[0]; // Return an empty array if no rooms are found
    }

    /// <summary>
    /// A room passes only if it carries every tag given. Extra tags are allowed, so a cell tagged
    /// only "Biome3" also matches every Techbase and mineral room.
    /// </summary>
    private static string[] GetRoomNamesWithAllTags(params string[] targetTags)
    {
        // Filter rooms that contain all specified tags
        List<ProcGenRoom> matchingRooms = new();
        foreach (var room in ProcGenRooms.Data.Values)
        {
            bool containsAllTags = true;
            foreach (var tag in targetTags)
            {
                if (!room.Tags.Contains(tag))
                {
                    containsAllTags = false;
                    break;
                }
            }

            if (containsAllTags)
            {
                matchingRooms.Add(room);
            }
        }

        // Debug print which rooms were found
        GD.Print($"Found {matchingRooms.Count} rooms with all tags '{string.Join(", ", targetTags)}'. They are: {string.Join(", ", matchingRooms.Select(r => r.Name))}");

        // Convert list of rooms to string names
        List<string> roomNames = new List<string>();
        foreach (var room in matchingRooms)
        {
            roomNames.Add(room.Name);
        }

        return roomNames.ToArray();
    }

    /// <summary>
    /// Places all rooms in the world that contain the targetTag somewhere in the roomMatrix.
    /// </summary>
    /// <param name="targetTag">The tag to search for in room definitions.</param>
    /// <param name="roomMatrix">The matrix where rooms are placed.</param>
    private static void PlaceRoomsWithTag(string targetTag, string[,] roomMatrix)
    {
        foreach (var room in ProcGenRooms.Data.Values)
        {
            if (room.Tags.Contains(targetTag))
            {
                Vector2I depthRange;

                // Determine the strata tag of the room
                string strataTag = null;
                foreach (var tag in room.Tags)
                {
                    // A room's strata tag is the first of its tags that appears among the
                    // DefaultStrataRoomTags values.
                    if (CurrentPlanetSettings.DefaultStrataRoomTags.ContainsValue(tag))
                    {
                        strataTag = tag;
                        break;
                    }
                }

                if (strataTag == null)
                {
                    GD.PrintErr($"Room '{room.Name}' has no strata tag, skipping.");
                    continue;
                }

                // Get the depth range for the strata tag
                if (StrataTagToDepthRange.TryGetValue(strataTag, out depthRange))
                {
                    // Get X bounds or default
                    var minX = room.MinX ?? 0;
                    var maxX = room.MaxX ?? (CurrentPlanetSettings.RoomsWide - 1);

                    // Filter positions within the depth range and X bounds
                    var validPositions = UnoccupiedRoomPositions.FindAll(pos =>
                        pos.Y >= depthRange.X && pos.Y <= depthRange.Y &&
                        pos.X >= minX && pos.X <= maxX);

                    if (validPositions.Count == 0)
                    {
                        GD.PrintErr($"No valid positions found for room '{room.Name}' with strata tag '{strataTag}' in depth range {depthRange} and X range ({minX}, {maxX})");
                        continue;
                    }

                    // Pick a random valid position
                    var placementPosition = validPositions[GD.RandRange(0, validPositions.Count - 1)];
                    int x = placementPosition.X;
                    int y = placementPosition.Y;

                    // Place the room at the chosen position
                    PlaceRoom(x, y, room.Name, roomMatrix);

                    // Resolve adjacency rules for the placed room
                    ResolveAdjacencyRules(x, y, roomMatrix);
                }
                else
                {
                    GD.PrintErr($"No depth range found for strata tag '{strataTag}'");
                }
            }
        }
    }

    /// <summary>
    /// Shared static state, rebuilt by CreateRoomMatrix. The runtime passes call PlaceRoom on their
    /// own local matrices but still add to and remove from these lists.
    /// </summary>
    private static List<Vector2I> UnoccupiedRoomPositions = new List<Vector2I>();
    private static List<Vector2I> OccupiedRoomPositions = new List<Vector2I>();

    /// <summary>
    /// Adding to the occupied list does not check for duplicates, so placing over a cell twice
    /// lists it twice; Remove only deletes the first match.
    /// </summary>
    private static void PlaceRoom(int x, int y, string roomName, string[,] roomMatrix)
    {
        // Set the state of the target position as occupied
        roomMatrix[y, x] = roomName;
        UnoccupiedRoomPositions.Remove(new Vector2I(x, y));
        OccupiedRoomPositions.Add(new Vector2I(x, y));

        GD.Print($"Placed '{roomName}' at ({x}, {y})");
    }

    /// <summary>
    /// A cell is occupied if it appears in OccupiedRoomPositions, whatever the matrix passed around
    /// says, so cells from earlier passes still count as taken.
    /// </summary>
    private static bool IsValidRoomPosition(int x, int y)
    {
        // Check if the target position is within bounds and not occupied
        bool isWithinBounds = x >= 0 && x < CurrentPlanetSettings.RoomsWide && y >= 0 && y < CurrentPlanetSettings.RoomsTall;
        bool isNotOccupied = !IsRoomOccupied(x, y);
        return isWithinBounds && isNotOccupied;
    }

    private static bool IsRoomOccupied(int x, int y)
    {
        // Check if the target position is occupied
        return OccupiedRoomPositions.Contains(new Vector2I(x, y));
    }


    // DecideExpansionRoomIdentity: either returns a predefined room name, or a name based on the available templates
    private static string DecideExpansionRoomIdentity(ProcGenExpansionSettings settings, int x, int y)
    {
        // If the RoomSettings has specific rooms, pick one at random
        if (settings.SpecificRooms != null && settings.SpecificRooms.Count > 0)
        {
            int randomIndex = GD.RandRange(0, settings.SpecificRooms.Count - 1);
            return settings.SpecificRooms[randomIndex];
        }

        // Otherwise, check if there are any required tags
        if (settings.RequiredTags == null || settings.RequiredTags.Count == 0)
        {
            // No rooms can be named here, return null
            return null;
        }
        // If there are required tags, search ProcGenRooms.Data for room templates that match

        // First, gather the eligible templates:
        var eligibleTemplates = new List<ProcGenRoom>();
        foreach (ProcGenRoom room in ProcGenRooms.Data.Values)
        {
            // Check if the room's tags contain all required tags
            if (room.Tags != null && room.Tags.Count > 0)
            {
                bool containsAllTags = true;
                foreach (var tag in settings.RequiredTags)
                {
                    if (!room.Tags.Contains(tag))
                    {
                        containsAllTags = false;
                        break;
                    }
                }

                // If the room contains all required tags, add it to the list of eligible templates
                if (containsAllTags)
                {
                    eligibleTemplates.Add(room);
                }
            }
        }

        // Then, remove rooms that can't fit into this space,
        // based on the room's MinX/MaxX/MinY/MaxY constraints
        eligibleTemplates.RemoveAll(room =>
        {
            // A bound limits placement only when both ends are given. A room with only MinX set is
            // allowed in every column.
            if (room.MinX.HasValue && room.MaxX.HasValue)
            {
                return x < room.MinX.Value || x > room.MaxX.Value;
            }

            return false;
        });
        eligibleTemplates.RemoveAll(room =>
        {
            if (room.MinY.HasValue && room.MaxY.HasValue)
            {
                return y < room.MinY.Value || y > room.MaxY.Value;
            }

            return false;
        });


        // Finally, pick an eligible random template, if any exist
        if (eligibleTemplates.Count > 0)
        {
            int randomIndex = GD.RandRange(0, eligibleTemplates.Count - 1);
            return eligibleTemplates[randomIndex].Name;
        }

        return null;
    }

    /// <summary>
    /// Depth-first: each neighbour that gets placed resolves its own rules before this room's next
    /// side is tried, so the order Up, Down, Left, Right decides who wins a shared cell. The
    /// recursion stops because each placed cell becomes occupied.
    /// </summary>
    private static void ResolveAdjacencyRules(int x, int y, string[,] roomMatrix)
    {
        // Get the room's name at ths position
        string roomName = roomMatrix[y, x];
        if (string.IsNullOrEmpty(roomName))
        {
            GD.PrintErr($"No room found at ({x}, {y}), cannot resolve adjacency rules.");
            return;
        }

        // Get the room's data
        ProcGenRoom room = ProcGenRooms.Data[roomName];
        if (room == null)
        {
            GD.PrintErr($"No room found with name '{roomName}', cannot resolve adjacency rules.");
            return;
        }

        // Check adjacency for each direction
        if (room.Up != null)
        {
            int nextY = y - 1;
            // Check if pos is valid and not occupied
            if (IsValidRoomPosition(x, nextY))
            {
                string roomNameToSpawn = DecideExpansionRoomIdentity(room.Up, x, nextY);
                if (roomNameToSpawn != null)
                {
                    // Place the new room at the adjacent position
                    PlaceRoom(x, nextY, roomNameToSpawn, roomMatrix);

                    // Recursively resolve adjacency rules for the newly placed room
                    ResolveAdjacencyRules(x, nextY, roomMatrix);
                }
            }
        }
        if (room.Down != null)
        {
            int nextY = y + 1;
            // Check if pos is valid and not occupied
            if (IsValidRoomPosition(x, nextY))
            {
                string roomNameToSpawn = DecideExpansionRoomIdentity(room.Down, x, nextY);
                if (roomNameToSpawn != null)
                {
                    // Place the new room at the adjacent position
                    PlaceRoom(x, nextY, roomNameToSpawn, roomMatrix);

                    // Recursively resolve adjacency rules for the newly placed room
                    ResolveAdjacencyRules(x, nextY, roomMatrix);
                }
            }
        }
        if (room.Left != null)
        {
            int nextX = x - 1;
            // Check if pos is valid and not occupied
            if (IsValidRoomPosition(nextX, y))
            {
                string roomNameToSpawn = DecideExpansionRoomIdentity(room.Left, nextX, y);
                if (roomNameToSpawn != null)
                {
                    // Place the new room at the adjacent position
                    PlaceRoom(nextX, y, roomNameToSpawn, roomMatrix);

                    // Recursively resolve adjacency rules for the newly placed room
                    ResolveAdjacencyRules(nextX, y, roomMatrix);
                }
            }
        }
        if (room.Right != null)
        {
            int nextX = x + 1;
            // Check if pos is valid and not occupied
            if (IsValidRoomPosition(nextX, y))
            {
                string roomNameToSpawn = DecideExpansionRoomIdentity(room.Right, nextX, y);
                if (roomNameToSpawn != null)
                {
                    // Place the new room at the adjacent position
                    PlaceRoom(nextX, y, roomNameToSpawn, roomMatrix);

                    // Recursively resolve adjacency rules for the newly placed room
                    ResolveAdjacencyRules(nextX, y, roomMatrix);
                }
            }
        }
    }

    /// <summary>
    /// Stores the first and last row of each strata tag. If a tag appears in rows 3 to 5 and again
    /// at row 9, the stored range is (3, 9), which includes the rows between.
    /// </summary>
    private static void CompileDepthRangesForStrataTags()
    {
        StrataTagToDepthRange = new Dictionary<string, Vector2I>();
        for (int y = 0; y < CurrentPlanetSettings.RoomsTall; y++)
        {
            var strataTag = CurrentPlanetSettings.GetStrataTagForDepth(y);

            if (strataTag != null)
            {
                if (!StrataTagToDepthRange.ContainsKey(strataTag))
                {
                    StrataTagToDepthRange[strataTag] = new Vector2I(y, y);
                }
                else
                {
                    var range = StrataTagToDepthRange[strataTag];
                    range.Y = y; // Update the end of the range
                    StrataTagToDepthRange[strataTag] = range;
                }
            }
        }
    }

    /// <summary>
    /// Strata tags are registered first, even with no rooms, so lookups for them succeed and return
    /// an empty list. Rooms carrying a duplicated tag are added twice under that tag.
    /// </summary>
    private static void PopulateTags()
    {
        // Initialize the tags dictionary
        ProcGenRoomsByTag = new Dictionary<string, List<ProcGenRoom>>();

        // FIRST, initialize all the strata tags, so even if no rooms have them, they're still there
        foreach (string tag in CurrentPlanetSettings.DefaultStrataRoomTags.Values)
        {
            if (!ProcGenRoomsByTag.ContainsKey(tag))
            {
                ProcGenRoomsByTag[tag] = new List<ProcGenRoom>();
            }
        }

        // Go through each room and its tags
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
}
