using System;
using Godot;

/// <summary>
/// In multiplayer, changes to the material grid are propagated from the server
/// via the MatterBeamEvent object.
/// 
/// This object is serialized via MessagePack and sent to all clients
/// that have the same screen or a connected screen. It is then deserialized
/// and used to update the material grid.
/// </summary>
public struct MatterBeamEvent
{
    /// <summary>
    /// Plain public fields keep the struct simple for MessagePack to serialize and send to clients.
    /// </summary>
    public BeamEventType Type;
    public short MaterialTypeId;
    public Vector2 AvatarPos;
    public Vector2 TargetPos;
    
    /// <summary>
    /// Sets every field in one call, so a received event carries the type, material and both
    /// positions.
    /// </summary>
    public MatterBeamEvent(
        BeamEventType type,
        short materialTypeId,
        Vector2 avatarPos,
        Vector2 targetPos)
    {
        Type = type;
        MaterialTypeId = materialTypeId;
        AvatarPos = avatarPos;
        TargetPos = targetPos;
    }
}
