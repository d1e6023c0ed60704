/*
 * Each frame, shows the local avatar's tile position and room coordinates, adding that room's
 * entry from the saved map's room matrix when a matrix exists. As a side effect, it marks the room
 * the avatar stands in as discovered in the world save.
 */
using Godot;

namespace Atomcraft;

public partial class RoomLabel : Label
{
    public override void _Ready()
    {
        Text = "";
    }

    public override void _Process(double delta)
    {
        if (Avatars.LocalAvatar == null) {
            return;
        }

        var tilepos = Avatars.LocalAvatar.TilePos;
        var roomCoords = Utils.GetRoomCoords(tilepos);
        var roomX = roomCoords.X;
        var roomY = roomCoords.Y;

        // The containment check means DiscoverRoom runs only on the first frame spent in a new
        // room, not on every frame.
        if (Game.SaveData_World != null && !Game.SaveData_World.DiscoveredRooms.Contains(roomCoords)) {
            Game.SaveData_World.DiscoverRoom(roomCoords);
        }

        // A joining client gets no map from the host, so it shows the coordinates only.
        if (Game.SaveData_Map?.RoomMatrix == null) {
            Text = $"({tilepos.X},{tilepos.Y}) [{roomX},{roomY}]";
            return;
        }

        // Clamp into the matrix, where dimension 1 holds X and dimension 0 holds Y: in a 32x32
        // matrix, room X 40 reads column 31 and -2 reads column 0, and the label then shows the
        // clamped values.
        if (roomX < 0) {
            roomX = 0;
        }

        if (roomY < 0) {
            roomY = 0;
        }

        if (roomX >= Game.SaveData_Map.RoomMatrix.GetLength(1)) {
            roomX = Game.SaveData_Map.RoomMatrix.GetLength(1) - 1;
        }

        if (roomY >= Game.SaveData_Map.RoomMatrix.GetLength(0)) {
            roomY = Game.SaveData_Map.RoomMatrix.GetLength(0) - 1;
        }

        if (Game.SaveData_Map != null && Game.SaveData_Map.RoomMatrix != null) {
            Text = Game.SaveData_Map.RoomMatrix[roomY, roomX] + "\n";
            Text += $"({tilepos.X},{tilepos.Y}) [{roomX},{roomY}]";
        }
        else {
            Text = $"({tilepos.X},{tilepos.Y}) [{roomX},{roomY}]";
        }
    }
}
