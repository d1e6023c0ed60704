using Godot;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;


namespace Atomcraft
{
    /// <summary>
    /// Builds a room-name matrix and then fills the cell maps from it. The placement lists and
    /// counts are static, so only one generation should run at a time.
    /// </summary>
    public static class ProcGen_2
    {
        // Room dimensions in cells.
        public const int ROOM_WIDTH = 192;
        public const int ROOM_HEIGHT = 192;
        public const int HALF_WIDTH = 96;
        public const int HALF_HEIGHT = 96;
        public const int QUARTER_WIDTH = 48;
        public const int QUARTER_HEIGHT = 48;
        public const int EIGHTH_WIDTH = 24;
        public const int EIGHTH_HEIGHT = 24;

        // The width of the world in rooms.
        public const int WORLD_WIDTH_IN_ROOMS = 32;

        // The width of the world in cells.
        public const int WORLD_WIDTH_IN_CELLS = 6144;


        // This variable is for restricting which rows rooms with certain tags can be placed in.
        private static Dictionary<string, Vector2I> StrataTagToDepthRange = null;


        /// <summary>
        /// Returns the room-aligned rectangle that holds a world cell, using the fixed 192 by 192
        /// room size.
        /// </summary>
        public static RectInt GetExtentsOfRoomContainingCoords(Vector2I worldCoords)
        {
            // First, calculate the room's grid position by dividing world coordinates by room dimensions
            int roomGridX = (int)(worldCoords.X / (float)ROOM_WIDTH);
            // Casting to int truncates toward zero, so a coordinate of (200, 400) gives grid (1,
            // 2) and the rectangle (192, 384, 192, 192). Negative coordinates above -192 also
            // truncate to grid 0.
            int roomGridY = (int)(worldCoords.Y / (float)ROOM_HEIGHT);

            // Return the RectInt (Rect2I in Godot terms)
            return new RectInt(
                roomGridX * ROOM_WIDTH,
                roomGridY * ROOM_HEIGHT,
                ROOM_WIDTH,
                ROOM_HEIGHT
            );
        }

        #region Init

        // In the beginning there were rooms.
        public static ProcGenPlanetSettings CurrentPlanetSettings { get; private set; }


        // A dictionary that maps tags to lists of ProcGenRooms that have that tag.
        public static Dictionary<string, List<ProcGenRoom>> ProcGenRoomsByTag { get; private set; }


        /// <summary>
        /// Must run before CreateRoomMatrix or either GenerateWorld method, because those read
        /// CurrentPlanetSettings, ProcGenRoomsByTag and StrataTagToDepthRange.
        /// </summary>
        public static void Init()
        {
            // Set up the current planet settings.
            CurrentPlanetSettings = new ProcGenPlanetSettings()
            {
                RoomsTall = WORLD_WIDTH_IN_ROOMS,
                RoomsWide = WORLD_WIDTH_IN_ROOMS,

                DefaultStrataRoomTags = new Dictionary<int, string>()
                {
                    // Depth can be anything from 0 to 31.
                    { 12, "Surface" },
                    { 13, "Crust" },
                    { 14, "Subsurface" },
                    { 15, "Caves1" },
                    { 19, "Caves2" },
                    { 23, "Caves3" },
                    { 27, "Caves4" },
                    { 31, "Magma" },
                },

                // No hard coded rooms.
                RequiredRooms = new List<string>(),
            };

            // Populate the tags.
            // This just happens to be a good time to do this.
            PopulateTags();

            // Associate strata tags with rooms.
            AssociateRoomsWithTags();

            // Calculate for each strata tag, the range of rows that they can be placed in.
            CompileDepthRangesForStrataTags();
        }


        #endregion



        #region GenerateWorldAsync


        // This returns all three pieces of data that must be saved when saving the world, except for SaveData_Miscellaneous.
        public static async Task<(SaveData_Map, short[], int, short[])> GenerateWorldAsync()
        {
            // Create the room matrix.
            string[,] roomMatrix = CreateRoomMatrix();

            // Get the coordinates of the start room.
            Vector2I startRoomCoords = GetCoordsOfStartRoom(roomMatrix);

            // Depth is the Y value plus three quarters of a room, and then horizontal center.
            Vector2I shipPosInCells = new Vector2I(
                (int)(((startRoomCoords.X * ROOM_WIDTH) + HALF_WIDTH) * 8f), 
                (int)(((startRoomCoords.Y * ROOM_HEIGHT) + HALF_HEIGHT + QUARTER_HEIGHT) * 8f));


            // Create the SaveData_Map object and fill that out.
            SaveData_Map saveDataMap = new SaveData_Map()
            {
                RoomMatrix = roomMatrix,

                SpaceshipPosition = shipPosInCells,

            };

            // Get some constants.
            int worldWidth = CurrentPlanetSettings.RoomsWide * ROOM_WIDTH;
            // With both dimensions at 32 rooms, this is 32 * 192 = 6144 cells.
            int worldHeight = CurrentPlanetSettings.RoomsTall * ROOM_HEIGHT;

            // The arrays to fill.
            short[] materialTypeIdMap = new short[worldWidth * worldHeight];
            // Each map holds 32 * 192 = 6144 cells per side, so 6144 * 6144 = 37,748,736 shorts,
            // about 75 MB per array.
            short[] heatMap = new short[worldWidth * worldHeight];

            // Every material cell starts at -1. Cells that no room writes keep that value, while
            // the heat map stays at its default of zero.
            for (int i = 0; i < materialTypeIdMap.Length; i++)
            {
                materialTypeIdMap[i] = -1;
            }


			// Iterate through roomMatrix.
			for (int y = 0; y < CurrentPlanetSettings.RoomsTall; y++)
			{
				for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
				{
					// Get the room name.
					string roomName = roomMatrix[y, x];

					// If there is a room name.
					if (!string.IsNullOrEmpty(roomName))
					{
						// Get the room.
						ProcGenRoom procGenRoom = ProcGenRooms.Data[roomName];

						// If the room exists.
						if (procGenRoom != null)
						{
							// Get the room extents.
							RectInt roomExtents = new RectInt(x * ROOM_WIDTH, y * ROOM_HEIGHT, ROOM_WIDTH, ROOM_HEIGHT);

							// Apply the room.
							procGenRoom.Apply(materialTypeIdMap, heatMap, worldWidth, roomExtents);

							// Calculate row size.
							int thisRow = y * CurrentPlanetSettings.RoomsWide + x + 1;
							// thisRow counts rooms in row-major order starting from 1, so the last
							// cell gives exactly 1.0. For example, x = 5 and y = 2 on a 32-wide
							// grid gives 70 / 1024.
							int numRows = CurrentPlanetSettings.RoomsWide * CurrentPlanetSettings.RoomsTall;

							// Calculate progress as a float between 0.0 and 1.0.
							float progress = (float)thisRow / (float)numRows;

							// Update the loading screen progress.
							LoadingScreen.Instance.SetProgress(progress);

							// Yielding one process frame lets the loading screen redraw. It only
							// happens when the count is a multiple of 15 and that cell held a
							// room, so empty cells can stretch the gap between yields.
							const int pauseRackRooms = 15;

							// Await a process frame after X rows.
							if ((thisRow % pauseRackRooms) == 0)
							{
								// Acts as a yield.
								await Game.Instance.GetTree().ToSignal(Game.Instance.GetTree(), SceneTree.SignalName.ProcessFrame);
							}
						}
					}
				}
			}

            // Return the save data and arrays.
            return (saveDataMap, materialTypeIdMap, worldWidth, heatMap);
		}


        #endregion



        #region GenerateWorld


        // This returns SaveData_Map and sets the array.
        // The array must be passed to Sim.
        public static SaveData_Map GenerateWorld(out short[] materialTypeIdMap, out short[] heatMap, out int worldWidth)
        {
            // Create the room matrix.
            string[,] roomMatrix = CreateRoomMatrix();

            // Get the coordinates of the start room.
            Vector2I startRoomCoords = GetCoordsOfStartRoom(roomMatrix);
            
            // Depth is the Y value plus three quarters of a room, and then horizontal center.
            Vector2I shipPosInCells = new Vector2I(
                (int)(((startRoomCoords.X * ROOM_WIDTH) + HALF_WIDTH) * 8f), 
                (int)(((startRoomCoords.Y * ROOM_HEIGHT) + HALF_HEIGHT + QUARTER_HEIGHT) * 8f));


            // Create the SaveData_Map object and fill that out.
            SaveData_Map saveDataMap = new SaveData_Map()
            {
                RoomMatrix = roomMatrix,

                SpaceshipPosition = shipPosInCells,

            };

            // Get some constants.
            worldWidth = CurrentPlanetSettings.RoomsWide * ROOM_WIDTH;
            // With both dimensions at 32 rooms, this is 32 * 192 = 6144 cells.
            int worldHeight = CurrentPlanetSettings.RoomsTall * ROOM_HEIGHT;

            // The arrays to fill.
            materialTypeIdMap = new short[worldWidth * worldHeight];
            heatMap = new short[worldWidth * worldHeight];

            for (int i = 0; i < materialTypeIdMap.Length; i++)
            {
                // Every material cell starts at -1, and cells that no room writes keep that value.
                materialTypeIdMap[i] = -1;
            }


            // Iterate through roomMatrix.
            for (int y = 0; y < CurrentPlanetSettings.RoomsTall; y++)
            {
                for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
                {
                    // Get the room name.
                    string roomName = roomMatrix[y, x];

                    // If there is a room name.
                    if (!string.IsNullOrEmpty(roomName))
                    {
                        // Get the room.
                        ProcGenRoom procGenRoom = ProcGenRooms.Data[roomName];

                        // If the room exists.
                        if (procGenRoom != null)
                        {
                            // Get the room extents.
                            RectInt roomExtents = new RectInt(x * ROOM_WIDTH, y * ROOM_HEIGHT, ROOM_WIDTH, ROOM_HEIGHT);

                            // Apply the room.
                            procGenRoom.Apply(materialTypeIdMap, heatMap, WORLD_WIDTH_IN_CELLS, roomExtents);
                        }
                    }
                }
            }

            // Return the save data.
            return saveDataMap;
        }


        #endregion



        #region CreateRoomMatrix




        // Takes settings as input.
        // Creates and populates a room matrix with room names.
        // This is the only significant output of ProcGen.
        public static string[,] CreateRoomMatrix()
        {
            // Debugging.
            GD.Print("ProcGen_2->CreateRoomMatrix: Creating room matrix...");
            
            
            // Initialize the room name to count dictionary.s
            RoomNameToCount = new Dictionary<string, int>();


            // Create the room matrix.
            string[,] roomMatrix = new string[CurrentPlanetSettings.RoomsTall, CurrentPlanetSettings.RoomsWide];

            // Iterate through the room matrix.
            for (int y = 0; y < CurrentPlanetSettings.RoomsTall; y++)
            {
                for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
                {
                    // Start with default strata room tag based on y coordinate using GetStrataTagForDepth
                    string strataTag = CurrentPlanetSettings.GetStrataTagForDepth(y);

                    // If there is no strata tag for this depth, skip it.
                    if (strataTag == null)
                    {
                        // Rows without a strata tag are stored as empty strings, which the
                        // generation loops skip.
                        roomMatrix[y, x] = "";
						continue;
					}


					// Check that "Default" and "strataTag" are in the dictionary.
					if (ProcGenRoomsByTag.TryGetValue("Default", out List<ProcGenRoom> defaultRooms) &&
                        ProcGenRoomsByTag.TryGetValue(strataTag, out List<ProcGenRoom> strataRooms))
                    {
                        // Find rooms that have both "Default" and the strata tag
                        List<ProcGenRoom> commonRooms = new List<ProcGenRoom>();
                        foreach (ProcGenRoom room in strataRooms)
                        {
                            if (room.Tags.Contains("Default"))
                            {
                                commonRooms.Add(room);
                            }
                        }

                        if (commonRooms.Count > 0)
                        {
                            // Create a list with one of each index.
                            List<int> indices = Utils.GetRandomOrdering(commonRooms.Count);
                            
                            // Find first index from indices that hasn't reached its maximum count
                            bool foundValidRoom = false;
                            foreach (int idx in indices)
                            {
                                ProcGenRoom candidateRoom = commonRooms[idx];
                                
                                // Check if room has reached its maximum count
                                if (!RoomNameToCount.ContainsKey(candidateRoom.Name))
                                {
                                    RoomNameToCount[candidateRoom.Name] = 0;
                                }
                                
                                // A MaxCount of zero or less means there is no limit. Counts are
                                // reset at the start of each CreateRoomMatrix call.
                                if (candidateRoom.MaxCount > 0 && RoomNameToCount[candidateRoom.Name] >= candidateRoom.MaxCount)
                                {
                                    GD.Print($"Skipping room '{candidateRoom.Name}' at ({x}, {y}) because it has reached its maximum count of {candidateRoom.MaxCount}");
                                    continue; // Skip this room and try the next one
                                }
                                
                                // This room is valid, use it
                                RoomNameToCount[candidateRoom.Name]++;
                                roomMatrix[y, x] = candidateRoom.Name;
                                foundValidRoom = true;
                                break;
                            }
                            
                            // This is reached only when every candidate has hit its MaxCount, and
                            // the cell is then left empty.
                            if (!foundValidRoom)
                            {
                                // All rooms in the strata tag position have reached their maximum count
                                GD.PrintErr($"No suitable room found with both 'Default' and '{strataTag}' tags at position ({x}, {y}), leaving empty.");
                                roomMatrix[y, x] = "";
                                continue;
                            }
                        }
                        else
                        {
                            // No rooms have both "Default" and strata tag, leave empty.
                            roomMatrix[y, x] = "";
                            continue;
                        }
                    }
                }
            }


            // Set up the array of all unoccupied positions (when there is no room in them) in the room matrix.
            UnoccupiedRoomPositions.Clear();

            // Go through the world.
            for (int y = 0; y < CurrentPlanetSettings.RoomsTall; y++)
            {
                // The unoccupied list is rebuilt from the finished default pass, so it reflects
                // only this matrix.
                for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
                {
                    // If the room position is empty, it's empty.
                    // Or if the room position is "Default", it's empty.
                    // Or if the room position is a room that contains the default tag, the add it.
                    string roomName = roomMatrix[y, x];

                    // Empty cells and cells filled by Default rooms both count as free. Start,
                    // Macguffin and Cave Seed rooms can therefore overwrite default filler.
                    if (string.IsNullOrEmpty(roomName) || roomName == "Default")
                    {
                        UnoccupiedRoomPositions.Add(new Vector2I(x, y));
                    }
                    else
                    {
                        // Get the room.
                        ProcGenRoom room = ProcGenRooms.Data[roomName];

                        // A Default-tagged filler room stays replaceable by the tagged placement
                        // below.
                        if (room != null && room.Tags.Contains("Default"))
                        {
                            UnoccupiedRoomPositions.Add(new Vector2I(x, y));
                        }
                    }
                }
            }


            // Initialize the array of all occupied positions (when there is a room in them) in the room matrix.
            OccupiedRoomPositions = new List<Vector2I>();


            // Iterate through all rooms that have the tag "Start".
            PlaceRoomsWithTag("Start", roomMatrix);

            // Iterate through all rooms that have the tag "Macguffin".
            PlaceRoomsWithTag("Macguffin", roomMatrix);

            // Iterate through all rooms that have the tag "Cave Seed".
            PlaceRoomsWithTag("Cave Seed", roomMatrix);


            // Done.
            return roomMatrix;
        }



        private static List<Vector2I> UnoccupiedRoomPositions = new List<Vector2I>();
        /// <summary>
        /// Only cells written through PlaceRoom are recorded here. Default filler never is, so
        /// expansion can overwrite filler but never a placed room.
        /// </summary>
        private static List<Vector2I> OccupiedRoomPositions = new List<Vector2I>();


        public static Vector2I GetCoordsOfStartRoom(string[,] roomMatrix)
        {
			for (int y = 0; y < roomMatrix.GetLength(0); y++)
			{
                for (int x = 0; x < roomMatrix.GetLength(1); x++)
                {
					// Returns the first Start room in row-major order, scanning top to bottom,
					// then left to right.
					ProcGenRooms.Data.TryGetValue(roomMatrix[y, x], out ProcGenRoom room);

					// If there is no room name, skip.
					if (room != null && room.Tags.Contains("Start"))
					{
                        return new Vector2I(x, y);
					}
				}
			}

			// (-1, -1) means no Start room was found. The ship position then comes out as ((-192 +
			// 96) * 8, (-192 + 144) * 8) = (-768, -384).
			return new Vector2I(-1, -1);
		}


		/// <summary>
		/// Each room carrying targetTag is placed once, at a random free cell inside its strata
		/// rows and its MinX to MaxX columns. Its expansion rules are resolved right after each
		/// placement.
		/// </summary>
		private static void PlaceRoomsWithTag(string targetTag, string[,] roomMatrix)
        {
            // Iterate through all rooms that have the specified tag.
            foreach (ProcGenRoom room in ProcGenRooms.Data.Values)
            {
                if (room.Tags.Contains(targetTag))
                {
                    // Get the strata tag for this room.
                    string strataTag = null;

                    // The first tag that matches a strata tag is the strata tag.
                    foreach (string tag in room.Tags)
                    {
                        // The room's first tag that matches a strata value wins, so tag order
                        // decides the depth band when a room carries several.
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

                    // Get the depth range for this strata tag.
                    // If the strata tag is not in the dictionary, skip this room.
                    if (StrataTagToDepthRange.TryGetValue(strataTag, out Vector2I depthRange))
                    {
                        // Get the min and max X values.
                        int minX = room.MinX ?? 0;
                        // Null bounds default to the full width. Both bounds are inclusive.
                        int maxX = room.MaxX ?? CurrentPlanetSettings.RoomsWide - 1;

                        // Get a list of all unoccupied room positions that are within the depth range and X range.
                        List<Vector2I> validPositions = UnoccupiedRoomPositions.FindAll(pos =>
                            pos.Y >= depthRange.X && 
                            pos.Y <= depthRange.Y && 
                            pos.X >= minX && 
                            pos.X <= maxX);

                        // If there are no valid positions, skip this room.
                        if (validPositions.Count == 0)
                        {
                            GD.PrintErr($"No valid positions found for room '{room.Name}' with strata tag '{strataTag}' in depth range {depthRange} and X range ({minX}, {maxX})");
                            continue;
                        }

						// Choose a random position from the valid positions.
						Vector2I randomPos = validPositions[GD.RandRange(0, validPositions.Count - 1)];
                        int randomX = randomPos.X;
                        int randomY = randomPos.Y;

                        // Place the room at the random position.
                        PlaceRoom(randomX, randomY, room.Name, roomMatrix);

						// Resolve adjacency rules.
						ResolveAdjacencyRules(randomX, randomY, roomMatrix);
                    }
                    else
                    {
                        GD.PrintErr($"No depth range found for strata tag '{strataTag}'");
                        continue;
                    }
                }
            }
        }




        /// <summary>
        /// Writes the name into the matrix and moves the cell from the unoccupied list to the
        /// occupied list. Later placements and expansions rely on that move.
        /// </summary>
        private static void PlaceRoom(int x, int y, string roomName, string[,] roomMatrix)
        {
            // Place the room in the matrix.
            roomMatrix[y, x] = roomName;

            // Remove this position from the unoccupied positions.
            UnoccupiedRoomPositions.Remove(new Vector2I(x, y));

            // Add this position to the occupied positions.
            OccupiedRoomPositions.Add(new Vector2I(x, y));

            // Debugging.
            GD.Print($"Placed '{roomName}' at ({x}, {y})");
        }


        private static bool IsValidRoomPosition(int x, int y)
        {
            // Check if position is within bounds
            bool withinBounds = x >= 0 && x < CurrentPlanetSettings.RoomsWide && 
                               y >= 0 && y < CurrentPlanetSettings.RoomsTall;

            // Check if position is unoccupied
            bool isUnoccupied = !IsRoomOccupied(x, y);

            // The bounds test also stops expansion off the edges, for example y - 1 = -1 at the
            // top row.
            return withinBounds && isUnoccupied;
        }


        /// <summary>
        /// This is a linear search over the occupied list, so its cost grows with the number of
        /// placed rooms.
        /// </summary>
        private static bool IsRoomOccupied(int x, int y)
        {
            // Check if position is in the OccupiedRoomPositions list.
            return OccupiedRoomPositions.Contains(new Vector2I(x, y));
        }

        /// <summary>
        /// SpecificRooms takes precedence and is chosen from without checking the position
        /// constraints. Otherwise a room must carry every RequiredTag and fit any coordinate
        /// bounds. A null result means nothing is placed.
        /// </summary>
        private static string DecideExpansionRoomIdentity(ProcGenExpansionSettings settings, int x, int y)
        {
            // Check if SpecificRooms list contains any values
            if (settings.SpecificRooms != null && settings.SpecificRooms.Count > 0)
            {

				// Randomly choose one
				int randomIndex = Godot.GD.RandRange(0, settings.SpecificRooms.Count - 1);
				string chosenRoom = settings.SpecificRooms[randomIndex];

				return chosenRoom;
            }

            // Get all rooms that have every tag in the RequiredTags list
            if (settings.RequiredTags == null || settings.RequiredTags.Count == 0)
            {
                // With no SpecificRooms and no RequiredTags, the expansion places nothing.
                return null;
            }

            List<ProcGenRoom> validRooms = new List<ProcGenRoom>();

            foreach (var room in ProcGenRooms.Data.Values)
            {
                if (room.Tags != null && room.Tags.Count > 0)
                {
                    bool hasMatchingTag = true;
                    foreach (string roomTag in settings.RequiredTags)
                    {
                        if (!room.Tags.Contains(roomTag))
                        {
                            hasMatchingTag = false;
                            break;
                        }
                    }

                    if (hasMatchingTag)
                    {
                        validRooms.Add(room);
                    }
                }
            }

            // Check if the room has min/max coordinate constraints and filter accordingly
			validRooms.RemoveAll(room => 
			{
			    // Bounds apply only when both MinX and MaxX are set. A single bound on its own is
			    // ignored.
			    if (room.MinX.HasValue && room.MaxX.HasValue)
			    {
			        return x < room.MinX.Value || x > room.MaxX.Value;
			    }

			    return false;
			});

			validRooms.RemoveAll(room => 
			{
			    // Bounds apply only when both MinY and MaxY are set. A single bound on its own is
			    // ignored.
			    if (room.MinY.HasValue && room.MaxY.HasValue)
			    {
			        return y < room.MinY.Value || y > room.MaxY.Value;
			    }

			    return false;
			});

			// Randomly choose one room from the valid options
			if (validRooms.Count > 0)
            {
                int randomIndex = Godot.GD.RandRange(0, validRooms.Count - 1);
                return validRooms[randomIndex].Name;
            }

            return null; // No valid rooms found that match the required tags
        }


        /// <summary>
        /// Expands depth-first in the order up, down, left, right. The recursion ends because each
        /// placed cell joins the occupied list and becomes invalid for further expansion. On a 32
        /// by 32 grid, the depth is bounded by 1024 cells.
        /// </summary>
        private static void ResolveAdjacencyRules(int x, int y, string[,] roomMatrix)
        {
            // Get the room name at this position.
            string roomName = roomMatrix[y, x];
            if (string.IsNullOrEmpty(roomName))
            {
                GD.PrintErr($"No room found at ({x}, {y}), cannot resolve adjacency rules.");
                return;
            }

            // Get the ProcGenRoom object for this room.
            ProcGenRoom room = ProcGenRooms.Data[roomName];

            // Check is non-null, with debug message.
            if (room == null)
            {
                GD.PrintErr($"No room found with name '{roomName}', cannot resolve adjacency rules.");
                return;
            }

            // Read the Up rule.
            ProcGenExpansionSettings upSettings = room.Up;

            // Check to see if the up exists.
            if (upSettings != null)
            {
                // Check for there being an up. Off the top of the world does not count.
                if (IsValidRoomPosition(x, y - 1))
                {
                    // Decide yhe room type for the up room.
                    string upRoomName = DecideExpansionRoomIdentity(upSettings, x, y - 1);

                    // If we have a room to place, place it.
                    if (upRoomName != null)
                    {
                        // The cell is marked occupied before recursing, so the new room cannot
                        // expand back into its parent.
                        PlaceRoom(x, y - 1, upRoomName, roomMatrix);

                        // Resolve adjacency rules for the up room.
                        ResolveAdjacencyRules(x, y - 1, roomMatrix);
                    }
                }
            }

            // Read the down rule.
            ProcGenExpansionSettings downSettings = room.Down;

            // Check to see if the down exists.
            if (downSettings != null)
            {
                // Check for there being a down. Off the bottom of the world does not count.
				if (IsValidRoomPosition(x, y + 1))
				{
					// Decide the room type for the down room.
					string downRoomName = DecideExpansionRoomIdentity(downSettings, x, y + 1);

					// If we have a room to place, place it.
					if (downRoomName != null)
					{
						// The cell is marked occupied before recursing, so the new room cannot
						// expand back into its parent.
						PlaceRoom(x, y + 1, downRoomName, roomMatrix);

						// Resolve adjacency rules for the down room.
						ResolveAdjacencyRules(x, y + 1, roomMatrix);
					}
				}
			}

			// Read the left rule.
			ProcGenExpansionSettings leftSettings = room.Left;

			// Check to see if the left exists.
			if (leftSettings != null)
			{
				// Check for there being a left. Off the left edge of the world does not count.
				if (IsValidRoomPosition(x - 1, y))
				{
					// Decide the room type for the left room.
					string leftRoomName = DecideExpansionRoomIdentity(leftSettings, x - 1, y);

					// If we have a room to place, place it.
					if (leftRoomName != null)
					{
						// The cell is marked occupied before recursing, so the new room cannot
						// expand back into its parent.
						PlaceRoom(x - 1, y, leftRoomName, roomMatrix);

						// Resolve adjacency rules for the left room.
						ResolveAdjacencyRules(x - 1, y, roomMatrix);
					}
				}
			}


			// Read the right rule.
			ProcGenExpansionSettings rightSettings = room.Right;

			// Check to see if the right exists.
			if (rightSettings != null)
			{
				// Check for there being a right. Off the right edge of the world does not count.
				if (IsValidRoomPosition(x + 1, y))
				{
					// Decide the room type for the right room.
					string rightRoomName = DecideExpansionRoomIdentity(rightSettings, x + 1, y);

					// If we have a room to place, place it.
					if (rightRoomName != null)
					{
						// The cell is marked occupied before recursing, so the new room cannot
						// expand back into its parent.
						PlaceRoom(x + 1, y, rightRoomName, roomMatrix);

						// Resolve adjacency rules for the right room.
						ResolveAdjacencyRules(x + 1, y, roomMatrix);
					}
				}
			}
		}


		// Compiles a dictionary that maps every unique string from DefaultStrataRoomTags.Values
		// to the min and max values that exist for that tag through world generation
		private static void CompileDepthRangesForStrataTags()
		{
			// Rebuilt on every Init, and PlaceRoomsWithTag reads it. Init must therefore run
			// before generation.
			StrataTagToDepthRange = new Dictionary<string, Vector2I>();

			// For each row in the world
			for (int y = 0; y < CurrentPlanetSettings.RoomsTall; y++)
			{
				// Get the strata tag for this depth
				string strataTag = CurrentPlanetSettings.GetStrataTagForDepth(y);

				if (strataTag != null)
				{
					// If this strata tag is not yet in our dictionary, add it
					if (!StrataTagToDepthRange.ContainsKey(strataTag))
					{
						// The first row with a given tag sets both min and max. X holds the first
						// row and Y the last row seen.
						StrataTagToDepthRange[strataTag] = new Vector2I(y, y);
					}
					else
					{
						// Update the max value to the current depth
						Vector2I currentRange = StrataTagToDepthRange[strataTag];
						// Vector2I is a struct, so the modified copy must be written back into the
						// dictionary.
						currentRange.Y = y;
						StrataTagToDepthRange[strataTag] = currentRange;
					}
				}
			}
		}



		private static void AssociateRoomsWithTags()
		{
            // Iterate through all rooms.
            foreach (ProcGenRoom room in ProcGenRooms.Data.Values)
            {
                foreach (string tag in room.Tags)
                {
                    // If the tag dictionary does not contain the tag, add it.
                    if (!ProcGenRoomsByTag.ContainsKey(tag))
                    {
                        ProcGenRoomsByTag[tag] = new List<ProcGenRoom>();
                    }

                    // Add the room to the tag dictionary.
                    ProcGenRoomsByTag[tag].Add(room);
                }
            }
        }



		private static void PopulateTags()
        {
            // Set up the dictionary.
            ProcGenRoomsByTag = new Dictionary<string, List<ProcGenRoom>>();

            // Empty tags need lists, too.
            foreach (string tag in CurrentPlanetSettings.DefaultStrataRoomTags.Values)
            {
                // If the tag dictionary does not contain the tag, add it.
                if (!ProcGenRoomsByTag.ContainsKey(tag))
                {
                    // Strata tags get lists even when no room carries them, so the TryGetValue on
                    // strataTag in CreateRoomMatrix succeeds for them.
                    ProcGenRoomsByTag[tag] = new List<ProcGenRoom>();
                }
            }


            // Iterate through all rooms.
            foreach (ProcGenRoom room in ProcGenRooms.Data.Values)
            {
                foreach (string tag in room.Tags)
                {
                    // If the tag dictionary does not contain the tag, add it.
                    if (!ProcGenRoomsByTag.ContainsKey(tag))
                    {
                        ProcGenRoomsByTag[tag] = new List<ProcGenRoom>();
                    }

                    // Add the room to the tag dictionary.
                    ProcGenRoomsByTag[tag].Add(room);
                }
            }
        }


        // Track how many times each room name appears in the matrix.
        private static Dictionary<string, int> RoomNameToCount = new Dictionary<string, int>();


        #endregion

    }
}
