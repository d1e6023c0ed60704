/*
 * Defines the result types that player actions on the grid return. Each one pairs a result enum of
 * Failed_ cases and Success with a small payload. In every result enum declared here, Success is
 * the last member. So a default result value reads as the first failure case, for example
 * Failed_OutOfBounds, never as Success.
 */
using System.Collections.Generic;
using Godot;
using Atomcraft;

public struct ParticleAcceleratorResult
{
    public ParticleAcceleratorResultType Type;
    public Vector2I StartTilePos;
    public Vector2I EndTilePos;
}

public enum ParticleAcceleratorResultType
{
    Failed_NoPlayer,
    Failed_OutOfBounds,
    Success
}

public struct PlayerGrabResult
{
    public PlayerGrabResultType Type;
    /// <summary>
    /// Maps each material id picked up to its amount. In a default value the map is null, so
    /// failure results may not carry one.
    /// </summary>
    public Dictionary<short, int> MaterialIndexToAmount;
}

public enum PlayerGrabResultType
{
    Failed_OutOfBounds,
    Failed_NoPlayerSnapshot,
    Failed_NoMaterialAtTarget,
    Failed_CannotPickUpStatic,
    Failed_CannotPickUpNonSolid,
    Failed_NotSpecificRequiredMaterial,
    Failed_CannotPickUpMaterial,
    Failed_InventorySlotFull,
    Failed_InventorySlotContainsDifferentMaterial,
    Success
}

/// <summary>
/// This is the single-pixel variant: one material id in place of the map.
/// </summary>
public struct PlayerGrabResultSingle
{
    public PlayerGrabResultType Type;
    public short MaterialTypeId;
}

public struct PlayerPutResult
{
    public PlayerPutResultType Type;
    public List<short> MaterialIndexes;
}

public struct SinglePixelMineResult
{
    public MineResultType Type;
    /// <summary>
    /// Records which material was mined and whether the tile ended up empty. MineResultType
    /// supplies the outcome.
    /// </summary>
    public short InputMaterialTypeId;
    public bool ClearedTile;
}

/// <summary>
/// This is the leaner put result. Its failure cases start with Failed_NoPlayer, while
/// PlayerPutResultType adds the inventory-slot failures.
/// </summary>
public enum PutResultType
{
    Failed_NoPlayer,
    Failed_OutOfBounds,
    Failed_TargetIsOccupied,
    Failed_NoMaterialToPutDown,
    Success
}

public enum PlayerPutResultType
{
    Failed_OutOfBounds,
    Failed_NoPlayerSnapshot,
    Failed_TargetIsOccupied,
    Failed_NoMaterialInInventory,
    Failed_InventorySlotEmpty,
    Failed_NoMaterialToPutDown,
    Success
}

public enum PlayerReplaceResultType
{
    Failed_OutOfBounds,
    Failed_NoPlayerSnapshot,
    Failed_TargetIsEmpty,
    Failed_NoMaterialAtTarget,
    Failed_NoMaterialInInventory,
    Failed_NoMaterialToPutDown,
    Success
}

/// <summary>
/// Each failure names one check on a single inventory slot. SpendMultipleResultType keeps only
/// player-not-found and insufficient materials.
/// </summary>
public enum SpendResultType
{
    Failed_PlayerNotFound,
    Failed_InvalidInventorySlot,
    Failed_InventorySlotEmpty,
    Failed_InventorySlotInsufficient,
    Failed_WrongMaterialInInventorySlot,
    Success
}

public enum SpendMultipleResultType
{
    Failed_PlayerNotFound,
    Failed_InsufficientMaterials,
    Success
}
