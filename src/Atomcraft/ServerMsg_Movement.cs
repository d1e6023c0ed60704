/*
 * Relays one player's movement input and position from the server to the other clients, leaving
 * out connectionId, and applies it there. Receive gives the input frame to that player's avatar so
 * the avatar keeps moving locally. Its position is corrected only when it has drifted far from the
 * server's.
 */
using Godot;
using MessagePack;

namespace Atomcraft;

[System.Serializable]
[MessagePackObject(true)]
public class ServerMsg_Movement : NetMsg
{
    // Properties:
    public int PlayerId;
    public InputFrame InputFrame;
    public Vector2 GlobalPosition;
    /// <summary>
    /// As a const, the threshold is not part of the message data. At 100 units, a 150-unit gap
    /// snaps the avatar to the server position, while a 60-unit gap is left to the input frame.
    /// </summary>
    private const float SNAP_THRESHOLD = 100f;

    public ServerMsg_Movement()
    {
        OP = (byte)NetOP.SV_Movement;
    }

    public ServerMsg_Movement(InputFrame inputFrame, Vector2 globalPosition, int playerId)
    {
        OP = (byte)NetOP.SV_Movement;
        PlayerId = playerId;
        InputFrame = inputFrame;
        GlobalPosition = globalPosition;
    }

    public static void RelayToClients(InputFrame inputFrame, Vector2 globalPosition, int playerId, int connectionId)
    {
        Server.SendMessageToClients(new ServerMsg_Movement(inputFrame, globalPosition, playerId), connectionId);
    }

    public static void Receive(NetMsg msg)
    {
        if (msg is not ServerMsg_Movement message)
        {
            GD.PrintErr("ServerMsg_Movement->Receive: couldn't deserialize!");
            return;
        }

        int playerId = message.PlayerId;

        var avatar = Avatars.GetAvatar(playerId);
        // IsInstanceValid is false both for null and for a freed avatar, so either case logs and
        // returns.
        if (!GodotObject.IsInstanceValid(avatar))
        {
            GD.PrintErr($"ServerMsg_Movement->Receive: couldn't get avatar by PlayerId {playerId}!");
            return;
        }

        avatar.SetInputFrame(message.InputFrame);

        // If the position difference exceeds the threshold, snap to the correct position
        if ((message.GlobalPosition - avatar.GlobalPosition).Length() > SNAP_THRESHOLD)
        {
            // Snap position: Teleport directly to the correct position
            avatar.GlobalPosition = message.GlobalPosition;
        }
    }
}
