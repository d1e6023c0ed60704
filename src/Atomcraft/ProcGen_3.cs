/*
 * Builds a planet as a grid of named rooms, turns that grid into tile maps, and can also
 * regenerate single strata into a running simulation. Init must run first: it creates the 32 × 32
 * planet settings and the tag-to-rooms index that every lookup uses. GenerateWorldAsync seeds the
 * global GD random state and picks NPC columns. CreateRoomMatrix then fills the grid stratum by
 * stratum: start and surface, caves by adjacency walks, city from prebuilt pieces, a Biome 3
 * tech-base path, dark filler, lava caves, lava and space. GenerateWorldAsync then stamps each
 * named room into the material and heat arrays. PlaceRoom keeps the shared occupancy lists in step
 * with the matrix, and the cave and adjacency expansions read those lists.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Atomcraft
{
    /// <summary>
    /// Init must run before any member that reads CurrentPlanetSettings or ProcGenRoomsByTag,
    /// including the two spawn-position properties and every generator; until then both are null.
    /// </summary>
    public static class ProcGen_3
    {
        /// <summary>
        /// Each room covers a 192 × 192 block of map cells; with 32 rooms per side the tile arrays
        /// are 6144 cells wide and tall.
        /// </summary>
        public const int ROOM_WIDTH = 192;
        public const int ROOM_HEIGHT = 192;
        public const int HALF_WIDTH = 96;
        public const int HALF_HEIGHT = 96;
        /// <summary>
        /// QUARTER_HEIGHT (48) is the extra downward offset added to the spaceship position in
        /// GenerateWorldAsync.
        /// </summary>
        public const int QUARTER_WIDTH = 48; // 192 / 4
        public const int QUARTER_HEIGHT = 48; // 192 / 4

        public const int EIGHTH_WIDTH = 24; // 192 / 8
        public const int EIGHTH_HEIGHT = 24; // 192 / 8

        /// <summary>
        /// Biome 3 spans rows DARK_HI_LEVEL to DARK_LO_LEVEL (17, 18, 19); this is also the second
        /// dimension of the Biome 3 tag matrix.
        /// </summary>
        private const int BIOME_3_HEIGHT_IN_ROOMS = 3; // The height of the Biome 3 strata in rooms

        /// <summary>
        /// Left edge of room column 1: 1 × 192 = 192. These two properties use plain map-cell
        /// units, with no ×8 factor like the TOP_OF values below.
        /// </summary>
        public static float FarthestLeftSpawnPositionInGlobalPosition
        {
            get { return ROOM_WIDTH; }
        }
        /// <summary>
        /// Left edge of the last room column: (32 − 1) × 192 = 5952 with the default settings. It
        /// reads CurrentPlanetSettings, so Init has to have run first.
        /// </summary>
        public static float FarthestRightSpawnPositionInGlobalPosition
        {
            get { return (CurrentPlanetSettings.RoomsWide - 1) * ROOM_WIDTH; }
        }


        /// <summary>
        /// Each TOP_OF value is a room row times 192 cells times 8; for example the atmosphere top
        /// is 10 × 192 × 8 = 15360 and the surface top is 12 × 192 × 8 = 18432. The operands are
        /// compile-time constants, so declaring these fields above the constants does not matter.
        /// </summary>
        public static float TOP_OF_ATMOSPHERE_IN_GLOBALPOSITION = ATMOSPHERE_HI_LEVEL * ROOM_HEIGHT * 8f;
        public static float TOP_OF_SURFACE_IN_GLOBALPOSITION = SURFACE_LEVEL * ROOM_HEIGHT * 8f;
        /// <summary>
        /// The caves top sits 8 cells below the row boundary before scaling: (13 × 192 + 8) × 8 =
        /// 20032 rather than 19968.
        /// </summary>
        public static float TOP_OF_CAVES_IN_GLOBALPOSITION = (CAVES_HI_LEVEL * ROOM_HEIGHT + 8) * 8f;
        public static float TOP_OF_CITY_IN_GLOBALPOSITION = CITY_HI_LEVEL * ROOM_HEIGHT * 8f;
        public static float TOP_OF_DARK_IN_GLOBALPOSITION = DARK_HI_LEVEL * ROOM_HEIGHT * 8f;
        public static float TOP_OF_LAVA_IN_GLOBALPOSITION = LAVA_HI_LEVEL * ROOM_HEIGHT * 8f;
        /// <summary>
        /// Row 32 is one past the last grid row (31), so this is the bottom edge of the world: 32 ×
        /// 192 × 8 = 49152.
        /// </summary>
        public static float BOTTOM_OF_WORLD_IN_GLOBALPOSITION = BOTTOM_OF_WORLD * ROOM_HEIGHT * 8f; // Bottom of World


        /// <summary>
        /// Row indices into the first dimension of the room matrix, with row 0 at the top.
        /// CreateRoomMatrix writes rows 8–9 (space), 12 (surface), 13–14 (caves), 15–16 (city),
        /// 17–19 (Biome 3) and 20 onward (lava caves and lava); rows 0–7, 10 and 11 stay null.
        /// </summary>
        public const int SPACE_HI_LEVEL = 8; // 8
        public const int SPACE_LO_LEVEL = 9; // 9
        public const int ATMOSPHERE_HI_LEVEL = 10; // 10
        public const int SURFACE_LEVEL = 12; // 12
        public const int CAVES_HI_LEVEL = 13; // 13
        public const int CAVES_LO_LEVEL = 14; // 14
        public const int CITY_HI_LEVEL = 15; // 15
        public const int CITY_LO_LEVEL = 16; // 16
        public const int DARK_HI_LEVEL = 17; // 17
        public const int DARK_MID_LEVEL = 18; // 18
        public const int DARK_LO_LEVEL = 19; // 19
        public const int LAVA_HI_LEVEL = 20; // 20
        /// <summary>
        /// Row 23 is filled by the Y4 lava pass. Rows 20–22 are written with literal indices in the
        /// lava passes, and row 24 is where lava_room filling starts.
        /// </summary>
        public const int LAVA_LO_LEVEL = 23; // 23
        public const int MAGMA_LEVEL = 24; // 24
        public const int BOTTOM_OF_WORLD = 32; // 32, the bottom of the world

        /// <summary>
        /// Init uses this one value for both RoomsWide and RoomsTall, so the room grid is square,
        /// 32 × 32.
        /// </summary>
        public const int ROOMS_WIDE = 32;
        public const int QUARTER_OF_ROOMS_WIDE = 8; // 32 / 4
        public const int THREE_QUARTERS_OF_ROOMS_WIDE = 24; // 32 * 3 / 4
        public const int THREE_EIGHTS_OF_ROOMS_WIDE = 12; // 8 * 1.5
        public const int FIVE_EIGHTS_OF_ROOMS_WIDE = 20; // 8 * 2.5

        /// <summary>
        /// These two lists mirror the room matrix: PlaceRoom removes a position from the unoccupied
        /// list and appends it to the occupied one. They are static, so they outlive a single
        /// generation; CreateRoomMatrix resets both, while the runtime generators keep adding to
        /// whatever they already hold.
        /// </summary>
        static List<Vector2I> UnoccupiedRoomPositions = new List<Vector2I>();
        static List<Vector2I> OccupiedRoomPositions = new List<Vector2I>();

        /// <summary>
        /// Set by GenerateWorldAsync from the start room and saved into
        /// SaveData_Map.SpaceshipPosition.
        /// </summary>
        private static Vector2I SpaceshipWorldCoords;

        /// <summary>
        /// Integer division snaps a map cell to its room. For (400, 2500) the room is (2, 13), so
        /// the rectangle starts at (384, 2496) with size 192 × 192.
        /// </summary>
        public static RectInt GetExtentsOfRoomContainingCoords(Vector2I worldCoords)
        {
            int roomX = worldCoords.X / ROOM_WIDTH;
            int roomY = worldCoords.Y / ROOM_HEIGHT;
            return new RectInt(roomX * ROOM_WIDTH, roomY * ROOM_HEIGHT, ROOM_WIDTH, ROOM_HEIGHT);
        }

        /// <summary>
        /// Assigned only in Init; every grid size the generators use comes from here.
        /// </summary>
        public static ProcGenPlanetSettings CurrentPlanetSettings { get; private set; }
        /// <summary>
        /// Built by PopulateTags and read by GetRoomNamesWithTag; a room appears once under each of
        /// its tags.
        /// </summary>
        public static Dictionary<string, List<ProcGenRoom>> ProcGenRoomsByTag { get; private set; }
        /// <summary>
        /// PopulateTags and CompileDepthRangesForStrataTags both read CurrentPlanetSettings, so the
        /// settings object is assigned first. Calling Init again rebuilds the tag index from the
        /// current ProcGenRooms.Data.
        /// </summary>
        public static void Init()
        {
            // A square 32 × 32 grid with an empty strata-tag map and no required rooms, so
            // PopulateTags seeds no strata lists.
            CurrentPlanetSettings = new ProcGenPlanetSettings
            {
                RoomsTall = ROOMS_WIDE,
                RoomsWide = ROOMS_WIDE,
                DefaultStrataRoomTags = new Dictionary<int, string>(),
                RequiredRooms = new List<string>()
            };

            PopulateTags();

            CompileDepthRangesForStrataTags();
        }
        /// <summary>
        /// Returns the map-cell coordinates of a room's center, not scaled by 8. For room (10, 12):
        /// (10 × 192 + 96, 12 × 192 + 96) = (2016, 2400).
        /// </summary>
        private static Vector2I GetCoordsInCenterOfRoom(int roomX, int roomY)
        {
            return new Vector2I((int)((roomX * ROOM_WIDTH) + (ROOM_WIDTH / 2)), (int)((roomY * ROOM_HEIGHT) + (ROOM_HEIGHT / 2)));
        }
        /// <summary>
        /// Runs the whole world build and returns its parts together: the map save data, the
        /// material and heat arrays, the artifact positions and the NPC states. It awaits the scene
        /// tree's process frame at intervals while stamping rooms, so Game.Instance and
        /// LoadingScreen.Instance must exist while it runs.
        /// </summary>
        public static async Task<(SaveData_Map, short[], short[], Dictionary<string, Vector2I?>, List<SaveData_NPCState>)> GenerateWorldAsync(int seed)
        {
            // Every draw below comes from the global GD random state, seeded here so that the same
            // seed (the world's name) gives the same planet.
            GD.Seed((ulong)seed);
            // GD.RandRange with int bounds includes both ends. Surface NPC columns therefore fall
            // in 8–12 and 20–24, and the others in 8–24, away from the sea columns 0 and 31. The
            // draws happen in this fixed order; adding, removing or reordering any draw before
            // CreateRoomMatrix changes every world produced from a given seed.
            ProcgenRoomMatrixSettings settings = new()
            {
                NpcSurfaceLeftX = GD.RandRange(8, 12),
                NpcSurfaceRightX = GD.RandRange(20, 24),

                NpcCaveHiX = GD.RandRange(8, 24),
                NpcCaveLoX = GD.RandRange(8, 24),

                NpcCityHiX = GD.RandRange(8, 24),
                NpcCityLoX = GD.RandRange(8, 24),

                NpcLabsHiX = GD.RandRange(8, 24), // Biome 3 X values are adjusted again in the RoomMatrix gen
                NpcLabsLoX = GD.RandRange(8, 24),
            };

            // The index of each name is the index of its state in NPCStates; CreateRoomMatrix
            // later rewrites entries 6 and 7 by position.
            List<string> npcNames = new()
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

            // fill the NPC states
            List<SaveData_NPCState> NPCStates = new()
            {
                new SaveData_NPCState
                {
                    // Surface NPCs are offset from their room center: with NpcSurfaceLeftX = 10
                    // the first NPC lands at (2016 + 70, 2400 + 32) = (2086, 2432). Entries 6 and
                    // 7 get provisional positions here that CreateRoomMatrix replaces once Biome 3
                    // is laid out, so the list order must not change.
                    NPCTypeName = npcNames[0],
                    TilePosition = GetCoordsInCenterOfRoom(settings.NpcSurfaceLeftX, SURFACE_LEVEL) + new Vector2I(70, 32),
                    ItemsBought = 0,
                    LastTimeTheyWereSoldAnItem = -300f,
                    IsShipRepaired = false

                },
                new SaveData_NPCState
                {
                    NPCTypeName = npcNames[1],
                    TilePosition = GetCoordsInCenterOfRoom(settings.NpcSurfaceRightX, SURFACE_LEVEL) + new Vector2I(-64, 32),
                    ItemsBought = 0,
                    LastTimeTheyWereSoldAnItem = -300f,
                    IsShipRepaired = false
                },
                new SaveData_NPCState
                {
                    NPCTypeName = npcNames[2],
                    TilePosition = GetCoordsInCenterOfRoom(settings.NpcCaveHiX, CAVES_HI_LEVEL),
                    ItemsBought = 0,
                    LastTimeTheyWereSoldAnItem = -300f,
                    IsShipRepaired = false
                },
                new SaveData_NPCState
                {
                    NPCTypeName = npcNames[3],
                    TilePosition = GetCoordsInCenterOfRoom(settings.NpcCaveLoX, CAVES_LO_LEVEL), // Lo here means the room is lo, it's not referring to tile Y
                    ItemsBought = 0,
                    LastTimeTheyWereSoldAnItem = -300f,
                    IsShipRepaired = false
                },
                new SaveData_NPCState
                {
                    NPCTypeName = npcNames[4],
                    TilePosition = GetCoordsInCenterOfRoom(settings.NpcCityHiX, CITY_HI_LEVEL),
                    ItemsBought = 0,
                    LastTimeTheyWereSoldAnItem = -300f,
                    IsShipRepaired = false
                },
                new SaveData_NPCState
                {
                    NPCTypeName = npcNames[5],
                    TilePosition = GetCoordsInCenterOfRoom(settings.NpcCityLoX, CITY_LO_LEVEL),
                    ItemsBought = 0,
                    LastTimeTheyWereSoldAnItem = -300f,
                    IsShipRepaired = false
                },
                new SaveData_NPCState
                {
                    NPCTypeName = npcNames[6],
                    TilePosition = GetCoordsInCenterOfRoom(settings.NpcLabsHiX, DARK_HI_LEVEL),
                    ItemsBought = 0,
                    LastTimeTheyWereSoldAnItem = -300f,
                    IsShipRepaired = false
                },
                new SaveData_NPCState
                {
                    NPCTypeName = npcNames[7],
                    TilePosition = GetCoordsInCenterOfRoom(settings.NpcLabsLoX, DARK_MID_LEVEL),
                    ItemsBought = 0,
                    LastTimeTheyWereSoldAnItem = -300f,
                    IsShipRepaired = false
                },
            };

            // Consumes many further draws from the GD random state and may rewrite NPCStates[6]
            // and [7] in place.
            string[,] roomMatrix = CreateRoomMatrix(settings, NPCStates, seed);

            // Finds the first Start-tagged room in row-major order; CreateRoomMatrix puts it at
            // (16, 12). If no Start room was placed the result is (-1, -1).
            Godot.Vector2I generatedStartRoomCoords = GetCoordsOfStartRoom(roomMatrix);
            GD.Print($"Start room coords: {generatedStartRoomCoords}");

            // Takes the center of the start room plus 48 cells down, then scales by 8. For (16,
            // 12): X = (16 × 192 + 96) × 8 = 25344 and Y = (12 × 192 + 96 + 48) × 8 = 19584. With
            // (-1, -1) the X becomes (−192 + 96) × 8 = −768.
            SpaceshipWorldCoords = new Vector2I((int)((generatedStartRoomCoords.X * ROOM_WIDTH + ROOM_WIDTH / 2) * 8f),
                                                (int)((generatedStartRoomCoords.Y * ROOM_HEIGHT + ROOM_HEIGHT / 2 + QUARTER_HEIGHT) * 8f)); // +QUARTER_HEIGHT for the ship base height

            SaveData_Map saveDataMap = new()
            {
                RoomMatrix = roomMatrix,
                SpaceshipPosition = SpaceshipWorldCoords
            };

            // Convert to world tiles
            int worldSizeX = CurrentPlanetSettings.RoomsWide * ProcGen_3.ROOM_WIDTH;
            // 6144 × 6144 = 37,748,736 entries per array; both arrays share this size and the row
            // width passed to Apply.
            int worldSizeY = CurrentPlanetSettings.RoomsTall * ProcGen_3.ROOM_HEIGHT;
            short[] materialTypeIdMap = new short[worldSizeX * worldSizeY];
            short[] heatMap = new short[worldSizeX * worldSizeY];

            GD.Print("Generating world...");

            GD.Print("Filling materialTypeIdMap with -1...");
            // Cells that no placed room writes keep -1; heatMap stays at its default 0.
            for (int i = 0; i < materialTypeIdMap.Length; i++)
            {
                materialTypeIdMap[i] = -1;
            }


            // Null cells are skipped, which includes rows 0–7, 10 and 11 and any city cells left
            // unfilled.
            for (int y = 0; y < CurrentPlanetSettings.RoomsTall; y++)
            {
                for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
                {
                    string roomName = roomMatrix[y, x];

                    if (!string.IsNullOrEmpty(roomName))
                    {
                        // The name must be a key in ProcGenRooms.Data, since the indexer is used
                        // here.
                        ProcGenRoom room = ProcGenRooms.Data[roomName];
                        if (room == null)
                        {
                            GD.PrintErr($"No room found with name '{roomName}', skipping.");
                            continue;
                        }
                        GD.Print($"Placing room '{room.Name}' at ({x}, {y})");
                        RectInt destinationExtents = new RectInt(x * ROOM_WIDTH, y * ROOM_HEIGHT, ROOM_WIDTH, ROOM_HEIGHT);
                        // The world width 6144 is passed so Apply can address rows of the flat
                        // arrays. destinationExtents is the room's 192 × 192 block; room (3, 13),
                        // for example, covers cells 576–767 in X and 2496–2687 in Y.
                        room.Apply(materialTypeIdMap, heatMap, CurrentPlanetSettings.RoomsWide * ProcGen_3.ROOM_WIDTH, destinationExtents);


                        // Track progress
                        int currentRoom = y * CurrentPlanetSettings.RoomsWide + x + 1;
                        // Progress counts grid positions, not placed rooms, so it jumps over empty
                        // rows. For x = 5 and y = 12: currentRoom = 12 × 32 + 5 + 1 = 390, and
                        // progress = 390 / 1024 ≈ 0.38.
                        int totalRooms = CurrentPlanetSettings.RoomsWide * CurrentPlanetSettings.RoomsTall;
                        float progress = (float)currentRoom / totalRooms;

                        // Update loading screen
                        LoadingScreen.Instance.SetProgress(progress);

                        // Yield control back to main thread periodically
                        if (currentRoom % ProcGen_3.CITY_HI_LEVEL == 0)
                        {
                            // Runs only when the position index is a multiple of 15
                            // (CITY_HI_LEVEL's value used as a count) and that cell held a room.
                            // Waiting one process frame lets the loading screen redraw. Positions
                            // 390 and 405, for example, qualify when occupied.
                            await Game.Instance.GetTree().ToSignal(Game.Instance.GetTree(), SceneTree.SignalName.ProcessFrame);
                        }
                    }
                }
            }

            // PickArtifactLocations draws from the GD state after all room generation, so the
            // artifact X values depend on every earlier draw.
            return (saveDataMap, materialTypeIdMap, heatMap, PickArtifactLocations(saveDataMap), NPCStates);
        }

        /// <summary>
        /// Draws three X positions in a fixed order; the Y values are fixed constants, and the
        /// dictionary keys name the artifacts.
        /// </summary>
        private static Dictionary<string, Vector2I?> PickArtifactLocations(SaveData_Map saveDataMap)
        {
            GD.Print("Picking artifact locations...");

            Vector2I artifact1Location = new Vector2I(GetRandomXPositionWithinWorldBounds(), 2592);
            Vector2I artifact2Location = new Vector2I(GetRandomXPositionWithinWorldBounds(), 2976);
            Vector2I artifact3Location = new Vector2I(GetRandomXPositionWithinWorldBounds(), 3168);

            Dictionary<string, Vector2I?> artifactLocations = new Dictionary<string, Vector2I?>
            {
                { "Day-Night Disc", artifact1Location },
                { "Musicbox", artifact2Location },
                { "Peace Ring", artifact3Location }
            };

            return artifactLocations;
        }

        /// <summary>
        /// Returns a map-cell X in the inclusive range 0 to 32 × 192 − 1 = 6143.
        /// </summary>
        private static int GetRandomXPositionWithinWorldBounds()
        {
            return GD.RandRange(0, CurrentPlanetSettings.RoomsWide * ROOM_WIDTH - 1);
        }

        /// <summary>
        /// Returns a room column (0–31), not a map-cell X, by redrawing until the value is not in
        /// the exclusion list. At least one column must stay unexcluded or the loop never ends.
        /// Each redraw consumes a GD random draw, so the number of retries shifts all later
        /// results.
        /// </summary>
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
        /// Fills a fresh grid stratum by stratum and returns it. Any stratum step can return early
        /// with an error when its tag has no rooms, which leaves all lower strata null. Caves and
        /// city are filled by scanning for the first empty cell and filling from there, until no
        /// empty cell remains or nothing fits. Biome 3 follows a tag matrix, and the lava and space
        /// rows are filled per column.
        /// </summary>
        public static string[,] CreateRoomMatrix(ProcgenRoomMatrixSettings settings, List<SaveData_NPCState> npcStates, int seed)
        {
            GD.Print("ProcGen_3->CreateRoomMatrix: Creating room matrix...");
            // Indexed [row, column]; a null entry means no room.
            string[,] roomMatrix = new string[CurrentPlanetSettings.RoomsTall, CurrentPlanetSettings.RoomsWide];

            // Initialize available positions as room positions
            UnoccupiedRoomPositions = new List<Vector2I>();

            GD.Print("RoomsTall: " + CurrentPlanetSettings.RoomsTall);
            GD.Print("RoomsWide: " + CurrentPlanetSettings.RoomsWide);

            // The matrix is new, so every one of the 32 × 32 = 1024 positions is added.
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
            // Initialize OccupiedRoomPositions
            OccupiedRoomPositions = new List<Vector2I>();

            GD.Print($"Initialized UnoccupiedRoomPositions with {UnoccupiedRoomPositions.Count} positions.");

            // Pick a room with tag "Start" for the middle of the surface (considering RoomsWide)
            string[] startRooms = GetRoomNamesWithTag("Start");
            GD.Print($"Found {startRooms.Length} rooms with tag 'Start'.");
            // With no Start room the matrix comes back entirely empty, and GetCoordsOfStartRoom
            // later yields (-1, -1).
            if (startRooms.Length == 0)
            {
                GD.PrintErr("No rooms found with tag 'Start', cannot place start room.");
                return roomMatrix;
            }
            string chosenStartRoom = startRooms[GD.RandRange(0, startRooms.Length - 1)];
            GD.Print("Chosen start room: " + chosenStartRoom);
            // 32 / 2 = 16.
            int middleX = CurrentPlanetSettings.RoomsWide / 2; // Calculate middle X position
            int surfaceY = SURFACE_LEVEL; // Surface Y position
            PlaceRoom(middleX, surfaceY, chosenStartRoom, roomMatrix);

            // Pick all rooms with tag "Surface" and create a randomized array
            string[] surfaceRoomTagArray = GetRoomNamesWithTag("Surface");
            if (surfaceRoomTagArray.Length == 0)
            {
                GD.PrintErr("No rooms found with tag 'Surface', cannot place surface rooms.");
                return roomMatrix;
            }
            int npcSurfaceLeftX = settings.NpcSurfaceLeftX;
            int npcSurfaceRightX = settings.NpcSurfaceRightX;
            // These columns (8–12 and 20–24) can never equal the middle column 16 or the sea
            // columns, so nothing here overwrites the start room.
            PlaceRoom(npcSurfaceLeftX, SURFACE_LEVEL, "surface_forge_1", roomMatrix);
            PlaceRoom(npcSurfaceRightX, SURFACE_LEVEL, "surface_farm", roomMatrix);
            // Stops the start room from appearing a second time on the surface if it also carries
            // the Surface tag.
            surfaceRoomTagArray = Array.FindAll(surfaceRoomTagArray, roomName => roomName != chosenStartRoom); // Remove the start room
            // True for columns 2, 6, 10, …, 30: eight tower columns in a 32-wide grid. Only the
            // lava cave passes use it.
            bool isTowerXValue(int value)
            {
                return value % 4 == 2;
            }
            Utils.Scramble(surfaceRoomTagArray);
            int roomCycleXSurface = 0; // Room we're going to be using from the array
            // Iterate over the surface row from Y=12 (SURFACE_Y) and fill all unoccupied cells with the randomized room name
            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                if (x == middleX) continue; // Skip the middle

                if (x == 0)
                {
                    // Place the sea room at the left and right ends
                    PlaceRoom(x, SURFACE_LEVEL, "surface_sea_left", roomMatrix);
                    continue;
                }
                else if (x == CurrentPlanetSettings.RoomsWide - 1)
                {
                    PlaceRoom(x, SURFACE_LEVEL, "surface_sea_right", roomMatrix);
                    continue;
                }

                // Each name is used once per shuffle. With 10 surface names, cells 1–10 use the
                // first order and cells 11–20 a fresh order, so neighbours may repeat across the
                // boundary.
                if (roomCycleXSurface >= surfaceRoomTagArray.Length)
                {
                    // Reset the room cycle if we've reached the end of the array, and reshuffle
                    roomCycleXSurface = 0;
                    Utils.Scramble(surfaceRoomTagArray);
                }

                string chosenSurfaceRoom = surfaceRoomTagArray[roomCycleXSurface];

                // Hits the forge and farm columns. Continuing before roomCycleXSurface++ keeps the
                // selected name for the next free column.
                if (roomMatrix[SURFACE_LEVEL, x] != null)
                // Room already placed in that position, skip that position
                {
                    GD.Print($"Room already placed at ({x}, {SURFACE_LEVEL}), cannot place surface room '{chosenSurfaceRoom}' there.");
                    continue;
                }

                PlaceRoom(x, SURFACE_LEVEL, chosenSurfaceRoom, roomMatrix);

                roomCycleXSurface++;

            }

            GD.Print("Placed all surface rooms.");


            // Pick all rooms with tag "Caves" and create a randomized array
            string[] caveRoomTagArray = GetRoomNamesWithTag("Caves");
            if (caveRoomTagArray.Length == 0)
            {
                GD.PrintErr("No rooms found with tag 'Caves', cannot place cave rooms.");
                return roomMatrix;
            }
            GD.Print($"Found {caveRoomTagArray.Length} rooms with tag 'Caves': {string.Join(", ", caveRoomTagArray)}");

            // place cave hi NPC
            int npcCaveHiX = settings.NpcCaveHiX;
            // The NPC rooms are placed before the adjacency walk, so later candidates must match
            // whatever openings these rooms declare.
            PlaceRoom(npcCaveHiX, CAVES_HI_LEVEL /*13*/, "caves_pocket_hi_npc", roomMatrix);
            // place cave lo NPC
            int npcCaveLoX = settings.NpcCaveLoX;
            PlaceRoom(npcCaveLoX, CAVES_LO_LEVEL /*14*/, "caves_pocket_lo_npc", roomMatrix);
            // place ruby
            int caveHiRubyX = GetXPositionWithinWorldBounds(npcCaveHiX, npcCaveLoX);
            PlaceRoom(caveHiRubyX, CAVES_HI_LEVEL /*13*/, "caves_pocket_hi_ruby", roomMatrix);
            GD.Print($"Placed ruby room at ({caveHiRubyX}, {CAVES_HI_LEVEL})");
            // place cobalt
            int caveLoCobaltX = GetXPositionWithinWorldBounds(npcCaveHiX, npcCaveLoX, caveHiRubyX);
            PlaceRoom(caveLoCobaltX, CAVES_LO_LEVEL /*14*/, "caves_pocket_lo_cobalt", roomMatrix);
            GD.Print($"Placed cobalt room at ({caveLoCobaltX}, {CAVES_LO_LEVEL})");

            Vector2I? randomUnfilledCaveRoom;
            // Each pass takes the first empty cell, scanning row 13 and then row 14 left to right,
            // and fills it with a fitting room or EMPTY_ROOM; ExpandCaveRoom may fill more. Every
            // pass that reaches PlaceRoom fills the scanned cell, so the loop ends after at most
            // 64 such passes.
            do
            {
                // Find a random unfilled cave room
                randomUnfilledCaveRoom = FindRandomUnfilledRoomInStrata(roomMatrix, CAVES_HI_LEVEL /*13*/, CAVES_LO_LEVEL /*14*/);
                if (randomUnfilledCaveRoom != null)
                {
                    if (randomUnfilledCaveRoom.Value.Y < 13 || randomUnfilledCaveRoom.Value.Y > 14)
                    {
                        GD.PrintErr($"Selected room is out of caves strata bounds {randomUnfilledCaveRoom.Value}, discarding.");
                        randomUnfilledCaveRoom = null;
                    }
                }

                if (randomUnfilledCaveRoom == null)
                {
                    GD.PrintErr("No unfilled rooms found in the caves strata.");
                    return roomMatrix;
                }

                GD.Print($"Random unfilled cave room found at {randomUnfilledCaveRoom.Value}");

                // Decide what room to put there, given its known adjacencies (or lack thereof).
                int targetX = randomUnfilledCaveRoom.Value.X;
                int targetY = randomUnfilledCaveRoom.Value.Y;
                // Candidates are constrained by all four neighbours already in the matrix,
                // including the surface row above row 13 and any cave rooms placed earlier.
                List<ProcGenRoom> validRoomsForThisLocation = FindValidCaveRoomsForTargetPosition(targetX, targetY, caveRoomTagArray, roomMatrix);
                GD.Print($"Found {validRoomsForThisLocation.Count} candidate cave rooms for position ({targetX}, {targetY}). {string.Join(", ", validRoomsForThisLocation.Select(r => r.Name))}");
                // If no candidate fits, the name becomes null, and the cell is filled with
                // EMPTY_ROOM so the next pass moves on to another cell.
                string chosenCaveStartRoom = Utils.Random(validRoomsForThisLocation)?.Name;
                GD.Print($"Chosen cave start room: {chosenCaveStartRoom} at ({targetX}, {targetY})");
                if (chosenCaveStartRoom == null)
                {
                    GD.PrintErr($"No fitting cave room for ({targetX}, {targetY}), placing '{EMPTY_ROOM}'.");
                    PlaceRoom(targetX, targetY, EMPTY_ROOM, roomMatrix);
                    continue;
                }

                if (roomMatrix[targetY, targetX] != null)
                // Room already placed in that position, skip that position
                {
                    GD.Print($"Room already placed at ({targetX}, {targetY}), cannot place cave room '{chosenCaveStartRoom}' there.");
                    continue;
                }

                // After placing, ExpandCaveRoom follows each opening of this room and keeps
                // placing connected rooms depth-first.
                PlaceRoom(targetX, targetY, chosenCaveStartRoom, roomMatrix); // This is a room we placed dynamically, so no adjacency rules

                // Random walk to connect these up
                ExpandCaveRoom(chosenCaveStartRoom, targetX, targetY, caveRoomTagArray, roomMatrix);

                // Find a new random unfilled cave room with which to start a new random walk, which we'll do until there are no unfilled cave rooms left
                randomUnfilledCaveRoom = FindRandomUnfilledRoomInStrata(roomMatrix, CAVES_HI_LEVEL /*13*/, CAVES_LO_LEVEL /*14*/);
            }
            while (randomUnfilledCaveRoom != null);

            GD.Print("Placed all cave rooms.");


            // Pick all rooms with tag "City" and create a randomized array

            string[] cityRoomTagArray = GetRoomNamesWithTag("City");

            // Returning here leaves the city, Biome 3, lava and space rows null.
            if (cityRoomTagArray.Length == 0)
            {
                GD.PrintErr("No rooms found with tag 'City', cannot place city rooms.");
                return roomMatrix;
            }

            // place city hi NPC rooms
            int npcCityHiX = settings.NpcCityHiX;
            // The NPC pocket rooms take their cells first; city pieces need empty cells for their
            // rooms, so no piece covers them.
            PlaceRoom(npcCityHiX, CITY_HI_LEVEL /*15*/, "city_pocket_hi_npc", roomMatrix);
            // place city lo NPC rooms
            int npcCityLoX = settings.NpcCityLoX;
            PlaceRoom(npcCityLoX, CITY_LO_LEVEL /*16*/, "city_pocket_lo_npc", roomMatrix);

            // Pieces are prebuilt clusters of city rooms with fixed relative positions; each
            // City-tagged name joins at most one piece.
            List<CityProcgenPiece> cityProcgenPieceArray = new();
            List<string> cityRoomNamesRemaining = cityRoomTagArray.ToList();
            // Each pass removes at least the chosen start name, so the loop ends after at most as
            // many passes as there are City names.
            while (cityRoomNamesRemaining.Count > 0) // Each iteration is 1 new piece of city
            {
                // Pick a random city room to start with
                List<(Vector2I, ProcGenRoom)> roomsInThisPiece = new List<(Vector2I, ProcGenRoom)>();
                string randomCityRoom = Utils.Random(cityRoomNamesRemaining);
                cityRoomNamesRemaining = cityRoomNamesRemaining.Where(r => r != randomCityRoom).ToList(); // Remove the room we just picked
                ProcGenRoom randomCityProcGenRoom = ProcGenRooms.Data[randomCityRoom];
                if (randomCityProcGenRoom == null)
                {
                    GD.PrintErr("No room found with name '" + randomCityRoom + "', skipping.");
                    continue;
                }
                Vector2I randomCityRoomOffset = new Vector2I(0, 0); // Start at 0,0 for the first room
                roomsInThisPiece.Add((randomCityRoomOffset, randomCityProcGenRoom));

                // Rooms without specific neighbour requirements become single-cell pieces.
                if (randomCityProcGenRoom.RequiresAnySpecificAdjacentRooms)
                {
                    GD.Print("Expanding city room piece starting with '" + randomCityProcGenRoom.Name + "'...");
                    // Expand the city room to the left, right, up, and down
                    ExpandCityRoom(randomCityRoomOffset, randomCityProcGenRoom, roomsInThisPiece, ref cityRoomNamesRemaining);

                }

                GD.Print($"Finished expanding city room piece with {roomsInThisPiece.Count} rooms, and following offsets: {string.Join(", ", roomsInThisPiece.Select(r => $"({r.Item1.X},{r.Item1.Y}:'{r.Item2.Name}')"))}");
                // Determine the min/max X and Y offsets
                int minOffsetX = roomsInThisPiece.Min(r => r.Item1.X);
                int maxOffsetX = roomsInThisPiece.Max(r => r.Item1.X);
                int minOffsetY = roomsInThisPiece.Min(r => r.Item1.Y);
                int maxOffsetY = roomsInThisPiece.Max(r => r.Item1.Y);

                // Calculate width and height of this piece
                int pieceWidth = maxOffsetX - minOffsetX + 1;
                int pieceHeight = maxOffsetY - minOffsetY + 1;
                // Create a new CityProcgenPiece and pop these rooms into it, with all the room offsets shifted so the piece starts at 0,0
                CityProcgenPiece cityProcgenPiece = new CityProcgenPiece(pieceWidth, pieceHeight);
                foreach (var room in roomsInThisPiece)
                {
                    Vector2I offset = room.Item1;
                    ProcGenRoom roomData = room.Item2;
                    int shiftedOffsetX = offset.X - minOffsetX;
                    int shiftedOffsetY = offset.Y - minOffsetY;
                    cityProcgenPiece.AddRoom(roomData, shiftedOffsetX, shiftedOffsetY);
                }
                cityProcgenPieceArray.Add(cityProcgenPiece);

                GD.Print($"Created CityProcgenPiece {cityProcgenPiece}");
            }
            Vector2I? randomUnfilledCityRoom;
            // Uses the same first-empty-cell scan as the caves, over rows 15 and 16. Each
            // candidate piece is tried with its top-left cell on the found cell.
            do
            {
                // Find a random unfilled city room
                randomUnfilledCityRoom = FindRandomUnfilledRoomInStrata(roomMatrix, CITY_HI_LEVEL /*15*/, CITY_LO_LEVEL /*16*/);
                if (randomUnfilledCityRoom != null)
                {
                    if (randomUnfilledCityRoom.Value.Y < CITY_HI_LEVEL || randomUnfilledCityRoom.Value.Y > CITY_LO_LEVEL)
                    {
                        GD.PrintErr($"Selected room is out of city strata bounds {randomUnfilledCityRoom.Value}, discarding.");
                        randomUnfilledCityRoom = null;
                    }
                }
                if (randomUnfilledCityRoom == null)
                {
                    GD.PrintErr("No unfilled rooms found in the city strata.");
                    return roomMatrix;
                }

                GD.Print($"Random unfilled city room found at {randomUnfilledCityRoom.Value}");
                int targetXForCity = randomUnfilledCityRoom.Value.X;
                int targetYForCity = randomUnfilledCityRoom.Value.Y;
                var cityPiecesThatFit = new List<CityProcgenPiece>();
                // Check every city piece in the array to see if it fits in the unfilled city room
                // You can miss some spots this way if their position is split up by city park or w/e.
                foreach (var cityPiece in cityProcgenPieceArray)
                {
                    bool fitsInPlace = true;
                    // A piece fits when every cell lies inside the grid and every non-null room
                    // lands on an empty cell in the row matching its Hi or Lo tag.
                    for (int y = 0; y < cityPiece.Height; y++)
                    {
                        for (int x = 0; x < cityPiece.Width; x++)
                        {
                            int targetXAlignedWithOriginAtTopLeftOfPiece = targetXForCity + x;
                            int targetYAlignedWithOriginAtTopLeftOfPiece = targetYForCity + y;
                            // The bounds test runs for null cells too, so a piece whose null
                            // corner would stick out of the grid is rejected.
                            if (targetXAlignedWithOriginAtTopLeftOfPiece < 0 || targetXAlignedWithOriginAtTopLeftOfPiece >= roomMatrix.GetLength(1) || targetYAlignedWithOriginAtTopLeftOfPiece < 0 || targetYAlignedWithOriginAtTopLeftOfPiece >= roomMatrix.GetLength(0))
                            {
                                fitsInPlace = false;
                                break;
                            }
                            // Check if the room in the piece is not null, and if it fits with the current room matrix
                            if (cityPiece.Rooms[x, y] != null)
                            {
                                // check if the room's Hi/Lo tag corresponds with the city strata at this position
                                ProcGenRoom cityRoom = cityPiece.Rooms[x, y];
                                // Rooms tagged Hi fit only row 15, and rooms tagged Lo only row
                                // 16. A two-row piece tried at row 16 therefore never fits,
                                // because its lower row would be row 17.
                                if (!(targetYAlignedWithOriginAtTopLeftOfPiece == CITY_HI_LEVEL /*15*/ && cityRoom.Tags.Contains("Hi")
                                    || targetYAlignedWithOriginAtTopLeftOfPiece == CITY_LO_LEVEL /*16*/ && cityRoom.Tags.Contains("Lo")))
                                {
                                    fitsInPlace = false;
                                    break;
                                }

                                // Only non-null cells test occupancy; a null cell of a piece may
                                // sit over an existing room.
                                if (!string.IsNullOrEmpty(roomMatrix[targetYAlignedWithOriginAtTopLeftOfPiece, targetXAlignedWithOriginAtTopLeftOfPiece]))
                                {
                                    fitsInPlace = false;
                                    break; // Room already occupied
                                }
                            }
                        }
                        if (!fitsInPlace) break; // Early exit if it doesn't fit
                    }
                    if (fitsInPlace)
                    {
                        cityPiecesThatFit.Add(cityPiece);
                    }
                }

                // Do any fit here
                if (cityPiecesThatFit.Count > 0)
                {
                    // Select a random city piece that fits
                    var selectedCityPiece = Utils.Random(cityPiecesThatFit);

                    // Place all the rooms in the selected city piece
                    for (int x = 0; x < selectedCityPiece.Width; x++)
                    {
                        // Places the piece's non-null rooms. Pieces stay in cityProcgenPieceArray,
                        // so the same piece can be placed again later. Each placement fills at
                        // least one previously empty cell, which guarantees the loop ends.
                        for (int y = 0; y < selectedCityPiece.Height; y++)
                        {
                            int placementX = targetXForCity + x;
                            int placementY = targetYForCity + y;
                            if (selectedCityPiece.Rooms[x, y] != null)
                            {
                                GD.Print($"Placing room '{selectedCityPiece.Rooms[x, y].Name}' at ({placementX}, {placementY})");
                                PlaceRoom(placementX, placementY, selectedCityPiece.Rooms[x, y].Name, roomMatrix);
                            }
                        }
                    }
                }
                else
                {
                    // Stops the city stage as soon as the scanned cell accepts no piece. The
                    // remaining empty city cells stay null and are skipped when tiles are written.
                    GD.PrintErr("No fitting city pieces found for placement.");
                    break; // No fitting pieces, exit the loop
                }
                // Repeat until no unfilled city rooms are found
                randomUnfilledCityRoom = FindRandomUnfilledRoomInStrata(roomMatrix, CITY_HI_LEVEL /*15*/, CITY_LO_LEVEL /*16*/);
            }
            while (randomUnfilledCityRoom != null);
            GD.Print("Placed all city rooms.");

            // Now for Biome 3

            string[] biomeTagArray = GetRoomNamesWithTag("Biome3");

            // Returning here leaves rows 17 onward null, along with the space rows.
            if (biomeTagArray.Length == 0)
            {
                GD.PrintErr("No rooms found with tag 'Biome3', cannot place Biome3 rooms.");
                return roomMatrix;
            }


            // Indexed [column, depth 0–2]; depth 0 is row 17 (DARK_HI_LEVEL).
            var biome3RoomTagMatrix = GenerateBiome3RoomTagMatrix();

            // Determine X positions for labs NPCs that are off the tech base path
            var pathBlockedX = new List<int>(); // no tech base in these positions of the first Biome3 row
            var lavaBackgroundX = new List<int>(); // no tech base in these positions of the second Biome3 row

            // Collects the columns where the tech-base path does not pass through depth 0 and
            // depth 1, so the labs NPC rooms go off the path.
            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                if (!biome3RoomTagMatrix[x, 0].Contains(TECHBASE_TAG))
                {
                    pathBlockedX.Add(x);
                }
                if (!biome3RoomTagMatrix[x, 1].Contains(TECHBASE_TAG))
                {
                    lavaBackgroundX.Add(x);
                }
            }

            // Falls back to the pre-drawn settings column only if the path covers every column of
            // that depth, for example when it stays at depth 0 from column 0 to 31.
            int npcBiomeLabsHiX = pathBlockedX.Count > 0 ? Utils.Random(pathBlockedX) : settings.NpcLabsHiX;
            int npcBiomeLabsLoX = lavaBackgroundX.Count > 0 ? Utils.Random(lavaBackgroundX) : settings.NpcLabsLoX;

            // labs hi npc
            PlaceRoom(npcBiomeLabsHiX, DARK_HI_LEVEL /*17*/, "labs_npc_hi", roomMatrix);
            // GenerateWorldAsync built NPC states 6 and 7 from the settings columns; this moves
            // them to the rooms actually placed here, using the same room-center formula.
            npcStates[6].TilePosition = GetCoordsInCenterOfRoom(npcBiomeLabsHiX, DARK_HI_LEVEL /*17*/);
            // labs lo npc
            PlaceRoom(npcBiomeLabsLoX, DARK_MID_LEVEL /*18*/, "labs_npc_lo", roomMatrix);
            npcStates[7].TilePosition = GetCoordsInCenterOfRoom(npcBiomeLabsLoX, DARK_MID_LEVEL /*18*/);

            // Fills the three Biome 3 rows column by column from the tag matrix; cells that
            // already hold the labs NPC rooms keep them.
            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                for (int y = 0; y < 3; y++) // 3 sections of Biome3
                {
                    if (string.IsNullOrEmpty(roomMatrix[DARK_HI_LEVEL + y, x])) // if the room is not already filled
                    {
                        var tags = biome3RoomTagMatrix[x, y];
                        // A room matches when it carries every tag in the set; extra tags are
                        // allowed. HashSet enumeration order does not affect matching.
                        var roomsWithSpecifiedTags = GetRoomNamesWithAllTags(tags.ToArray());
                        Vector2I roomCoords = new Vector2I(x, DARK_HI_LEVEL + y);
                        if (roomsWithSpecifiedTags.Length == 0)
                        {
                            GD.PrintErr($"No rooms found with tags {string.Join(", ", tags)} for Biome 3 cell ({x}, {y}), cannot place room.");
                            // Falls back to any Dark-tagged room when no room carries the full tag
                            // set, so the cell is not left empty.
                            string fallbackRoom = Utils.Random(GetRoomNamesWithTag("Dark"));
                            PlaceRoom(roomCoords.X, roomCoords.Y, fallbackRoom, roomMatrix);
                            continue;
                        }

                        string chosenRoom = Utils.Random(roomsWithSpecifiedTags);
                        PlaceRoom(roomCoords.X, roomCoords.Y, chosenRoom, roomMatrix);
                    }
                }
            }



            // Fill every empty room from here down with dark rooms

            string[] labTagsArray = GetRoomNamesWithTag("Dark");

            // Returning here leaves rows 20 onward null, along with the space rows.
            if (labTagsArray.Length == 0)
            {
                GD.PrintErr("No rooms found with tag 'Dark', cannot place dark rooms.");
                return roomMatrix;
            }

            // Starts at row 20 (LAVA_HI_LEVEL) and fills every null cell down to row 31.
            for (int y = 20; y < roomMatrix.GetLength(0); y++)
            {
                for (int x = 0; x < roomMatrix.GetLength(1); x++)
                {
                    if (string.IsNullOrEmpty(roomMatrix[y, x]))
                    {
                        string chosenRoom = Utils.Random(labTagsArray);
                        PlaceRoom(x, y, chosenRoom, roomMatrix);
                    }
                }
            }

            GD.Print("Placed all dark rooms.");


            GD.Print("Generating lava caves.");

            string targetLavaCaveTag = "LavaCaves"; // Define target lava cave tag for easier updates

            // Row 23 pass: tower columns get a Y4 Intersection room and all others a Y4 Hallway
            // room. The four lava passes write the matrix directly instead of calling PlaceRoom,
            // so they replace anything in those rows and leave the occupancy lists unchanged.
            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                // Y==23, which is 3 rooms up from the plate layer
                if (isTowerXValue(x))
                {
                    string[] roomsWithTags = GetRoomNamesWithAllTags(targetLavaCaveTag, "Y4", "Intersection");
                    if (roomsWithTags.Length > 0)
                    {
                        string chosenRoom = Utils.Random(roomsWithTags);
                        roomMatrix[LAVA_LO_LEVEL, x] = chosenRoom;
                    }
                    else
                    {
                        GD.PrintErr($"No rooms found with tags '{targetLavaCaveTag}', 'Y4', and 'Intersection', cannot place intersection room at ({x}, 23)");
                        // EMPTY_ROOM keeps the cell named, so tile stamping still finds a room for
                        // it.
                        roomMatrix[LAVA_LO_LEVEL, x] = EMPTY_ROOM;
                    }
                }
                else
                {
                    string[] roomsWithTags = GetRoomNamesWithAllTags(targetLavaCaveTag, "Y4", "Hallway");
                    if (roomsWithTags.Length > 0)
                    {
                        string chosenRoom = Utils.Random(roomsWithTags);
                        roomMatrix[LAVA_LO_LEVEL, x] = chosenRoom;
                    }
                    else
                    {
                        GD.PrintErr($"No rooms found with tags '{targetLavaCaveTag}', 'Y4', and 'Hallway', cannot place hallway room at ({x}, 23)");
                        roomMatrix[LAVA_LO_LEVEL, x] = EMPTY_ROOM;
                    }
                }
            }


            // Row 22: tower columns continue the tower with a Y3 Tower room, and the rest get Y3
            // Lake rooms.
            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                // Y==22, which is 2 rooms up from the plate layer
                if (isTowerXValue(x))
                {
                    string[] roomsWithTags = GetRoomNamesWithAllTags(targetLavaCaveTag, "Y3", "Tower");
                    if (roomsWithTags.Length > 0)
                    {
                        string chosenRoom = Utils.Random(roomsWithTags);
                        roomMatrix[22, x] = chosenRoom;
                    }
                    else
                    {
                        GD.PrintErr($"No rooms found with tags '{targetLavaCaveTag}', 'Y3', and 'Tower', cannot place tower room at ({x}, 22)");
                        roomMatrix[22, x] = EMPTY_ROOM;
                    }
                }
                else
                {
                    string[] roomsWithTags = GetRoomNamesWithAllTags(targetLavaCaveTag, "Y3", "Lake");
                    if (roomsWithTags.Length > 0)
                    {
                        string chosenRoom = Utils.Random(roomsWithTags);
                        roomMatrix[22, x] = chosenRoom;
                    }
                    else
                    {
                        GD.PrintErr($"No rooms found with tags '{targetLavaCaveTag}', 'Y3', and 'Lake', cannot place lava cave room at ({x}, 22)");
                        roomMatrix[22, x] = EMPTY_ROOM;
                    }
                }
            }


            // Row 21: Y2 Tower in tower columns, Y2 Islands elsewhere.
            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                // Y==21, which is 1 room up from the plate layer
                if (isTowerXValue(x))
                {
                    string[] roomsWithTags = GetRoomNamesWithAllTags(targetLavaCaveTag, "Y2", "Tower");
                    if (roomsWithTags.Length > 0)
                    {
                        string chosenRoom = Utils.Random(roomsWithTags);
                        roomMatrix[21, x] = chosenRoom;
                    }
                    else
                    {
                        GD.PrintErr($"No rooms found with tags '{targetLavaCaveTag}', 'Y2', and 'Tower', cannot place tower room at ({x}, 21)");
                        roomMatrix[21, x] = EMPTY_ROOM;
                    }
                }
                else
                {
                    string[] roomsWithTags = GetRoomNamesWithAllTags(targetLavaCaveTag, "Y2", "Islands");
                    if (roomsWithTags.Length > 0)
                    {
                        string chosenRoom = Utils.Random(roomsWithTags);
                        roomMatrix[21, x] = chosenRoom;
                    }
                    else
                    {
                        GD.PrintErr($"No rooms found with tags '{targetLavaCaveTag}', 'Y2', and 'Islands', cannot place lava cave room at ({x}, 21)");
                        roomMatrix[21, x] = EMPTY_ROOM;
                    }
                }
            }


            // Row 20: Y1 Tower in tower columns and Y1 Ceiling elsewhere, so each tower column
            // holds Tower rooms in rows 20–22 above an Intersection at row 23.
            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                // Y==20, which is the top of the lava caves (right above the plate layer)
                if (isTowerXValue(x))
                {
                    string[] roomsWithTags = GetRoomNamesWithAllTags(targetLavaCaveTag, "Y1", "Tower");
                    if (roomsWithTags.Length > 0)
                    {
                        string chosenRoom = Utils.Random(roomsWithTags);
                        roomMatrix[20, x] = chosenRoom;
                    }
                    else
                    {
                        GD.PrintErr($"No rooms found with tags '{targetLavaCaveTag}', 'Y1', and 'Tower', cannot place tower room at ({x}, 20)");
                        roomMatrix[20, x] = EMPTY_ROOM;
                    }
                }
                else
                {
                    string[] roomsWithTags = GetRoomNamesWithAllTags(targetLavaCaveTag, "Y1", "Ceiling");
                    if (roomsWithTags.Length > 0)
                    {
                        string chosenRoom = Utils.Random(roomsWithTags);
                        roomMatrix[20, x] = chosenRoom;
                    }
                    else
                    {
                        GD.PrintErr($"No rooms found with tags '{targetLavaCaveTag}', 'Y1', and 'Ceiling', cannot place ceiling room at ({x}, 20)");
                        roomMatrix[20, x] = EMPTY_ROOM;
                    }
                }
            }

            GD.Print("Placed all lava cave rooms.");

            // Rows 24 through 31 all become lava_room, again without PlaceRoom.
            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                for (int y = 24; y < roomMatrix.GetLength(0); y++)
                {
                    roomMatrix[y, x] = "lava_room";
                }
            }


            GD.Print("Generating space rooms.");

            string spaceRoomsTag = "Space";
            // With a single tag this returns every Space-tagged room in ProcGenRooms.Data
            // enumeration order; that order decides which room each walk index picks.
            string[] spaceRooms = GetRoomNamesWithAllTags(spaceRoomsTag);
            // Two rows per column: 2 × 32 = 64 steps.
            int randomWalkLength = 2 * CurrentPlanetSettings.RoomsWide;
            // Passes the world seed explicitly; GenerateBiome5AtRuntime builds the same kind of
            // walk from a seed derived from the world name.
            int[] space1RandomWalk = Utils.GenerateRandomWalk(spaceRooms.Length, randomWalkLength, seed);
            int walkCycleCounter = 0;

            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                // Y==8, which is right after the atmosphere
                if (spaceRooms.Length > 0)
                {
                    // Column x takes walk step 2x for row 8 and step 2x + 1 for row 9; for x = 3
                    // those are steps 6 and 7. The modulo only matters if the walk is shorter than
                    // 64.
                    roomMatrix[8, x] = spaceRooms[space1RandomWalk[walkCycleCounter % space1RandomWalk.Length]];
                }
                else
                {
                    GD.PrintErr($"No rooms found with tags '{spaceRoomsTag}', cannot place intersection room at ({x}, {SPACE_HI_LEVEL /*8*/})");
                    roomMatrix[8, x] = EMPTY_ROOM;
                }

                walkCycleCounter++;

                if (spaceRooms.Length > 0)
                {
                    roomMatrix[9, x] = spaceRooms[space1RandomWalk[walkCycleCounter % space1RandomWalk.Length]];
                }
                else
                {
                    GD.PrintErr($"No rooms found with tags '{spaceRoomsTag}', cannot place intersection room at ({x}, {SPACE_LO_LEVEL /*9*/})");
                    roomMatrix[9, x] = EMPTY_ROOM;
                }

                walkCycleCounter++;
            }

            GD.Print("Placed all space rooms.");

            return roomMatrix;
        }

        /// <summary>
        /// Marks Biome 3 cells on the tech-base path; the labs NPC columns are chosen among cells
        /// that lack it.
        /// </summary>
        const string TECHBASE_TAG = "Techbase";
        /// <summary>
        /// The room name placed where nothing fits. It must also be a key in ProcGenRooms.Data,
        /// because cave candidate checks look up every non-null neighbour name there.
        /// </summary>
        const string EMPTY_ROOM = "empty_room";



        /// <summary>
        /// Lays out tag requirements for the three Biome 3 rows. A one-cell-wide tech-base path
        /// runs from column 0 to the last column, with Terminus tags at both ends and entry and
        /// exit direction tags in between. Every other cell gets a rotating resource tag.
        /// </summary>
        private static HashSet<string>[,] GenerateBiome3RoomTagMatrix()
        {
            HashSet<string>[,] biome3RoomTagMatrix = new HashSet<string>[CurrentPlanetSettings.RoomsWide, BIOME_3_HEIGHT_IN_ROOMS];

            // Every room must have the "Biome3" tag
            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                for (int y = 0; y < BIOME_3_HEIGHT_IN_ROOMS; y++)
                {
                    biome3RoomTagMatrix[x, y] = new HashSet<string> { "Biome3" };
                }
            }




            // Randi() % 3 gives depth 0, 1 or 2 for the path's entry in column 0.
            int startDepth = (int)(GD.Randi() % 3);
            Vector2I startRoomCoords = new Vector2I(0, startDepth);
            biome3RoomTagMatrix[startRoomCoords.X, startRoomCoords.Y].Add(TECHBASE_TAG); // Tech base
            biome3RoomTagMatrix[startRoomCoords.X, startRoomCoords.Y].Add("Terminus"); // Always has Terminus
            biome3RoomTagMatrix[startRoomCoords.X, startRoomCoords.Y].Add("Right"); // Always exits to the right

            // Single-room-wide tech base path from left to right
            var relativeDirectionToDirectionNameLookup = new Dictionary<CardinalDirection, string>
            {
                { CardinalDirection.Up, "Up" },
                { CardinalDirection.Down, "Down" },
                { CardinalDirection.Left, "Left" },
                { CardinalDirection.Right, "Right" }
            };
            // incomingDirection holds the direction chosen in the previous step; the first move
            // from column 0 is to the right.
            CardinalDirection incomingDirection = CardinalDirection.Right;

            // Each pass moves from startRoomCoords in incomingDirection and tags the new room with
            // the opposite of that direction as its entry and chosenDirection as its exit.
            // chosenDirection then becomes the next move. From (0,1) moving Right with Up chosen,
            // (1,1) gets Left and Up. The next pass moves Up to (1,0) and tags it Down and Right.
            do
            {
                // A: Pick a random outgoing spot that that room can lead to
                CardinalDirection chosenDirection = PickOutgoingDirectionOfNextRoom(incomingDirection, startRoomCoords);

                // B: Move in that direction, set it as the current room
                Vector2I currentRoomCoords = Utils.MoveInDirection(startRoomCoords, incomingDirection);

                // Reaching the last column ends the path: that room gets Terminus and Left, and
                // the direction just drawn is discarded. Only a Right move changes X, so the row
                // here equals startRoomCoords.Y.
                if (currentRoomCoords.X == CurrentPlanetSettings.RoomsWide - 1)
                {
                    // Special handling for far right room
                    biome3RoomTagMatrix[CurrentPlanetSettings.RoomsWide - 1, startRoomCoords.Y].Add(TECHBASE_TAG);
                    biome3RoomTagMatrix[CurrentPlanetSettings.RoomsWide - 1, startRoomCoords.Y].Add("Terminus");
                    biome3RoomTagMatrix[CurrentPlanetSettings.RoomsWide - 1, startRoomCoords.Y].Add("Left");
                }
                else
                {
                    // C: Add the right tags to it
                    biome3RoomTagMatrix[currentRoomCoords.X, currentRoomCoords.Y].Add(TECHBASE_TAG); // Must be a tech base room
                    biome3RoomTagMatrix[currentRoomCoords.X, currentRoomCoords.Y].Add(
                        relativeDirectionToDirectionNameLookup[Utils.GetOpposite(incomingDirection)]
                        ); // Incoming
                    biome3RoomTagMatrix[currentRoomCoords.X, currentRoomCoords.Y].Add(
                        relativeDirectionToDirectionNameLookup[chosenDirection]
                        ); // Outgoing
                }

                // D: Repeat until we hit the right side of the world
                startRoomCoords = currentRoomCoords;
                incomingDirection = chosenDirection;
            }
            while (startRoomCoords.X < CurrentPlanetSettings.RoomsWide - 1);

            // Now for the rest
            var resourcesArray = new string[] { "Oil", "Rare", "Titanium", "Palladium", "Tungsten" };
            Utils.Scramble(resourcesArray);
            int resourcesIndex = 0;
            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                for (int y = 0; y < BIOME_3_HEIGHT_IN_ROOMS; y++)
                {
                    // Skip the tech base rooms
                    if (!biome3RoomTagMatrix[x, y].Contains(TECHBASE_TAG))
                    {
                        // Always assign a resource if none exists.
                        biome3RoomTagMatrix[x, y].Add(resourcesArray[resourcesIndex]);
                        // If the list is shuffled to Rare, Oil, Tungsten, Palladium, Titanium, the
                        // first, sixth and eleventh non-path cells all get Rare.
                        resourcesIndex = (resourcesIndex + 1) % resourcesArray.Length;
                    }
                }
            }

            return biome3RoomTagMatrix;
        }

        /// <summary>
        /// Only a Right entry can branch: at depth 0 to Right or Down, at depth 1 to Right, Down or
        /// Up, at depth 2 to Right or Up. The path therefore never leaves the three rows. Any other
        /// entry direction returns Right, so two vertical steps never happen in a row.
        /// </summary>
        private static CardinalDirection PickOutgoingDirectionOfNextRoom(CardinalDirection incomingDirection, Godot.Vector2I roomCoords)
        {
            // When heading right, the path may continue right or turn up/down while staying within the three Biome 3 rows.
            if (incomingDirection == CardinalDirection.Right)
            {
                if (roomCoords.Y == 0)
                {
                    // 50/50 for Right/Down
                    return GD.Randi() % 2 == 0 ? CardinalDirection.Right : CardinalDirection.Down;
                }
                else if (roomCoords.Y == 1)
                {
                    // Outgoing directions: 33/33/33 for Right/Up/Down
                    int randomInt = (int)(GD.Randi() % 3);
                    switch (randomInt)
                    {
                        case 0:
                            return CardinalDirection.Right;
                        case 1:
                            return CardinalDirection.Down;
                        case 2:
                            return CardinalDirection.Up;
                    }
                }
                else if (roomCoords.Y == 2)
                {
                    // 50/50 for Right/Up
                    return GD.Randi() % 2 == 0 ? CardinalDirection.Right : CardinalDirection.Up;
                }
            }
            // Also reached when the row is outside 0–2.
            return CardinalDirection.Right; // Default fallback
        }
        /// <summary>
        /// Returns the first null or empty cell, scanning rows minY to maxY inclusive and each row
        /// left to right, or null when all are filled. No random draw is involved; the cave and
        /// city loops rely on this order to resume at the top-left gap.
        /// </summary>
        private static Vector2I? FindRandomUnfilledRoomInStrata(string[,] roomMatrix, int minY, int maxY)
        {
            GD.Print($"Finding random unfilled room in strata between Y={minY} and Y={maxY}...");
            GD.Print($"RoomMatrix size: {roomMatrix.GetLength(0)} rows, {roomMatrix.GetLength(1)} columns");

            for (int y = minY; y <= maxY; y++)
            {
                for (int x = 0; x < roomMatrix.GetLength(1); x++) // width
                {
                    // Logs every cell it checks, up to 64 lines per call over two rows.
                    GD.Print($"Checking position ({x}, {y}): '{roomMatrix[y, x]}'");
                    // If the cell is empty (no room placed there), return this position
                    if (roomMatrix[y, x] == null || roomMatrix[y, x] == "")
                    {
                        return new Vector2I(x, y);
                    }
                }
            }
            return null; // No unfilled room found (this doesn't check whether or not it _can_ be filled)
        }

        /// <summary>
        /// Grows a city piece depth-first by following each direction's first specific neighbour,
        /// taking only names still in cityRoomNamesRemaining. Removing a name before recursing
        /// stops two rooms that name each other from looping, and limits each name to one piece.
        /// The list is passed by ref because it is replaced rather than changed in place.
        /// </summary>
        private static void ExpandCityRoom(Vector2I currentOffset, ProcGenRoom currentRoom, List<(Vector2I, ProcGenRoom)> roomsInThisPiece, ref List<string> cityRoomNamesRemaining)
        {
            GD.Print("City room names remaining: " + string.Join(", ", cityRoomNamesRemaining));
            // Check all adjacent rooms (Left, Right, Up, Down) to see if they are city rooms
            // If they are, place them, adjacent to the current room
            if (currentRoom.Left.SpecificRooms.Count > 0)
            {
                // Only the first entry is used, so a room must list its specific neighbour at
                // index 0.
                string leftRoomName = currentRoom.Left.SpecificRooms[0]; // Should only have one room
                if (cityRoomNamesRemaining.Contains(leftRoomName))
                {
                    GD.Print("Expanding left from room '" + currentRoom.Name + "'...");
                    cityRoomNamesRemaining = cityRoomNamesRemaining.Where(r => r != leftRoomName).ToList(); // Remove the room we just picked
                    ProcGenRoom leftRoom = ProcGenRooms.Data[leftRoomName];
                    if (leftRoom != null)
                    {
                        // Offsets are relative to the piece's starting room: left is (−1, 0) and
                        // up is (0, −1). Upward expansion therefore produces negative Y, which the
                        // caller later shifts to 0.
                        roomsInThisPiece.Add((currentOffset + new Vector2I(-1, 0), leftRoom));
                        // Recursively expand the city room to the left
                        if (leftRoom.RequiresAnySpecificAdjacentRooms)
                        {
                            ExpandCityRoom(currentOffset + new Vector2I(-1, 0), leftRoom, roomsInThisPiece, ref cityRoomNamesRemaining);
                        }
                    }
                    else
                    {
                        GD.PrintErr("No room found with name '" + leftRoomName + "', skipping.");
                    }
                }
            }
            if (currentRoom.Right.SpecificRooms.Count > 0)
            {
                string rightRoomName = currentRoom.Right.SpecificRooms[0]; // Should only have one room
                if (cityRoomNamesRemaining.Contains(rightRoomName))
                {
                    GD.Print("Expanding right from room '" + currentRoom.Name + "'...");
                    cityRoomNamesRemaining = cityRoomNamesRemaining.Where(r => r != rightRoomName).ToList(); // Remove the room we just picked
                    ProcGenRoom rightRoom = ProcGenRooms.Data[rightRoomName];
                    if (rightRoom != null)
                    {
                        roomsInThisPiece.Add((currentOffset + new Vector2I(1, 0), rightRoom));
                        // Recursively expand the city room to the right
                        if (rightRoom.RequiresAnySpecificAdjacentRooms)
                        {
                            ExpandCityRoom(currentOffset + new Vector2I(1, 0), rightRoom, roomsInThisPiece, ref cityRoomNamesRemaining);
                        }
                    }
                    else
                    {
                        GD.PrintErr("No room found with name '" + rightRoomName + "', skipping.");
                    }
                }
            }
            if (currentRoom.Up.SpecificRooms.Count > 0)
            {
                string upRoomName = currentRoom.Up.SpecificRooms[0]; // Should only have one room
                if (cityRoomNamesRemaining.Contains(upRoomName))
                {
                    GD.Print("Expanding up from room '" + currentRoom.Name + "'...");
                    cityRoomNamesRemaining = cityRoomNamesRemaining.Where(r => r != upRoomName).ToList(); // Remove the room we just picked
                    ProcGenRoom upRoom = ProcGenRooms.Data[upRoomName];
                    if (upRoom != null)
                    {
                        roomsInThisPiece.Add((currentOffset + new Vector2I(0, -1), upRoom));
                        // Recursively expand the city room upwards
                        if (upRoom.RequiresAnySpecificAdjacentRooms)
                        {
                            ExpandCityRoom(currentOffset + new Vector2I(0, -1), upRoom, roomsInThisPiece, ref cityRoomNamesRemaining);
                        }
                    }
                    else
                    {
                        GD.PrintErr("No room found with name '" + upRoomName + "', skipping.");
                    }
                }
            }
            if (currentRoom.Down.SpecificRooms.Count > 0)
            {
                string downRoomName = currentRoom.Down.SpecificRooms[0]; // Should only have one room
                if (cityRoomNamesRemaining.Contains(downRoomName))
                {
                    GD.Print("Expanding down from room '" + currentRoom.Name + "'...");
                    cityRoomNamesRemaining = cityRoomNamesRemaining.Where(r => r != downRoomName).ToList(); // Remove the room we just picked
                    ProcGenRoom downRoom = ProcGenRooms.Data[downRoomName];
                    if (downRoom != null)
                    {
                        roomsInThisPiece.Add((currentOffset + new Vector2I(0, 1), downRoom));
                        // Recursively expand the city room downwards
                        if (downRoom.RequiresAnySpecificAdjacentRooms)
                        {
                            ExpandCityRoom(currentOffset + new Vector2I(0, 1), downRoom, roomsInThisPiece, ref cityRoomNamesRemaining);
                        }
                    }
                    else
                    {
                        GD.PrintErr("No room found with name '" + downRoomName + "', skipping.");
                    }
                }
            }
        }

        /// <summary>
        /// Returns a list of candidate rooms that could be placed in the next room in the random walk
        /// </summary>
        /// <param name="targetX"></param>
        /// <param name="targetY"></param>
        /// <param name="caveRoomNames"></param>
        /// <param name="roomMatrix"></param>
        /// <returns></returns>
        private static List<ProcGenRoom> FindValidCaveRoomsForTargetPosition(int targetX, int targetY, string[] caveRoomNames, string[,] roomMatrix)
        {
            // Check neighboring rooms to determine their required connections
            ProcGenRoom leftRoom = null, rightRoom = null, upRoom = null, downRoom = null;

            // Collects cave rooms that fit a cell given its four neighbours. A neighbour with an
            // opening toward the cell forces a matching opening in the candidate. An existing
            // neighbour without one forbids it, and a missing neighbour leaves that side free. At
            // (5, 13), with a left room tagged Right and a surface room above lacking Down,
            // candidates need Left and must not have Up.
            if (targetX > 0)
            {
                // Each non-null neighbour name is looked up with the indexer, so every name placed
                // in the matrix, including EMPTY_ROOM and surface rooms, must be a key in
                // ProcGenRooms.Data.
                leftRoom = roomMatrix[targetY, targetX - 1] != null ? ProcGenRooms.Data[roomMatrix[targetY, targetX - 1]] : null;
            }

            if (targetX < roomMatrix.GetLength(1) - 1)
            {
                rightRoom = roomMatrix[targetY, targetX + 1] != null ? ProcGenRooms.Data[roomMatrix[targetY, targetX + 1]] : null;
            }


            if (targetY > 0)
            {
                upRoom = roomMatrix[targetY - 1, targetX] != null ? ProcGenRooms.Data[roomMatrix[targetY - 1, targetX]] : null;
            }


            if (targetY < roomMatrix.GetLength(0) - 1)
            {
                downRoom = roomMatrix[targetY + 1, targetX] != null ? ProcGenRooms.Data[roomMatrix[targetY + 1, targetX]] : null;
            }

            // Check if the neighboring rooms have left/right/up/down tags
            bool requiresLeftOfCandidate = leftRoom != null && leftRoom.Tags.Contains("Right");
            bool requiresRightOfCandidate = rightRoom != null && rightRoom.Tags.Contains("Left");
            bool requiresDownOfCandidate = upRoom != null && upRoom.Tags.Contains("Down");
            bool requiresUpOfCandidate = downRoom != null && downRoom.Tags.Contains("Up");

            // Also check if the neighboring rooms match the current room's requirements
            bool requiresCandidateOfOppositeLeft = leftRoom != null && !leftRoom.Tags.Contains("Right");
            bool requiresCandidateOfOppositeRight = rightRoom != null && !rightRoom.Tags.Contains("Left");
            bool requiresCandidateOfOppositeUp = upRoom != null && !upRoom.Tags.Contains("Down");
            bool requiresCandidateOfOppositeDown = downRoom != null && !downRoom.Tags.Contains("Up");


            List<ProcGenRoom> validRooms = new List<ProcGenRoom>();

            foreach (string roomName in caveRoomNames)
            {
                GD.Print($"Evaluating cave room '{roomName}' for position ({targetX}, {targetY})...");
                // Retrieve the candidate room from the ProcGenRooms dictionary
                if (!ProcGenRooms.Data.TryGetValue(roomName, out ProcGenRoom candidateRoom))
                {
                    GD.PrintErr("Room '" + roomName + "' not found.");
                    continue;
                }

                // Names without the Caves tag are dropped, so only cave rooms can be returned
                // whatever names are passed.
                if (!candidateRoom.Tags.Contains("Caves"))
                {
                    continue;
                }

                // Hi rooms are accepted only on row 13 and Lo rooms only on row 14. Any other row
                // yields no candidates, which is what stops ExpandCaveRoom at the edges of the
                // cave strata.
                if (!(targetY == CAVES_HI_LEVEL && candidateRoom.Tags.Contains("Hi")
                    || targetY == CAVES_LO_LEVEL && candidateRoom.Tags.Contains("Lo")))
                {
                    continue;
                }

                // Check if the candidate room satisfies the necessary connections
                if (targetX == 0 && candidateRoom.Tags.Contains("Left"))
                    continue; // Can't have left connection at the left edge
                // These compare against the whole matrix, so the up and down checks apply only at
                // rows 0 and 31. For cave rows, only the left and right edge checks can reject
                // anything.
                if ((targetX == roomMatrix.GetLength(1) - 1) && candidateRoom.Tags.Contains("Right"))
                    continue; // Can't have right connection at the right edge
                if (targetY == 0 && candidateRoom.Tags.Contains("Up"))
                    continue; // Can't have up connection at the top edge
                if (targetY == roomMatrix.GetLength(0) - 1 && candidateRoom.Tags.Contains("Down"))
                    continue; // Can't have down connection at the bottom edge
                // For example, a left neighbour tagged Right drops every candidate without Left.
                if (requiresLeftOfCandidate && !candidateRoom.Tags.Contains("Left"))
                    continue; // Candidate room must have left connection
                if (requiresRightOfCandidate && !candidateRoom.Tags.Contains("Right"))
                    continue; // Candidate room must have right connection
                if (requiresDownOfCandidate && !candidateRoom.Tags.Contains("Up"))
                    continue; // Candidate room must have up connection
                if (requiresUpOfCandidate && !candidateRoom.Tags.Contains("Down"))
                    continue; // Candidate room must have down connection

                if (requiresCandidateOfOppositeLeft && candidateRoom.Tags.Contains("Left"))
                    continue; // Candidate room must not have a left connection
                if (requiresCandidateOfOppositeRight && candidateRoom.Tags.Contains("Right"))
                    continue; // Candidate room must not have a right connection
                if (requiresCandidateOfOppositeUp && candidateRoom.Tags.Contains("Up"))
                    continue; // Candidate room must not have an up connection
                if (requiresCandidateOfOppositeDown && candidateRoom.Tags.Contains("Down"))
                    continue; // Candidate room must not have a down connection
                // If all checks passed, this candidate is valid, and we can place it in the random walk.
                GD.Print($"Room '{candidateRoom.Name}' is a valid candidate for position ({targetX}, {targetY}).");
                validRooms.Add(candidateRoom);
            }
            GD.Print($"Found {validRooms.Count} candidate cave rooms for position ({targetX}, {targetY}). {string.Join(", ", validRooms.Select(r => r.Name))}");
            return validRooms;
        }

        /// <summary>
        /// Walks depth-first from a placed cave room. For each connection tag it steps to that
        /// neighbour and skips it if off the grid or already in OccupiedRoomPositions; otherwise it
        /// places a random fitting room and recurses. Tags are handled in list order, so the first
        /// opening's branch is fully expanded before the next. Each step occupies a new cell, which
        /// bounds the recursion by the number of free cells.
        /// </summary>
        private static void ExpandCaveRoom(string currentRoomName, int x, int y, string[] caveRoomNames, string[,] roomMatrix)
        {
            if (!ProcGenRooms.Data.TryGetValue(currentRoomName, out ProcGenRoom currentRoom))
            {
                GD.PrintErr("Room '" + currentRoomName + "' not found.");
                return;
            }

            // Only these four tags drive expansion; any other tags are ignored.
            var connectionTags = currentRoom.Tags.FindAll(tag => tag == "Up" || tag == "Down" || tag == "Left" || tag == "Right");
            GD.Print($"Room '{currentRoomName}' has connection tags: " + string.Join(", ", connectionTags));
            // For each connection tag provided in the ProcGenRoom.Tags
            foreach (string tag in connectionTags)
            {
                int targetX = x, targetY = y;
                switch (tag)
                {
                    case "Up":
                        targetY--;
                        break;
                    case "Down":
                        targetY++;
                        break;
                    case "Left":
                        targetX--;
                        break;
                    case "Right":
                        targetX++;
                        break;
                }

                // Check if the target position is valid
                if (!IsValidRoomPosition(targetX, targetY))
                {
                    // Occupancy comes from OccupiedRoomPositions, which PlaceRoom keeps in step
                    // with the matrix during CreateRoomMatrix.
                    GD.Print($"Target position ({targetX}, {targetY}) is not valid.");
                    continue;
                }

                // Decide which room to place next based on available connections
                List<ProcGenRoom> validRoomsForThisLocation = FindValidCaveRoomsForTargetPosition(targetX, targetY, caveRoomNames, roomMatrix);
                // With no candidate the neighbour stays empty; the outer scan later fills it with
                // a fitting room or EMPTY_ROOM.
                if (validRoomsForThisLocation.Count == 0)
                {
                    continue;
                }
                // The chosen room is placed before recursing, so the next level's neighbour checks
                // see it.
                ProcGenRoom chosenRoom = Utils.Random(validRoomsForThisLocation);
                GD.Print($"Chosen room for expansion at ({targetX}, {targetY}): '{chosenRoom.Name}'");
                // Place the room in the matrix
                PlaceRoom(targetX, targetY, chosenRoom.Name, roomMatrix); // This is a room we placed dynamically, so no adjacency rules

                // Recursively expand from this room
                ExpandCaveRoom(chosenRoom.Name, targetX, targetY, caveRoomNames, roomMatrix);
            }
        }

        /// <summary>
        /// Returns the first room that has the Start tag in the room matrix. Defaults to (-1, -1) if none exists.
        /// </summary>
        /// <param name="roomMatrix"></param>
        /// <returns>Vector2I</returns>
        public static Godot.Vector2I GetCoordsOfStartRoom(string[,] roomMatrix)
        {
            GD.Print($"ProcGen_3->GetCoordsOfStartRoom: Finding start room...");
            GD.Print($"RoomMatrix size: {roomMatrix.GetLength(0)} rows, {roomMatrix.GetLength(1)} columns");

            // Scans row-major and returns the first cell whose room carries the Start tag; names
            // unknown to ProcGenRooms.Data are passed over.
            for (int y = 0; y < roomMatrix.GetLength(0); y++)
            {
                for (int x = 0; x < roomMatrix.GetLength(1); x++) // width
                {
                    if (roomMatrix[y, x] != null)
                    {
                        GD.Print($"Checking position ({x}, {y}): '{roomMatrix[y, x]}'");
                        ProcGenRooms.Data.TryGetValue(roomMatrix[y, x], out ProcGenRoom roomData);
                        GD.Print($"Room at ({x}, {y}): {(roomData == null ? "null" : roomData.Name)}");
                        if (roomData != null && roomData.Tags != null && roomData.Tags.Contains("Start"))
                        {
                            GD.Print($"Found start room '{roomData.Name}' at ({x}, {y})");
                            return new Godot.Vector2I(x, y);
                        }
                        GD.Print($"Checked position ({x}, {y}): '{roomMatrix[y, x]}'");
                    }
                }
            }
            return new Godot.Vector2I(-1, -1); // Not found
        }

        /// <summary>
        /// Uses the index built by PopulateTags, so Init must have run; an unknown tag gives an
        /// empty array. Names keep the order in which rooms were added to the index.
        /// </summary>
        private static string[] GetRoomNamesWithTag(string targetTag)
        {
            // first, find all the rooms with the targetTag
            if (ProcGenRoomsByTag.TryGetValue(targetTag, out var rooms))
            {
                GD.Print($"Found {rooms.Count} rooms with tag '{targetTag}'. They are: {string.Join(", ", rooms.Select(r => r.Name))}");

                // return a list of their names
                var roomNames = new List<string>();
                foreach (var room in rooms)
                {
                    roomNames.Add(room.Name);
                }
                return roomNames.ToArray();
            }

            return new string[0]; // No rooms found with the target tag
        }

        /// <summary>
        /// Scans every room on each call. Every given tag must be present; with no tags, every room
        /// matches.
        /// </summary>
        private static string[] GetRoomNamesWithAllTags(params string[] targetTags)
        {
            // Loop over ProcGenRooms, check if all targetTags are in the room's Tags
            List<ProcGenRoom> roomsWithAllTags = new List<ProcGenRoom>();

            foreach (var roomObject in ProcGenRooms.Data.Values)
            {
                bool hasAllTags = true;
                foreach (var tag in targetTags)
                {
                    if (!roomObject.Tags.Contains(tag))
                    {
                        hasAllTags = false;
                        break; // No need to check further if one tag is missing
                    }
                }
                if (hasAllTags)
                {
                    roomsWithAllTags.Add(roomObject);
                }
            }

            GD.Print($"Found {roomsWithAllTags.Count} rooms with all tags '{string.Join(", ", targetTags)}'. They are: {string.Join(", ", roomsWithAllTags.Select(r => r.Name))}");

            List<string> roomNames = new List<string>();
            foreach (var roomObject in roomsWithAllTags)
            {
                roomNames.Add(roomObject.Name);
            }
            return roomNames.ToArray();
        }

        /// <summary>
        /// Places each room carrying targetTag at a random unoccupied cell inside its stratum's
        /// depth range and its optional MinX/MaxX limits, then expands its declared neighbours with
        /// ResolveAdjacencyRules. A room is skipped with an error when none of its tags is a
        /// default strata tag, when that tag has no depth range, or when no position remains.
        /// </summary>
        private static void PlaceRoomsWithTag(string targetTag, string[,] roomMatrix)
        {
            foreach (var room in ProcGenRooms.Data.Values)
            {
                if (!room.Tags.Contains(targetTag)) continue; // Skip rooms that don't match the target tag

                int? minX = room.MinX;
                int? maxX = room.MaxX;
                // Determine the strata for this room
                string roomStrataTag = null;
                foreach (var tag in room.Tags)
                {
                    // The first of the room's tags, in list order, that appears among the
                    // DefaultStrataRoomTags values decides the stratum.
                    if (CurrentPlanetSettings.DefaultStrataRoomTags.ContainsValue(tag))
                    {
                        roomStrataTag = tag;
                        break;
                    }
                }
                if (roomStrataTag == null)
                {
                    GD.PrintErr($"Room '{room.Name}' has no strata tag, skipping.");
                    continue;
                }

                // Find the depth range for this strata
                if (StrataTagToDepthRange.TryGetValue(roomStrataTag, out Vector2I depthRange))
                {
                    // Filter unoccupied positions by strata depth range and minX, maxX
                    minX = room.MinX ?? 0;
                    // Missing limits default to the full width, 0 to RoomsWide − 1. For example,
                    // MinX 4 with no MaxX allows columns 4–31.
                    maxX = room.MaxX ?? CurrentPlanetSettings.RoomsWide - 1; // Default maxX to the last room position
                    var availableRoomPositions = UnoccupiedRoomPositions.FindAll(pos =>
                        pos.Y >= depthRange.X && pos.Y <= depthRange.Y &&
                        pos.X >= minX && pos.X <= maxX);
                    if (availableRoomPositions.Count == 0)
                    {
                        GD.PrintErr($"No valid positions found for room '{room.Name}' with strata tag '{roomStrataTag}' in depth range {depthRange} and X range ({minX}, {maxX})");
                        continue;
                    }
                    // Pick a random position from the available ones
                    Vector2I chosenPosition = availableRoomPositions[GD.RandRange(0, availableRoomPositions.Count - 1)];
                    // The choice draws from the GD state, so the order in which rooms are placed
                    // affects later results.
                    int roomX = chosenPosition.X;
                    int roomY = chosenPosition.Y;
                    // Place the room
                    PlaceRoom(roomX, roomY, room.Name, roomMatrix);
                    // handle any specified adjacency rules for the Up/Down/Left/Right dimensions
                    ResolveAdjacencyRules(roomX, roomY, roomMatrix);
                }
                else
                {
                    GD.PrintErr($"No depth range found for strata tag '{roomStrataTag}'");
                    continue;
                }
            }
        }

        /// <summary>
        /// Overwrites whatever the cell held. The occupied list gains an entry on every call, even
        /// for a cell placed twice; lookups use Contains, so duplicates only add length.
        /// </summary>
        private static void PlaceRoom(int x, int y, string roomName, string[,] roomMatrix)
        {
            roomMatrix[y, x] = roomName;
            UnoccupiedRoomPositions.Remove(new Vector2I(x, y));
            OccupiedRoomPositions.Add(new Vector2I(x, y));
            GD.Print($"Placed '{roomName}' at ({x}, {y})");
        }

        /// <summary>
        /// A cell is usable when it lies inside the planet grid and PlaceRoom has not recorded it
        /// as occupied.
        /// </summary>
        private static bool IsValidRoomPosition(int x, int y)
        {
            bool inBounds = x >= 0 && x < CurrentPlanetSettings.RoomsWide && y >= 0 && y < CurrentPlanetSettings.RoomsTall;
            bool unoccupied = !IsRoomOccupied(x, y);
            // The non-short-circuit & runs the occupancy lookup even for off-grid cells. Such
            // positions are never in the list, and the result is still false.
            return inBounds & unoccupied;
        }

        private static bool IsRoomOccupied(int x, int y)
        {
            return OccupiedRoomPositions.Contains(new Vector2I(x, y));
        }

        /// <summary>
        /// Chooses a neighbour room for an expansion rule: a random entry of SpecificRooms if there
        /// are any, otherwise a random room that carries every RequiredTag and is allowed at (x,
        /// y). Returns null when neither yields a room, and the caller then places nothing.
        /// </summary>
        private static string DecideExpansionRoomIdentity(ProcGenExpansionSettings settings, int x, int y)
        {
            // Place specific room, like LedgeTeleporter, where there is a specific room we know we want to place, along with its settings
            if (settings.SpecificRooms != null && settings.SpecificRooms.Count > 0)
            {
                // SpecificRooms wins even when RequiredTags is also set, and the name is used as
                // is, without checking position limits.
                int randomIndex = GD.RandRange(0, settings.SpecificRooms.Count - 1);
                return settings.SpecificRooms[randomIndex];
            }
            // Pick a random room that has all the required tags, and place it
            else if (settings.RequiredTags != null && settings.RequiredTags.Count > 0)
            {
                // Find the rooms that have all of the required tags
                List<ProcGenRoom> matchingRooms = new List<ProcGenRoom>();
                foreach (var room in ProcGenRooms.Data.Values)
                {
                    if (room.Tags != null && room.Tags.Count > 0)
                    {
                        bool matchesTags = true;
                        foreach (var tag in settings.RequiredTags)
                        {
                            if (!room.Tags.Contains(tag))
                            {
                                matchesTags = false;
                                break;
                            }
                        }
                        if (matchesTags)
                        {
                            matchingRooms.Add(room);
                        }
                    }
                }
                // Remove rooms not yet allowed
                matchingRooms.RemoveAll(room =>
                    (room.MinX.HasValue && room.MaxX.HasValue) && (x < room.MinX.Value || x > room.MaxX.Value));
                // Ranges filter only when both ends are set. A room with MinY 13 and MaxY 14 is
                // dropped at y = 15, while one with only MinY set is kept anywhere. The X filter
                // above works the same way.
                matchingRooms.RemoveAll(room =>
                    (room.MinY.HasValue && room.MaxY.HasValue) && (y < room.MinY.Value || y > room.MaxY.Value));



                if (matchingRooms.Count > 0)
                {
                    int randomIndex = GD.RandRange(0, matchingRooms.Count - 1);
                    return matchingRooms[randomIndex].Name;
                }
            }
            // If we reach here, no room is forced to be placed.
            return null;
        }

        /// <summary>
        /// Recursively expands declared neighbours from the room at (x, y), in the order up, down,
        /// left, right. Each expansion places a room in a previously unoccupied cell before
        /// recursing, so the recursion ends once no valid empty neighbour or rule remains.
        /// </summary>
        private static void ResolveAdjacencyRules(int x, int y, string[,] roomMatrix)
        {
            string roomName = roomMatrix[y, x];
            if (string.IsNullOrEmpty(roomName))
            {
                GD.PrintErr($"No room found at ({x}, {y}), cannot resolve adjacency rules.");
                return;
            }
            ProcGenRoom currentRoom = ProcGenRooms.Data[roomName];
            if (currentRoom == null)
            {
                GD.PrintErr("No room found with name '" + roomName + "', cannot resolve adjacency rules.");
                return;
            }
            // A non-null direction setting means the room has a rule for that side, even if the
            // rule yields no room.
            if (currentRoom.Up != null)
            {
                int upY = y - 1;
                if (IsValidRoomPosition(x, upY))
                {
                    string chosenRoom = DecideExpansionRoomIdentity(currentRoom.Up, x, upY);
                    if (chosenRoom != null)
                    {
                        PlaceRoom(x, upY, chosenRoom, roomMatrix);
                        ResolveAdjacencyRules(x, upY, roomMatrix);
                    }
                }
            }
            if (currentRoom.Down != null)
            {
                int downY = y + 1;
                if (IsValidRoomPosition(x, downY))
                {
                    string chosenRoom = DecideExpansionRoomIdentity(currentRoom.Down, x, downY);
                    if (chosenRoom != null)
                    {
                        PlaceRoom(x, downY, chosenRoom, roomMatrix);
                        ResolveAdjacencyRules(x, downY, roomMatrix);
                    }
                }
            }
            if (currentRoom.Left != null)
            {
                int leftX = x - 1;
                if (IsValidRoomPosition(leftX, y))
                {
                    string chosenRoom = DecideExpansionRoomIdentity(currentRoom.Left, leftX, y);
                    if (chosenRoom != null)
                    {
                        PlaceRoom(leftX, y, chosenRoom, roomMatrix);
                        ResolveAdjacencyRules(leftX, y, roomMatrix);
                    }
                }
            }
            if (currentRoom.Right != null)
            {
                int rightX = x + 1;
                if (IsValidRoomPosition(rightX, y))
                {
                    string chosenRoom = DecideExpansionRoomIdentity(currentRoom.Right, rightX, y);
                    if (chosenRoom != null)
                    {
                        PlaceRoom(rightX, y, chosenRoom, roomMatrix);
                        ResolveAdjacencyRules(rightX, y, roomMatrix);
                    }
                }
            }
        }

        /// <summary>
        /// Maps each strata tag to the first and last row it covers, both inclusive.
        /// </summary>
        private static Dictionary<string, Vector2I> StrataTagToDepthRange; // first value is beginning Y, second value is ending Y
        /// <summary>
        /// Walks rows top to bottom and widens each tag's range. A tag found on rows 3 and 7 but
        /// not between gets (3, 7), so the range covers the rows between.
        /// </summary>
        private static void CompileDepthRangesForStrataTags()
        {
            StrataTagToDepthRange = new Dictionary<string, Vector2I>();
            for (int y = 0; y < CurrentPlanetSettings.RoomsTall; y++)
            {
                string strataTag = CurrentPlanetSettings.GetStrataTagForDepth(y);
                if (strataTag != null)
                {
                    if (!StrataTagToDepthRange.ContainsKey(strataTag))
                    {
                        StrataTagToDepthRange[strataTag] = new Vector2I(y, y); // Initialize with current Y as both start and end
                    }
                    else
                    {
                        // Vector2I is a struct, so the copy is changed and then stored back;
                        // without the assignment the dictionary entry would keep its old end row.
                        var currentRange = StrataTagToDepthRange[strataTag];
                        currentRange.Y = y; // Update the end Y
                        StrataTagToDepthRange[strataTag] = currentRange;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the tag index from scratch. Strata tags from the settings get an entry even
        /// when no room has them, so lookups for them return an empty list.
        /// </summary>
        private static void PopulateTags()
        {
            ProcGenRoomsByTag = new Dictionary<string, List<ProcGenRoom>>();
            // Pre-populate tags registry with tags mentioned in the PlanetSettings, so that generation has them properly categorized
            foreach (var tag in CurrentPlanetSettings.DefaultStrataRoomTags.Values)
            {
                if (!ProcGenRoomsByTag.ContainsKey(tag))
                {
                    ProcGenRoomsByTag[tag] = new List<ProcGenRoom>();
                }
            }
            foreach (var room in ProcGenRooms.Data.Values)
            {
                foreach (var tag in room.Tags)
                {
                    if (!ProcGenRoomsByTag.ContainsKey(tag))
                    {
                        ProcGenRoomsByTag[tag] = new List<ProcGenRoom>();
                    }
                    // Rooms are appended in ProcGenRooms.Data enumeration order; a tag listed
                    // twice on one room adds that room twice.
                    ProcGenRoomsByTag[tag].Add(room);
                }
            }
        }


        // These regenerate a single strata at runtime, directly into the running simulation.
        public static void GenerateBiome0AtRuntime()
        {
            // Rebuilds only the surface row, with the same layout rules as CreateRoomMatrix, and
            // stamps it into the running simulation's maps. Draws come from the current GD random
            // state, which is not reseeded here, so the surface generally differs from the one
            // generated with the world.
            string[] startRooms = GetRoomNamesWithTag("Start");
            GD.Print($"Found {startRooms.Length} rooms with tag 'Start'.");
            if (startRooms.Length == 0)
            {
                GD.PrintErr("No rooms found with tag 'Start', cannot place start room.");
                return;
            }
            // This local matrix holds only the rebuilt row; all other rows stay null and are not
            // stamped.
            string[,] roomMatrix = new string[CurrentPlanetSettings.RoomsTall, CurrentPlanetSettings.RoomsWide];
            string chosenStartRoom = startRooms[GD.RandRange(0, startRooms.Length - 1)];
            GD.Print("Chosen start room: " + chosenStartRoom);
            int middleX = CurrentPlanetSettings.RoomsWide / 2; // Calculate middle X position
            int surfaceY = SURFACE_LEVEL; // Surface Y position
            // PlaceRoom also updates the shared static occupancy lists, which keep entries from
            // any earlier generation.
            PlaceRoom(middleX, surfaceY, chosenStartRoom, roomMatrix);

            // Pick all rooms with tag "Surface" and create a randomized array
            string[] surfaceRoomTagArray = GetRoomNamesWithTag("Surface");
            if (surfaceRoomTagArray.Length == 0)
            {
                GD.PrintErr("No rooms found with tag 'Surface', cannot place surface rooms.");
                return;
            }
            // Fresh draws in the same ranges as GenerateWorldAsync, so the forge and farm can
            // move.
            int npcSurfaceLeftX = Godot.GD.RandRange(8, 12);
            int npcSurfaceRightX = Godot.GD.RandRange(20, 24);
            PlaceRoom(npcSurfaceLeftX, SURFACE_LEVEL, "surface_forge_1", roomMatrix);
            PlaceRoom(npcSurfaceRightX, SURFACE_LEVEL, "surface_farm", roomMatrix);
            surfaceRoomTagArray = Array.FindAll(surfaceRoomTagArray, roomName => roomName != chosenStartRoom); // Remove the start room
            Utils.Scramble(surfaceRoomTagArray);
            int roomCycleXSurface = 0; // Start from the first room in the randomized array
            // Iterate over the surface row from Y=12 (SURFACE_Y) and fill all unoccupied cells with the randomized room name
            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                if (x == middleX) continue; // Skip the middle

                if (x == 0)
                {
                    // Place the sea room at the left and right ends
                    ProcGen_3.PlaceRoom(x, SURFACE_LEVEL, "surface_sea_left", roomMatrix);
                    continue;
                }
                else if (x == CurrentPlanetSettings.RoomsWide - 1)
                {
                    ProcGen_3.PlaceRoom(x, SURFACE_LEVEL, "surface_sea_right", roomMatrix);
                    continue;
                }
                if (roomCycleXSurface >= surfaceRoomTagArray.Length)
                {
                    // Reset the room cycle if we've reached the end of the array, and reshuffle
                    roomCycleXSurface = 0;
                    Utils.Scramble(surfaceRoomTagArray);
                }
                string chosenSurfaceRoom = surfaceRoomTagArray[roomCycleXSurface];
                if (roomMatrix[SURFACE_LEVEL, x] != null)
                // Room already placed in that position, skip that position
                {
                    GD.Print($"Room already placed at ({x}, {SURFACE_LEVEL}), cannot place surface room '{chosenSurfaceRoom}' there.");
                    continue;
                }
                PlaceRoom(x, SURFACE_LEVEL, chosenSurfaceRoom, roomMatrix);

                roomCycleXSurface++;
            }

            // Now actually place the generated rooms in the running world.
            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                // Every column of row 12 has a name by now, so PlaceRoomAtRuntime skips none of
                // them.
                ProcGen_3.PlaceRoomAtRuntime(x, SURFACE_LEVEL, roomMatrix[SURFACE_LEVEL, x]);
            }
        }

        /// <summary>
        /// Rebuilds and stamps the two cave rows using the same first-empty-cell scan and adjacency
        /// walk as CreateRoomMatrix, starting from fresh NPC and ruby columns. Neighbour checks see
        /// only this local matrix, so row 12 counts as empty above row 13 here.
        /// </summary>
        public static void GenerateBiome1AtRuntime()
        {
            string[] caveRoomTagArray = GetRoomNamesWithTag("Caves");
            if (caveRoomTagArray.Length == 0)
            {
                GD.PrintErr("No rooms found with tag 'Caves', cannot place cave rooms.");
                return;
            }
            GD.Print($"Found {caveRoomTagArray.Length} rooms with tag 'Caves': {string.Join(", ", caveRoomTagArray)}");

            string[,] roomMatrix = new string[CurrentPlanetSettings.RoomsTall, CurrentPlanetSettings.RoomsWide];


            // place cave npcs, etc
            int npcCaveHiX = Godot.GD.RandRange(8, 24);
            int npcCaveLoX = Godot.GD.RandRange(8, 24);
            PlaceRoom(npcCaveHiX, CAVES_HI_LEVEL /*13*/, "caves_pocket_hi_npc", roomMatrix);
            PlaceRoom(npcCaveLoX, CAVES_LO_LEVEL /*14*/, "caves_pocket_lo_npc", roomMatrix);
            // The ruby column avoids both NPC columns, as in CreateRoomMatrix.
            int caveHiRubyX = GetXPositionWithinWorldBounds(npcCaveHiX, npcCaveLoX);
            PlaceRoom(caveHiRubyX, CAVES_HI_LEVEL /*13*/, "caves_pocket_hi_ruby", roomMatrix);
            GD.Print($"Placed ruby room at ({caveHiRubyX}, {CAVES_HI_LEVEL})");
            Vector2I? randomUnfilledCaveRoom;
            do
            {
                // Find a random unfilled cave room
                randomUnfilledCaveRoom = FindRandomUnfilledRoomInStrata(roomMatrix, CAVES_HI_LEVEL /*13*/, CAVES_LO_LEVEL /*14*/);
                if (randomUnfilledCaveRoom != null)
                {
                    if (randomUnfilledCaveRoom.Value.Y < 13 || randomUnfilledCaveRoom.Value.Y > 14)
                    {
                        GD.PrintErr($"Selected room is out of caves strata bounds {randomUnfilledCaveRoom.Value}, discarding.");
                        randomUnfilledCaveRoom = null;
                    }
                }

                if (randomUnfilledCaveRoom == null)
                {
                    GD.PrintErr("No unfilled rooms found in the caves strata.");
                    return;
                }

                GD.Print($"Random unfilled cave room found at {randomUnfilledCaveRoom.Value}");

                // Decide what room to put there, given its known adjacencies (or lack thereof).
                int targetX = randomUnfilledCaveRoom.Value.X;
                int targetY = randomUnfilledCaveRoom.Value.Y;
                List<ProcGenRoom> validRoomsForThisLocation = FindValidCaveRoomsForTargetPosition(targetX, targetY, caveRoomTagArray, roomMatrix);
                GD.Print($"Found {validRoomsForThisLocation.Count} candidate cave rooms for position ({targetX}, {targetY}). {string.Join(", ", validRoomsForThisLocation.Select(r => r.Name))}");
                string chosenCaveStartRoom = Utils.Random(validRoomsForThisLocation)?.Name;
                GD.Print($"Chosen cave start room: {chosenCaveStartRoom} at ({targetX}, {targetY})");
                if (chosenCaveStartRoom == null)
                {
                    GD.PrintErr($"No fitting cave room for ({targetX}, {targetY}), placing '{EMPTY_ROOM}'.");
                    PlaceRoom(targetX, targetY, EMPTY_ROOM, roomMatrix);
                    continue;
                }

                if (roomMatrix[targetY, targetX] != null)
                // Room already placed in that position, skip that position
                {
                    GD.Print($"Room already placed at ({targetX}, {targetY}), cannot place cave room '{chosenCaveStartRoom}' there.");
                    continue;
                }

                // ExpandCaveRoom checks OccupiedRoomPositions, which here may still list cells
                // from an earlier full generation. Cells listed there are skipped by the walk and
                // filled later by this loop's scan instead.
                PlaceRoom(targetX, targetY, chosenCaveStartRoom, roomMatrix); // This is a room we placed dynamically, so no adjacency rules

                // Random walk to connect these up
                ExpandCaveRoom(chosenCaveStartRoom, targetX, targetY, caveRoomTagArray, roomMatrix);

                // Find a new random unfilled cave room with which to start a new random walk, which we'll do until there are no unfilled cave rooms left
                randomUnfilledCaveRoom = FindRandomUnfilledRoomInStrata(roomMatrix, CAVES_HI_LEVEL /*13*/, CAVES_LO_LEVEL /*14*/);
            }
            while (randomUnfilledCaveRoom != null);

            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                // Stamps both cave rows; null cells, which remain if the loop returned early, are
                // skipped by PlaceRoomAtRuntime.
                ProcGen_3.PlaceRoomAtRuntime(x, CAVES_HI_LEVEL, roomMatrix[CAVES_HI_LEVEL, x]);
                ProcGen_3.PlaceRoomAtRuntime(x, CAVES_LO_LEVEL, roomMatrix[CAVES_LO_LEVEL, x]);
            }
        }

        /// <summary>
        /// Rebuilds and stamps the two city rows using the same piece building and fitting as
        /// CreateRoomMatrix, with fresh NPC columns.
        /// </summary>
        public static void GenerateBiome2AtRuntime()
        {
            // Pick all rooms with tag "City" and create a randomized array

            string[] cityRoomTagArray = GetRoomNamesWithTag("City");

            if (cityRoomTagArray.Length == 0)
            {
                GD.PrintErr("No rooms found with tag 'City', cannot place city rooms.");
                return;
            }

            string[,] roomMatrix = new string[CurrentPlanetSettings.RoomsTall, CurrentPlanetSettings.RoomsWide];

            // place city npc rooms
            int npcCityHiX = Godot.GD.RandRange(8, 24);
            int npcCityLoX = Godot.GD.RandRange(8, 24);
            PlaceRoom(npcCityHiX, CITY_HI_LEVEL /*15*/, "city_pocket_hi_npc", roomMatrix);
            PlaceRoom(npcCityLoX, CITY_LO_LEVEL /*16*/, "city_pocket_lo_npc", roomMatrix);

            List<CityProcgenPiece> cityProcgenPieceArray = new();
            List<string> cityRoomNamesRemaining = cityRoomTagArray.ToList();
            while (cityRoomNamesRemaining.Count > 0) // Each iteration is 1 new piece of city
            {
                // Pick a random city room to start with
                List<(Vector2I, ProcGenRoom)> roomsInThisPiece = new List<(Vector2I, ProcGenRoom)>();
                string randomCityRoom = Utils.Random(cityRoomNamesRemaining);
                cityRoomNamesRemaining = cityRoomNamesRemaining.Where(r => r != randomCityRoom).ToList(); // Remove the room we just picked
                ProcGenRoom randomCityProcGenRoom = ProcGenRooms.Data[randomCityRoom];
                if (randomCityProcGenRoom == null)
                {
                    GD.PrintErr("No room found with name '" + randomCityRoom + "', skipping.");
                    continue;
                }
                Vector2I randomCityRoomOffset = new Vector2I(0, 0); // Start at 0,0 for the first room
                roomsInThisPiece.Add((randomCityRoomOffset, randomCityProcGenRoom));

                if (randomCityProcGenRoom.RequiresAnySpecificAdjacentRooms)
                {
                    GD.Print("Expanding city room piece starting with '" + randomCityProcGenRoom.Name + "'...");
                    // Expand the city room to the left, right, up, and down
                    ExpandCityRoom(randomCityRoomOffset, randomCityProcGenRoom, roomsInThisPiece, ref cityRoomNamesRemaining);

                }

                GD.Print($"Finished expanding city room piece with {roomsInThisPiece.Count} rooms, and following offsets: {string.Join(", ", roomsInThisPiece.Select(r => $"({r.Item1.X},{r.Item1.Y}:'{r.Item2.Name}')"))}");
                // Determine the min/max X and Y offsets
                int minOffsetX = roomsInThisPiece.Min(r => r.Item1.X);
                int maxOffsetX = roomsInThisPiece.Max(r => r.Item1.X);
                int minOffsetY = roomsInThisPiece.Min(r => r.Item1.Y);
                int maxOffsetY = roomsInThisPiece.Max(r => r.Item1.Y);

                // Calculate width and height of this piece
                int pieceWidth = maxOffsetX - minOffsetX + 1;
                int pieceHeight = maxOffsetY - minOffsetY + 1;
                // Create a new CityProcgenPiece and pop these rooms into it, with all the room offsets shifted so the piece starts at 0,0
                CityProcgenPiece cityProcgenPiece = new CityProcgenPiece(pieceWidth, pieceHeight);
                foreach (var room in roomsInThisPiece)
                {
                    Vector2I offset = room.Item1;
                    ProcGenRoom roomData = room.Item2;
                    int shiftedOffsetX = offset.X - minOffsetX;
                    int shiftedOffsetY = offset.Y - minOffsetY;
                    cityProcgenPiece.AddRoom(roomData, shiftedOffsetX, shiftedOffsetY);
                }
                cityProcgenPieceArray.Add(cityProcgenPiece);

                GD.Print($"Created CityProcgenPiece {cityProcgenPiece}");
            }
            Vector2I? randomUnfilledCityRoom;
            do
            {
                // Find a random unfilled city room
                randomUnfilledCityRoom = FindRandomUnfilledRoomInStrata(roomMatrix, CITY_HI_LEVEL /*15*/, CITY_LO_LEVEL /*16*/);
                if (randomUnfilledCityRoom != null)
                {
                    if (randomUnfilledCityRoom.Value.Y < CITY_HI_LEVEL || randomUnfilledCityRoom.Value.Y > CITY_LO_LEVEL)
                    {
                        GD.PrintErr($"Selected room is out of city strata bounds {randomUnfilledCityRoom.Value}, discarding.");
                        randomUnfilledCityRoom = null;
                    }
                }
                if (randomUnfilledCityRoom == null)
                {
                    GD.PrintErr("No unfilled rooms found in the city strata.");
                    return;
                }

                GD.Print($"Random unfilled city room found at {randomUnfilledCityRoom.Value}");
                int targetX = randomUnfilledCityRoom.Value.X;
                int targetY = randomUnfilledCityRoom.Value.Y;
                var cityPiecesThatFit = new List<CityProcgenPiece>();
                // Check every city piece in the array to see if it fits in the unfilled city room
                // You can miss some spots this way if their position is split up by city park or w/e.
                foreach (var cityPiece in cityProcgenPieceArray)
                {
                    bool fitsInPlace = true;
                    for (int y = 0; y < cityPiece.Height; y++)
                    {
                        for (int x = 0; x < cityPiece.Width; x++)
                        {
                            int targetXAlignedWithOriginAtTopLeftOfPiece = targetX + x;
                            int targetYAlignedWithOriginAtTopLeftOfPiece = targetY + y;
                            if (targetXAlignedWithOriginAtTopLeftOfPiece < 0 || targetXAlignedWithOriginAtTopLeftOfPiece >= roomMatrix.GetLength(1) || targetYAlignedWithOriginAtTopLeftOfPiece < 0 || targetYAlignedWithOriginAtTopLeftOfPiece >= roomMatrix.GetLength(0))
                            {
                                fitsInPlace = false;
                                break;
                            }
                            // Check if the room in the piece is not null, and if it fits with the current room matrix
                            if (cityPiece.Rooms[x, y] != null)
                            {
                                // check if the room's Hi/Lo tag corresponds with the city strata at this position
                                ProcGenRoom cityRoom = cityPiece.Rooms[x, y];
                                if (!(targetYAlignedWithOriginAtTopLeftOfPiece == CITY_HI_LEVEL /*15*/ && cityRoom.Tags.Contains("Hi")
                                    || targetYAlignedWithOriginAtTopLeftOfPiece == CITY_LO_LEVEL /*16*/ && cityRoom.Tags.Contains("Lo")))
                                {
                                    fitsInPlace = false;
                                    break;
                                }

                                if (!string.IsNullOrEmpty(roomMatrix[targetYAlignedWithOriginAtTopLeftOfPiece, targetXAlignedWithOriginAtTopLeftOfPiece]))
                                {
                                    fitsInPlace = false;
                                    break; // Room already occupied
                                }
                            }
                        }
                        if (!fitsInPlace) break; // Early exit if it doesn't fit
                    }
                    if (fitsInPlace)
                    {
                        cityPiecesThatFit.Add(cityPiece);
                    }
                }

                // Do any fit here
                if (cityPiecesThatFit.Count > 0)
                {
                    // Select a random city piece that fits
                    var selectedCityPiece = Utils.Random(cityPiecesThatFit);

                    // Place all the rooms in the selected city piece
                    for (int x = 0; x < selectedCityPiece.Width; x++)
                    {
                        for (int y = 0; y < selectedCityPiece.Height; y++)
                        {
                            int placementX = targetX + x;
                            int placementY = targetY + y;
                            if (selectedCityPiece.Rooms[x, y] != null)
                            {
                                GD.Print($"Placing room '{selectedCityPiece.Rooms[x, y].Name}' at ({placementX}, {placementY})");
                                PlaceRoom(placementX, placementY, selectedCityPiece.Rooms[x, y].Name, roomMatrix);
                            }
                        }
                    }
                }
                else
                {
                    // Any remaining null cells are skipped when the rows are stamped below.
                    GD.PrintErr("No fitting city pieces found for placement.");
                    break; // No fitting pieces, exit the loop
                }
                // Repeat until no unfilled city rooms are found
                randomUnfilledCityRoom = FindRandomUnfilledRoomInStrata(roomMatrix, CITY_HI_LEVEL /*15*/, CITY_LO_LEVEL /*16*/);
            }
            while (randomUnfilledCityRoom != null);

            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                // Stamps both city rows, column by column.
                ProcGen_3.PlaceRoomAtRuntime(x, CITY_HI_LEVEL, roomMatrix[CITY_HI_LEVEL, x]);
                ProcGen_3.PlaceRoomAtRuntime(x, CITY_LO_LEVEL, roomMatrix[CITY_LO_LEVEL, x]);
            }
        }

        /// <summary>
        /// Recomputes the Biome 3 tag matrix and stamps a matching room into each cell of rows
        /// 17–19; a cell with no matching room is left unchanged in the simulation.
        /// </summary>
        public static void GenerateBiome3AtRuntime()
        {

            var biome3RoomTagMatrix = GenerateBiome3RoomTagMatrix();
            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                for (int y = 0; y < 3; y++) // 3 sections of Biome3
                {
                    // The tag matrix already puts the Biome3 tag on every cell, so only Biome 3
                    // rooms can match.
                    var tags = biome3RoomTagMatrix[x, y].ToArray();
                    var roomsWithSpecifiedTags = GetRoomNamesWithAllTags(tags);
                    Vector2I roomCoords = new Vector2I(x, DARK_HI_LEVEL + y);
                    if (roomsWithSpecifiedTags.Length > 0)
                    {
                        string chosenRoom = Utils.Random(roomsWithSpecifiedTags);
                        PlaceRoomAtRuntime(roomCoords.X, roomCoords.Y, chosenRoom);
                    }
                }
            }
        }

        /// <summary>
        /// Restamps lava cave rows 20–23 with the same tower and non-tower rules as
        /// CreateRoomMatrix, then lava_room on row 24. A column with no matching room keeps
        /// whatever the simulation already had there.
        /// </summary>
        public static void GenerateBiome4AtRuntime()
        {
            // The same test as the local function in CreateRoomMatrix: columns 2, 6, …, 30.
            System.Func<int, bool> isTowerXValue = (value) => value % 4 == 2;
            string lavaCaveTag = "LavaCaves";

            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                // Y==23, which is 3 rooms up from the plate layer
                if (isTowerXValue(x))
                {
                    string[] roomsWithTags = GetRoomNamesWithAllTags(lavaCaveTag, "Y4", "Intersection");
                    if (roomsWithTags.Length > 0)
                    {
                        string chosenRoom = Utils.Random(roomsWithTags);
                        PlaceRoomAtRuntime(x, LAVA_LO_LEVEL, chosenRoom);
                    }
                    else
                    {
                        GD.PrintErr($"No rooms found with tags '{lavaCaveTag}', 'Y4', and 'Intersection', cannot place intersection room at ({x}, 23)");
                    }
                }
                else
                {
                    string[] roomsWithTags = GetRoomNamesWithAllTags(lavaCaveTag, "Y4", "Hallway");
                    if (roomsWithTags.Length > 0)
                    {
                        string chosenRoom = Utils.Random(roomsWithTags);
                        PlaceRoomAtRuntime(x, LAVA_LO_LEVEL, chosenRoom);
                    }
                    else
                    {
                        GD.PrintErr($"No rooms found with tags '{lavaCaveTag}', 'Y4', and 'Hallway', cannot place hallway room at ({x}, 23)");
                    }
                }
            }


            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                // Y==22, which is 2 rooms up from the plate layer
                if (isTowerXValue(x))
                {
                    string[] roomsWithTags = GetRoomNamesWithAllTags(lavaCaveTag, "Y3", "Tower");
                    if (roomsWithTags.Length > 0)
                    {
                        string chosenRoom = Utils.Random(roomsWithTags);
                        PlaceRoomAtRuntime(x, 22, chosenRoom);
                    }
                    else
                    {
                        GD.PrintErr($"No rooms found with tags '{lavaCaveTag}', 'Y3', and 'Tower', cannot place tower room at ({x}, 22)");
                    }
                }
                else
                {
                    string[] roomsWithTags = GetRoomNamesWithAllTags(lavaCaveTag, "Y3", "Lake");
                    if (roomsWithTags.Length > 0)
                    {
                        string chosenRoom = Utils.Random(roomsWithTags);
                        PlaceRoomAtRuntime(x, 22, chosenRoom);
                    }
                    else
                    {
                        GD.PrintErr($"No rooms found with tags '{lavaCaveTag}', 'Y3', and 'Lake', cannot place lava cave room at ({x}, 22)");
                    }
                }
            }


            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                // Y==21, which is 1 room up from the plate layer
                if (isTowerXValue(x))
                {
                    string[] roomsWithTags = GetRoomNamesWithAllTags(lavaCaveTag, "Y2", "Tower");
                    if (roomsWithTags.Length > 0)
                    {
                        string chosenRoom = Utils.Random(roomsWithTags);
                        PlaceRoomAtRuntime(x, 21, chosenRoom);
                    }
                    else
                    {
                        GD.PrintErr($"No rooms found with tags '{lavaCaveTag}', 'Y2', and 'Tower', cannot place tower room at ({x}, 21)");
                    }
                }
                else
                {
                    string[] roomsWithTags = GetRoomNamesWithAllTags(lavaCaveTag, "Y2", "Islands");
                    if (roomsWithTags.Length > 0)
                    {
                        string chosenRoom = Utils.Random(roomsWithTags);
                        PlaceRoomAtRuntime(x, 21, chosenRoom);
                    }
                    else
                    {
                        GD.PrintErr($"No rooms found with tags '{lavaCaveTag}', 'Y2', and 'Islands', cannot place lava cave room at ({x}, 21)");
                    }
                }
            }


            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                // Y==20, which is the top of the lava caves (right above the plate layer)
                if (isTowerXValue(x))
                {
                    string[] roomsWithTags = GetRoomNamesWithAllTags(lavaCaveTag, "Y1", "Tower");
                    if (roomsWithTags.Length > 0)
                    {
                        string chosenRoom = Utils.Random(roomsWithTags);
                        PlaceRoomAtRuntime(x, 20, chosenRoom);
                    }
                    else
                    {
                        GD.PrintErr($"No rooms found with tags '{lavaCaveTag}', 'Y1', and 'Tower', cannot place tower room at ({x}, 20)");
                    }
                }
                else
                {
                    string[] roomsWithTags = GetRoomNamesWithAllTags(lavaCaveTag, "Y1", "Ceiling");
                    if (roomsWithTags.Length > 0)
                    {
                        string chosenRoom = Utils.Random(roomsWithTags);
                        PlaceRoomAtRuntime(x, 20, chosenRoom);
                    }
                    else
                    {
                        GD.PrintErr($"No rooms found with tags '{lavaCaveTag}', 'Y1', and 'Ceiling', cannot place ceiling room at ({x}, 20)");
                    }
                }
            }


            // Only row 24 is restamped with lava_room here.
            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                // Y==24, the lava row
                PlaceRoomAtRuntime(x, 24, "lava_room");
            }
        }


        /// <summary>
        /// Rebuilds space rows 8 and 9 from a walk seeded by the saved world's name, then stamps
        /// them. When Utils.StringToSeed yields the seed that was passed to GenerateWorldAsync, the
        /// same room data gives the same walk and therefore the same space rooms as at world
        /// creation.
        /// </summary>
        public static void GenerateBiome5AtRuntime()
        {
            GD.Print("Generating space rooms.");

            int dynamicSpaceSeed = Utils.StringToSeed(Game.SaveData_World.Name);
            string spaceRoomsTag = "Space";
            string[] spaceRooms = GetRoomNamesWithAllTags(spaceRoomsTag);
            int randomWalkLength = 2 * CurrentPlanetSettings.RoomsWide;
            int[] space1RandomWalk = Utils.GenerateRandomWalk(spaceRooms.Length, randomWalkLength, dynamicSpaceSeed);
            int walkCycleCounter = 0;

            for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
            {
                // Y==8, which is right after the atmosphere
                if (spaceRooms.Length > 0)
                {
                    // Uses the same interleaving as CreateRoomMatrix: step 2x for row 8 and step
                    // 2x + 1 for row 9.
                    PlaceRoomAtRuntime(x, SPACE_HI_LEVEL, spaceRooms[space1RandomWalk[walkCycleCounter % space1RandomWalk.Length]]);
                }
                else
                {
                    GD.PrintErr($"No rooms found with tags '{spaceRoomsTag}', cannot place intersection room at ({x}, {SPACE_HI_LEVEL /*8*/})");
                    PlaceRoomAtRuntime(x, SPACE_HI_LEVEL, EMPTY_ROOM);
                }

                walkCycleCounter++;

                if (spaceRooms.Length > 0)
                {
                    PlaceRoomAtRuntime(x, SPACE_LO_LEVEL, spaceRooms[space1RandomWalk[walkCycleCounter % space1RandomWalk.Length]]);
                }
                else
                {
                    GD.PrintErr($"No rooms found with tags '{spaceRoomsTag}', cannot place intersection room at ({x}, {SPACE_LO_LEVEL /*9*/})");
                    PlaceRoomAtRuntime(x, SPACE_LO_LEVEL, EMPTY_ROOM);
                }

                walkCycleCounter++;
            }

            GD.Print("Placed all space rooms.");
        }

        /// <summary>
        /// Stamps one named room into the live simulation's material and heat maps at room (roomX,
        /// roomY). Null or empty names are logged and skipped, so callers can pass matrix cells
        /// that were never filled.
        /// </summary>
        public static void PlaceRoomAtRuntime(int roomX, int roomY, string roomName)
        {
            if (String.IsNullOrEmpty(roomName))
            {
                GD.PrintErr($"No room name provided for placement at ({roomX}, {roomY}), skipping.");
                return;
            }
            ProcGenRoom chosenRoomObject = ProcGenRooms.Data[roomName];
            if (chosenRoomObject == null)
            {
                GD.PrintErr("No room found with name '" + roomName + "', skipping.");
                return;
            }
            GD.Print($"Placing room '{chosenRoomObject.Name}' at ({roomX}, {roomY})");
            RectInt destinationExtents = new RectInt(roomX * ROOM_WIDTH, roomY * ROOM_HEIGHT, ROOM_WIDTH, ROOM_HEIGHT);
            // Field.Width serves as the row width of the live maps here, as the world width does
            // for the arrays built in GenerateWorldAsync.
            chosenRoomObject.Apply(Simulation.CurrentState.Field.MaterialTypeIdMap, Simulation.CurrentState.Field.HeatMap, Simulation.CurrentState.Field.Width, destinationExtents);
        }
    }
}
