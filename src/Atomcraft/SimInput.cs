/*
 * One player command for a given simulation tick, serialized with MessagePack using member names
 * as keys. It carries a position, a target position, material and inventory details, and several
 * flags. IsRemotePlayer compares the sender's id with the local player's id.
 */
using System;
using MessagePack;

namespace Atomcraft;

[Serializable, MessagePackObject(true)]
public class SimInput : IHasTick
{
    public int Tick { get; set; }
    public SimCommand Command;
    public int X;
    public int Y;
    public int Target_X;
    public int Target_Y;
    public short MaterialTypeId;
    public int InventorySlotId;
    public int Row;
    public int BulkSize;
    public int Rotations;
    public int PlayerID;
    public bool Specific;
    public bool Precision;
    public bool Custom1;
    public bool Custom2;
    public bool Custom3;
    public bool Custom4;
    public string Name;
    public string AdditionalData;


    #region Various helper vars / functions

    public bool IsRemotePlayer
    {
        get
        {
            return PlayerID != Avatars.LocalPlayerId;
        }
    }

    #endregion

    public override string ToString()
    {
        // Leaves out Row, Rotations, the Custom flags, Name and AdditionalData.
        return $"SimInput(Tick: {Tick}, Command: {Command}, X: {X}, Y: {Y}, Target_X: {Target_X}, Target_Y: {Target_Y}, MaterialTypeId: {MaterialTypeId}, InventorySlotId: {InventorySlotId}, BulkSize: {BulkSize}, PlayerID: {PlayerID}, Specific: {Specific}, Precision: {Precision})";
    }
}
