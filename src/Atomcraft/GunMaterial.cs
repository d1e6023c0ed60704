/*
 * Drives an unloaded gun cell and its loading. Step reads the wire cell behind the gun and resets
 * the gun to the off variant for its direction when that wire is not on. OnImpact loads the gun
 * when steel hits it: it maps each of the eight unloaded variants to the matching loaded one and
 * removes the steel.
 */
using System.Runtime.CompilerServices;
using MessagePack;
using Godot;

namespace Atomcraft;

public class GunMaterial : StaticMaterial
{
    public GunMaterial(short materialIndex, MaterialType materialType)
        : base(materialIndex, materialType)
    {
    }

    /// <summary>
    /// Returns the cell behind the facing direction, where the input wire sits; for example, facing
    /// Left reads (x+1, y). Any other direction gives the gun's own cell.
    /// </summary>
    protected Vector2I GetInputPositions(
        int posX, int posY, EightWayDirection direction)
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
    /// Non-cardinal directions fall back to the down-facing pair.
    /// </summary>
    protected short GetPixelForDirection(EightWayDirection direction, bool isOn)
    {
        switch (direction)
        {
            case EightWayDirection.Up:
                return isOn ? Materials.GUN_UP_ON : Materials.GUN_UP;
            case EightWayDirection.Right:
                return isOn ? Materials.GUN_RIGHT_ON : Materials.GUN_RIGHT;
            case EightWayDirection.Down:
                return isOn ? Materials.GUN_DOWN_ON : Materials.GUN_DOWN;
            case EightWayDirection.Left:
                return isOn ? Materials.GUN_LEFT_ON : Materials.GUN_LEFT;
            default:
                return isOn ? Materials.GUN_DOWN_ON : Materials.GUN_DOWN;
        }
    }

    public override bool OnImpact(
        int sourceX, int sourceY, int targetX, int targetY, SimField field, int tick)
    {
        // Only a STEEL cell as the source loads the gun. Any other source leaves both cells
        // untouched and returns false.
        if (field.Get(sourceX, sourceY) == Materials.STEEL)
        {
            short material = field.Get(targetX, targetY);

            // The target is re-read from the field, and the loaded variant keeps both direction
            // and on state; for example, GUN_LEFT_ON becomes GUN_LOADED_LEFT_ON. A target that
            // matches no gun variant returns false before the steel is consumed.
            if (material == Materials.GUN_UP)
            {
                field.Set(targetX, targetY, Materials.GUN_LOADED_UP);
            }
            else if (material == Materials.GUN_DOWN)
            {
                field.Set(targetX, targetY, Materials.GUN_LOADED_DOWN);
            }
            else if (material == Materials.GUN_LEFT)
            {
                field.Set(targetX, targetY, Materials.GUN_LOADED_LEFT);
            }
            else if (material == Materials.GUN_RIGHT)
            {
                field.Set(targetX, targetY, Materials.GUN_LOADED_RIGHT);
            }
            else if (material == Materials.GUN_UP_ON)
            {
                field.Set(targetX, targetY, Materials.GUN_LOADED_UP_ON);
            }
            else if (material == Materials.GUN_DOWN_ON)
            {
                field.Set(targetX, targetY, Materials.GUN_LOADED_DOWN_ON);
            }
            else if (material == Materials.GUN_LEFT_ON)
            {
                field.Set(targetX, targetY, Materials.GUN_LOADED_LEFT_ON);
            }
            else if (material == Materials.GUN_RIGHT_ON)
            {
                field.Set(targetX, targetY, Materials.GUN_LOADED_RIGHT_ON);
            }
            else
            {
                return false;
            }

            field.SetUpdatedWithinCurrentTick(targetX, targetY);
            // The steel is consumed by turning its cell to VOID, and both cells are flagged as
            // updated within the current tick.
            field.Set(sourceX, sourceY, Materials.VOID);
            field.SetUpdatedWithinCurrentTick(sourceX, sourceY);
            return true;
        }
        return false;
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        Vector2I orientation = GetInputPositions(posX, posY, Direction);
        var value = field.Get(orientation.X, orientation.Y);

        // When the input is on, the cell is left as it is here.
        if (!Materials.IsWireOn(value))
        {
            field.Set(posX, posY, GetPixelForDirection(Direction, false));
            field.SetUpdatedWithinCurrentTick(posX, posY);
        }

        return true;
    }
}
