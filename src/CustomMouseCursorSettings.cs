/*
 * A serializable record of cursor state, hovered tile and material, bulk size and tick, with
 * MessagePack keys taken from the field names.
 */
using Godot;
using MessagePack;
using System;

[Serializable]
[MessagePackObject(true)]
public class CustomMouseCursorSettings
{
    public CustomMouseCursorState State;
    public Vector2 TilePos;
    public short HoveredMaterialIndex;
    public bool IsSpecific;
    public int BulkSize;
    public int Tick;
}
