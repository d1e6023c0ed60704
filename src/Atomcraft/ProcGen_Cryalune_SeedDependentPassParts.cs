using Godot;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Atomcraft;

public static partial class ProcGen_Cryalune
{
    // Generate the 2nd biome level at runtime
    public static void GenerateBiome2AtRuntime()
    {
        // Get all rooms with the 'City' tag
        string[] cityRoomNames = GetRoomNamesWithTag("City");

        // Check if we have any city room names
        if (cityRoomNames.Length == 0)
        {
            GD.PrintErr("No rooms found with tag 'City', cannot place city rooms.");
            return;
        }

        // Create an empty room matrix to track the placements
        string[,] roomMatrix = new string[CurrentPlanetSettings.RoomsTall, CurrentPlanetSettings.RoomsWide];

        // These NPC pocket columns are random and unrelated to NpcCityHiX/LoX chosen during world
        // generation. The pockets therefore need not sit where the Dog and Robot NPCs were placed.
        int xPosCityHi = GD.RandRange(8, 24);
        int xPosCityLo = GD.RandRange(8, 24);

        // Place hi city x positions
        PlaceRoom(xPosCityHi, 15, "city_pocket_hi_npc", roomMatrix);
        PlaceRoom(xPosCityLo, 16, "city_pocket_lo_npc", roomMatrix);

        // Initialize the list of city pieces
        List<CityProcgenPiece> cityPieces = new List<CityProcgenPiece>();
        List<string> roomsRemaining = cityRoomNames.ToList();

        // Loop until all rooms are placed
        while (roomsRemaining.Count > 0)
        {
            // List of rooms in this piece, with their offsets
            List<(Vector2I offset, ProcGenRoom room)> roomsInThisPiece = new();

            // Grab a random room name
            var randomCityRoom = Utils.Random(roomsRemaining);
            // Remove it from the list of remaining rooms
            roomsRemaining = roomsRemaining.Where(r => r != randomCityRoom).ToList();

            // The indexer throws on an unknown name, so a missing room never reaches the continue.
            var cityRoom = ProcGenRooms.Data[randomCityRoom];
            if (cityRoom == null)
            {
                GD.PrintErr($"No room found with name '{randomCityRoom}', skipping.");
                continue;
            }

            // at the offset of 0,0 we place this room
            Vector2I currentOffset = new Vector2I(0, 0);
            roomsInThisPiece.Add((currentOffset, cityRoom));

            // See if it has a required adjacency, check its content
            if (cityRoom.RequiresAnySpecificAdjacentRooms)
            {
                GD.Print($"Expanding city room piece starting with '{cityRoom.Name}'...");
                // Recursively expand the city room piece
                ExpandCityRoom(currentOffset, cityRoom, roomsInThisPiece, ref roomsRemaining);
            }

            // Print the room piece
            GD.Print($"Finished expanding city room piece with {roomsInThisPiece.Count} rooms, and following offsets: {string.Join(", ", roomsInThisPiece.Select(r => $"({r.offset.X},{r.offset.Y}:'{r.room.Name}')"))}");

            // Calculate bounding box width and height based on roomsInThisPiece
            int minX = roomsInThisPiece.Min(r => r.offset.X);
            int maxX = roomsInThisPiece.Max(r => r.offset.X);
            int minY = roomsInThisPiece.Min(r => r.offset.Y);
            int maxY = roomsInThisPiece.Max(r => r.offset.Y);

            int width = maxX - minX + 1;
            int height = maxY - minY + 1;

            // Create the city procgen piece
            var cityProcgenPiece = new CityProcgenPiece(width, height);
            // Fill it with the rooms in this piece
            foreach (var (offset, room) in roomsInThisPiece)
            {
                // Apply the offset to get the actual position in the matrix
                var position = new Vector2I(offset.X - minX, offset.Y - minY);
                // Place the room in the matrix
                cityProcgenPiece.AddRoom(room, position.X, position.Y);
            }

            // Add it to the list of city pieces
            cityPieces.Add(cityProcgenPiece);

            // Output piece
            GD.Print($"Created CityProcgenPiece {cityProcgenPiece}");
        }

        // At the end of that cycle, go through world starting at the first unfilled coord on the top city room strata
        Vector2I? pos;
        do
        {
            // Always the first empty cell scanning rows 15 then 16 from the left. The piece's
            // top-left slot is anchored there, so a piece whose top-left slot is null still leaves
            // that cell empty.
            pos = FindRandomUnfilledRoomInStrata(roomMatrix, 15, 16);
            if (pos != null && (pos.Value.Y < 15 || pos.Value.Y > 16))
            {
                GD.PrintErr($"Selected room is out of city strata bounds {pos.Value}, discarding.");
                pos = null;
            }
            if (pos == null)
            {
                GD.PrintErr("No unfilled rooms found in the city strata.");
                return;
            }
            GD.Print($"Random unfilled city room found at {pos.Value}");
            int x = pos.Value.X;
            int y = pos.Value.Y;

            // Try to find a city piece that fits here
            List<CityProcgenPiece> fittingPieces = new List<CityProcgenPiece>();
            foreach (CityProcgenPiece piece in cityPieces)
            {
                // A piece fits only when every slot lies inside the matrix and each filled slot
                // carries Hi on row 15, Lo on row 16, and lands on an empty cell. A filled slot on
                // any other row fails, so taller pieces never fit.
                bool fits = true;
                // Check each slot in the piece relative to (x, y)
                for (int hDiff = 0; hDiff < piece.Height; hDiff++)
                {
                    for (int wDiff = 0; wDiff < piece.Width; wDiff++)
                    {
                        int testX = x + wDiff;
                        int testY = y + hDiff;

                        // bounds check
                        if (testX < 0 || testX >= roomMatrix.GetLength(1) ||
                            testY < 0 || testY >= roomMatrix.GetLength(0))
                        {
                            fits = false;
                            break;
                        }

                        // If piece is non-null at this index, ensure:
                        // 1) y level matches the strata (15 or 16)
                        // 2) location isn't already filled
                        if (piece.Rooms[wDiff, hDiff] != null)
                        {
                            var r = piece.Rooms[wDiff, hDiff];
                            // If it's not level 15 => must be strata 16; vice versa
                            if (!((testY == 15 && r.Tags.Contains("Hi")) ||
                                  (testY == 16 && r.Tags.Contains("Lo"))))
                            {
                                fits = false;
                                break;
                            }

                            // Check if the location is already filled
                            if (!string.IsNullOrEmpty(roomMatrix[testY, testX]))
                            {
                                fits = false;
                                break;
                            }
                        }
                    }

                    if (!fits) break;
                }

                if (fits)
                {
                    fittingPieces.Add(piece);
                }
            }

            // Stop if no piece fits here
            if (fittingPieces.Count == 0)
            {
                GD.PrintErr("No fitting city pieces found for placement.");
                break;
            }

            // If one fits, pick randomly
            var chosenPiece = Utils.Random(fittingPieces);

            // Now place the chosenPiece into roomMatrix at (x, y)
            for (int wDiff = 0; wDiff < chosenPiece.Width; wDiff++)
            {
                for (int hDiff = 0; hDiff < chosenPiece.Height; hDiff++)
                {
                    int testX = x + wDiff;
                    int testY = y + hDiff;
                    if (chosenPiece.Rooms[wDiff, hDiff] != null)
                    {
                        GD.Print(
                            $"Placing room '{chosenPiece.Rooms[wDiff, hDiff].Name}' at ({testX}, {testY})"
                        );
                        PlaceRoom(testX, testY, chosenPiece.Rooms[wDiff, hDiff].Name, roomMatrix);
                    }
                }
            }
        } while (FindRandomUnfilledRoomInStrata(roomMatrix, 15, 16) != null);
        
        // Place the city strata rooms in the world
        for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
        {
            PlaceRoomAtRuntime(x, 15, roomMatrix[15, x]);
            PlaceRoomAtRuntime(x, 16, roomMatrix[16, x]);
        }
    }

    // Generate the 3rd biome level at runtime
    public static void GenerateBiome3AtRuntime()
    {
        var RoomTagMatrix = GenerateBiome3RoomTagMatrix();
        // Now place rooms using the tag matrix
        for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
        {
            for (int y = 0; y < BIOME_3_HEIGHT_IN_ROOMS; y++)
            {
                // Get all possible room names with the exact combination of tags
                string[] possibleRooms = GetRoomNamesWithAllTags(RoomTagMatrix[x, y].ToArray());

                // The coord where we'll place the room
                var roomCoord = new Vector2I(x, 17 + y);
                // Pick a random room name from the possible rooms
                if (possibleRooms.Length > 0)
                {
                    string chosenRoom = Utils.Random(possibleRooms);
                    // Place the room in the matrix
                    PlaceRoomAtRuntime(roomCoord.X, roomCoord.Y, chosenRoom);
                }
            }
        }
    }

    // Generate the 4th biome level at runtime
    public static void GenerateBiome4AtRuntime()
    {
        // Local function to determine if a given x value belongs to a tower column
        bool isTowerXValue(int x)
        {
            // Columns 2, 6, 10, ... 30 are tower columns: 8 of 32.
            return x % 4 == 2;
        }

        // The tag name for lava cave rooms.
        string LAVA_CAVE_TAG = "LavaCaves";

        // ORDER OF OPERATIONS: THE ITERATION ORDER DETERMINES THE FIXED ROOM PLACEMENT!

        // 23) Fill all remaining unfilled rooms on y23 with cave rooms.
        for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
        {
            if (isTowerXValue(x))
            {
                // For towers, choose a *_room_LO_Y4.rox_intersection.rox_*.txt room.
                string[] possibleRooms = GetRoomNamesWithAllTags(LAVA_CAVE_TAG, "Y4", "Intersection");
                if (possibleRooms.Length > 0)
                {
                    string chosen = Utils.Random(possibleRooms);
                    PlaceRoomAtRuntime(x, LAVA_LO_LEVEL, chosen);
                }
                else
                {
                    GD.PrintErr($"No rooms found with tags '{LAVA_CAVE_TAG}', 'Y4', and 'Intersection', cannot place intersection room at ({x}, 23)");
                }
            }
            else
            {
                // For non-tower columns, choose a *_room_LO_Y4.rox_hallway.rox_*.txt room.
                string[] possibleRooms = GetRoomNamesWithAllTags(LAVA_CAVE_TAG, "Y4", "Hallway");
                if (possibleRooms.Length > 0)
                {
                    string chosen = Utils.Random(possibleRooms);
                    PlaceRoomAtRuntime(x, LAVA_LO_LEVEL, chosen);
                }
                else
                {
                    GD.PrintErr($"No rooms found with tags '{LAVA_CAVE_TAG}', 'Y4', and 'Hallway', cannot place hallway room at ({x}, 23)");
                }
            }
        }

        // 22) Fill all remaining unfilled rooms on y22 with cave rooms.
        for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
        {
            if (isTowerXValue(x))
            {
                // For towers, choose a *_room_LO_Y3.rox_tower.rox_*.txt room.
                string[] possibleRooms = GetRoomNamesWithAllTags(LAVA_CAVE_TAG, "Y3", "Tower");
                if (possibleRooms.Length > 0)
                {
                    string chosen = Utils.Random(possibleRooms);
                    PlaceRoomAtRuntime(x, 22, chosen);
                }
                else
                {
                    GD.PrintErr($"No rooms found with tags '{LAVA_CAVE_TAG}', 'Y3', and 'Tower', cannot place tower room at ({x}, 22)");
                }
            }
            else
            {
                // For non-tower columns, choose a *_room_LO_Y3.rox_lake.rox_*.txt room.
                string[] possibleRooms = GetRoomNamesWithAllTags(LAVA_CAVE_TAG, "Y3", "Lake");
                if (possibleRooms.Length > 0)
                {
                    string chosen = Utils.Random(possibleRooms);
                    PlaceRoomAtRuntime(x, 22, chosen);
                }
                else
                {
                    GD.PrintErr($"No rooms found with tags '{LAVA_CAVE_TAG}', 'Y3', and 'Lake', cannot place lava cave room at ({x}, 22)");
                }
            }
        }

        // 21) Fill all remaining unfilled rooms on y21 with cave rooms.
        for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
        {
            if (isTowerXValue(x))
            {
                // For towers, choose a *_room_LO_Y2.rox_tower.rox_*.txt room.
                string[] possibleRooms = GetRoomNamesWithAllTags(LAVA_CAVE_TAG, "Y2", "Tower");
                if (possibleRooms.Length > 0)
                {
                    string chosen = Utils.Random(possibleRooms);
                    PlaceRoomAtRuntime(x, 21, chosen);
                }
                else
                {
                    GD.PrintErr($"No rooms found with tags '{LAVA_CAVE_TAG}', 'Y2', and 'Tower', cannot place tower room at ({x}, 21)");
                }
            }
            else
            {
                // For non-tower columns, choose a *_room_LO_Y2.rox_islands.rox_*.txt room.
                string[] possibleRooms = GetRoomNamesWithAllTags(LAVA_CAVE_TAG, "Y2", "Islands");
                if (possibleRooms.Length > 0)
                {
                    string chosen = Utils.Random(possibleRooms);
                    PlaceRoomAtRuntime(x, 21, chosen);
                }
                else
                {
                    GD.PrintErr($"No rooms found with tags '{LAVA_CAVE_TAG}', 'Y2', and 'Islands', cannot place lava cave room at ({x}, 21)");
                }
            }
        }

        // 20) Fill any remaining unfilled rooms on y20.
        for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
        {
            if (isTowerXValue(x))
            {
                // For towers, choose a *_room_LO_Y1.rox_tower.rox_*.txt room.
                string[] possibleRooms = GetRoomNamesWithAllTags(LAVA_CAVE_TAG, "Y1", "Tower");
                if (possibleRooms.Length > 0)
                {
                    string chosen = Utils.Random(possibleRooms);
                    PlaceRoomAtRuntime(x, 20, chosen);
                }
                else
                {
                    GD.PrintErr($"No rooms found with tags '{LAVA_CAVE_TAG}', 'Y1', and 'Tower', cannot place tower room at ({x}, 20)");
                }
            }
            else
            {
                // For non-tower columns, choose a *_room_LO_Y1.rox_ceiling.rox_*.txt room.
                string[] possibleRooms = GetRoomNamesWithAllTags(LAVA_CAVE_TAG, "Y1", "Ceiling");
                if (possibleRooms.Length > 0)
                {
                    string chosen = Utils.Random(possibleRooms);
                    PlaceRoomAtRuntime(x, 20, chosen);
                }
                else
                {
                    GD.PrintErr($"No rooms found with tags '{LAVA_CAVE_TAG}', 'Y1', and 'Ceiling', cannot place ceiling room at ({x}, 20)");
                }
            }
        }

        // 24) Fill last row.
        for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
        {
            // For all rooms, place lava_room (which contains the MagmaFloor strata).
            PlaceRoomAtRuntime(x, MAGMA_LEVEL, "lava_room");
        }
    }

    // Generate the 5th biome level at runtime
    public static void GenerateBiome5AtRuntime()
    {
        // Generate space rooms
        GD.Print("Generating space rooms.");
        // The walk is seeded from the world name, so loading the same world gives the same space
        // rooms.
        int worldSeed = Utils.StringToSeed(Game.SaveData_World.Name);
        string spaceTag = "Space";
        string[] requiredRoomNames = GetRoomNamesWithAllTags(spaceTag);
        int totalRequiredRooms = 2 * CurrentPlanetSettings.RoomsWide;
        // Generate the walk using the id's of the room variants
        int[] randomIds = Utils.GenerateRandomWalk(requiredRoomNames.Length, totalRequiredRooms, worldSeed);
        int currentIdIndex = 0; // To track the position in randomIds

        for (int x = 0; x < CurrentPlanetSettings.RoomsWide; x++)
        {
            // First row: y8
            if (requiredRoomNames.Length > 0)
            {
                PlaceRoomAtRuntime(x, 8, requiredRoomNames[randomIds[currentIdIndex % randomIds.Length]]);
            }
            else
            {
                GD.PrintErr($"No rooms found with tags '{spaceTag}', cannot place intersection room at ({x}, {8})");
                PlaceRoomAtRuntime(x, 8, EMPTY_ROOM); // Placeholder if no room is found
            }

            currentIdIndex++;

            // Second row: y9
            if (requiredRoomNames.Length > 0)
            {
                PlaceRoomAtRuntime(x, 9, requiredRoomNames[randomIds[currentIdIndex % randomIds.Length]]);
            }
            else
            {
                GD.PrintErr($"No rooms found with tags '{spaceTag}', cannot place intersection room at ({x}, {9})");
                PlaceRoomAtRuntime(x, 9, EMPTY_ROOM); // Placeholder if no room is found
            }

            currentIdIndex++;
        }

        GD.Print("Placed all space rooms.");
    }

    /// <summary>
    /// Writes a room straight into the live simulation maps, skipping the room matrix and the
    /// occupied lists. The row stride comes from WORLD_WIDTH_IN_CELLS, not from
    /// CurrentPlanetSettings.
    /// </summary>
    public static void PlaceRoomAtRuntime(int roomX, int roomY, string roomName)
    {
        // Check if roomName is valid
        if (string.IsNullOrEmpty(roomName))
        {
            GD.PrintErr($"No room name provided for placement at ({roomX}, {roomY}), skipping.");
            return;
        }
        // An unknown name throws KeyNotFoundException here; only a stored null reaches the check
        // below.
        var room = ProcGenRooms.Data[roomName];
        if (room == null)
        {
            GD.PrintErr($"No room found with name '{roomName}', skipping.");
            return;
        }
        GD.Print($"Placing room '{room.Name}' at ({roomX}, {roomY})");

        RectInt room_region = new RectInt(roomX * ROOM_WIDTH, roomY * ROOM_HEIGHT, ROOM_WIDTH, ROOM_HEIGHT);
        room.Apply(
            Simulation.CurrentState.Field.MaterialTypeIdMap,
            Simulation.CurrentState.Field.HeatMap,
            WORLD_WIDTH_IN_CELLS,
            room_region
        );
    }
}
