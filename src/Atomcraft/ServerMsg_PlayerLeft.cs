/*
 * Tells the remaining clients which player left, so each can remove that player through
 * Client.OnPlayerLeft.
 */
using Godot;
using MessagePack;

namespace Atomcraft;

// Sent by the server to all clients after a client has left the game

[System.Serializable]
[MessagePackObject(true)]
public class ServerMsg_PlayerLeft : NetMsg
{
    // Properties:
    public int PlayerId;

    public ServerMsg_PlayerLeft()
    {
        OP = (byte)NetOP.SV_PlayerLeft;
    }

    public ServerMsg_PlayerLeft(int playerId)
    {
        OP = (byte)NetOP.SV_PlayerLeft;
        GD.Print($"ServerMsg_PlayerLeft: {OP}");

        PlayerId = playerId;
    }

    /// <summary>
    /// The leaving connection is passed as the excluded one, and its player id is looked up at send
    /// time. The connection must still map to a player then; otherwise -1 is sent.
    /// </summary>
    public static void SendMessageToClients(int connectionID)
    {
        Server.SendMessageToClients(
            new ServerMsg_PlayerLeft(Players.GetByConnectionId(connectionID, out Player playerByConnectionId)
                ? playerByConnectionId.PlayerId
                : -1), connectionID);
    }

    public static void Receive(NetMsg msg)
    {
        if (msg is not ServerMsg_PlayerLeft message)
        {
            GD.PrintErr("ServerMsg_PlayerLeft->Receive: couldn't deserialize!");
            return;
        }

        GD.Print($"ServerMsg_PlayerLeft->Receive: {message.OP}");

        Client.OnPlayerLeft(message.PlayerId);
    }
}
