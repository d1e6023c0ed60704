/*
 * Drives a loaded gun cell. Step reads the wire cell behind the gun and, if it is not on, resets
 * the cell to the loaded off variant for its direction. TryShoot, called by subclasses, fires on
 * even ticks by placing a bullet in the empty cell ahead. It then turns the cell into the on
 * variant of the unloaded gun, which spends the load.
 */
using System;
using System.Runtime.CompilerServices;
using MessagePack;
using Godot;

namespace Atomcraft;

public class GunLoadedMaterial : StaticMaterial
{
    public GunLoadedMaterial(short materialIndex, MaterialType materialType)
        : base(materialIndex, materialType)
    {
    }

    /// <summary>
    /// Maps the facing direction to the cell directly behind the gun, where the input wire is read;
    /// for example, facing Up reads (x, y+1). Any other direction returns the gun's own cell.
    /// </summary>
    protected Vector2I GetInputPositions(int posX, int posY, EightWayDirection direction)
    {
        switch (direction)
        {
            case EightWayDirection.Up:
                return new Vector2I(posX, posY + 1);
            case EightWayDirection.Right:
                return new Vector2I(posX - 1, posY);
            case EightWayDirection.Down:
                return new Vector2I(posX, posY - 1);
            case EightWayDirection.Left:
                return new Vector2I(posX + 1, posY);
            default:
                return new Vector2I(posX, posY);
        }
    }

    /// <summary>
    /// Any direction other than the four cardinal ones falls back to the down-facing variant.
    /// </summary>
    protected short GetPixelForDirection(EightWayDirection direction, bool isOn)
    {
        switch (direction)
        {
            case EightWayDirection.Up:
                return isOn ? Materials.GUN_LOADED_UP_ON : Materials.GUN_LOADED_UP;
            case EightWayDirection.Right:
                return isOn ? Materials.GUN_LOADED_RIGHT_ON : Materials.GUN_LOADED_RIGHT;
            case EightWayDirection.Down:
                return isOn ? Materials.GUN_LOADED_DOWN_ON : Materials.GUN_LOADED_DOWN;
            case EightWayDirection.Left:
                return isOn ? Materials.GUN_LOADED_LEFT_ON : Materials.GUN_LOADED_LEFT;
            default:
                return isOn ? Materials.GUN_LOADED_DOWN_ON : Materials.GUN_LOADED_DOWN;
        }
    }

    protected bool TryShoot(int posX, int posY, CardinalDirection direction, SimField field, int tick)
    {
        int rollForFireRate = tick % 2;
        if (rollForFireRate != 0)
        {
            // Only fire every other tick
            return false;
        }

        // The spawn cell is the neighbour in the firing direction. A non-VOID cell there blocks
        // the shot, and nothing changes.
        var (spawnX, spawnY) = Utils.GetAdjacentInDirection(direction, posX, posY);
        short above = field.Get(spawnX, spawnY);
        if (above != Materials.VOID)
        {
            // Jammed, bail
            return false;
        }

        short bulletVariant = direction switch
        {
            CardinalDirection.Up => Materials.BULLET_UP,
            CardinalDirection.Down => Materials.BULLET_DOWN,
            CardinalDirection.Left => Materials.BULLET_LEFT,
            CardinalDirection.Right => Materials.BULLET_RIGHT,
            _ => throw new Exception("Invalid direction")
        };
        field.Set(spawnX, spawnY, bulletVariant);
        field.SetUpdatedWithinCurrentTick(spawnX, spawnY);
        field.Set(posX, posY, direction switch
        {
            CardinalDirection.Up => Materials.GUN_UP_ON,
            CardinalDirection.Down => Materials.GUN_DOWN_ON,
            CardinalDirection.Left => Materials.GUN_LEFT_ON,
            CardinalDirection.Right => Materials.GUN_RIGHT_ON,
            _ => throw new Exception("Invalid direction")
        });
        field.SetUpdatedWithinCurrentTick(posX, posY);
        // Every path returns false, whether or not a bullet was placed.
        return false;
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        Vector2I orientation = GetInputPositions(posX, posY, Direction);
        var value = field.Get(orientation.X, orientation.Y);

        // Only an input that is not on changes anything: the cell becomes the loaded off variant.
        // When the wire is on, this method leaves the cell as it is.
        if (!Materials.IsWireOn(value))
        {
            field.Set(posX, posY, GetPixelForDirection(Direction, false));
            field.SetUpdatedWithinCurrentTick(posX, posY);
        }

        return true;
    }
}
