/*
 * A 32x32 grid of room strings, indexed [Y, X], plus spaceship position.
 */
using Godot;

namespace Atomcraft;

[System.Serializable]
public class SaveData_Map
{
    public string[,] RoomMatrix;
    public Vector2I SpaceshipPosition;

    public SaveData_Map()
    {
        RoomMatrix = new string[32, 32];
    }
}
