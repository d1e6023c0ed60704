/*
 * Holds a fixed width-by-height grid of rooms, fills it through a bounds-checked setter and
 * renders it as a text table.
 */
using System;
using Godot;

namespace Atomcraft;

public class CityProcgenPiece
{
    public ProcGenRoom[,] Rooms { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }

    public CityProcgenPiece(int width, int height)
    {
        Width = width;
        Height = height;
        Rooms = new ProcGenRoom[width, height];
    }

    public void AddRoom(ProcGenRoom room, int x, int y)
    {
        // Out-of-range positions throw. A room already in the cell is replaced without notice.
        if (x < 0 || x >= Width || y < 0 || y >= Height)
            throw new ArgumentOutOfRangeException("Room position out of bounds");

        Rooms[x, y] = room;
    }

    public override string ToString()
    {
        string result = "";
        // The outer loop runs over x, so each text line shows one column. Every cell is padded to
        // 15 characters, and empty cells read "Empty".
        for (int x = 0; x < Width; x++)
        {
            for (int y = 0; y < Height; y++)
            {
                var room = Rooms[x, y];
                result += room != null ? room.Name.PadRight(15) : "Empty".PadRight(15);
            }
            result += "\n";
        }
        return result;
    }
}
