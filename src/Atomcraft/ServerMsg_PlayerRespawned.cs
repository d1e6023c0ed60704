/*
 * Relays a player's respawn from the server to the clients, each of which rebuilds that player's
 * avatar.
 */
using Godot;
using MessagePack;

namespace Atomcraft;

[System.Serializable]
[MessagePackObject(true)]
public class ServerMsg_PlayerRespawned : NetMsg
{
    public int PlayerId;

    public ServerMsg_PlayerRespawned()
    {
        OP = (byte)NetOP.SV_PlayerRespawned;
    }

    public ServerMsg_PlayerRespawned(int playerId)
    {
        OP = (byte)NetOP.SV_PlayerRespawned;
        PlayerId = playerId;
    }

    public static void RelayToClients(int playerId)
    {
        // No connection is excluded, so every client rebuilds the avatar, including the respawned
        // player's own.
        Server.SendMessageToClients(new ServerMsg_PlayerRespawned(playerId));
    }

    public static void Receive(NetMsg _message)
    {
        if (_message is not ServerMsg_PlayerRespawned message)
        {
            GD.PrintErr("ServerMsg_PlayerRespawned->Receive: couldn't deserialize!");
            return;
        }

        // Removing before adding ensures the respawned player gets a fresh avatar instead of a
        // second one, with the look of the one before.
        Avatar previous = Avatars.GetAvatar(message.PlayerId);
        Avatars.Remove(message.PlayerId);
        Avatars.Add(message.PlayerId, out Avatar avatar);
        // The new avatar takes the Settings of the previous one, captured before it was removed.
        avatar.UpdateSettings(previous.Settings);

        // Only on the respawned player's own client: the UI is told of the respawn, and the
        // background is snapped to the new avatar's height.
        if (Players.LocalPlayerId == message.PlayerId)
        {
            GD.Print($"ServerMsg_PlayerRespawned: Player {message.PlayerId} respawned, creating new avatar");
            
            Game.UI.OnLocalPlayerRespawned();
            Client.Background.InstantUpdate(avatar.GlobalPosition.Y);
        }
    }
}
