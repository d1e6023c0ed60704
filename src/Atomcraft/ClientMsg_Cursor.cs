/*
 * Relays a client's cursor settings. The server finds the sending player from the connection ID,
 * applies the settings to that player's cursor, and then rebroadcasts them to other clients. The
 * player lookup has to succeed first, because both the local update and the broadcast are keyed by
 * player.PlayerId.
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft;

/// <summary>
/// Client -> Server
/// </summary>
[Serializable]
[MessagePackObject(true)]
public class ClientMsg_Cursor : NetMsg
{
    public CustomMouseCursorSettings Settings;

    public ClientMsg_Cursor()
    {
        OP = NetOP.CL_Cursor;
    }

    public ClientMsg_Cursor(CustomMouseCursorSettings settings)
    {
        OP = NetOP.CL_Cursor;
        Settings = settings;
    }

    public static void SendMessage(CustomMouseCursorSettings settings)
    {
        Client.SendMessage(new ClientMsg_Cursor(settings), false);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        var message = (ClientMsg_Cursor)msg;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_Cursor->Receive: couldn't deserialize!");
            return;
        }

        // Server sets the cursor on clients that are simulating
        if (!Players.GetByConnectionId(connectionID, out var player))
        {
            GD.PrintErr($"ClientMsg_Cursor->Receive: couldn't find player with connection ID {connectionID}");
            return;
        }
        Game.Cursors.SetCursor(player.PlayerId, message.Settings);

        // Broadcast updated cursor settings to connected clients
        ServerMsg_Cursor.SendMessageToClients(player.PlayerId, message.Settings, excludedConnectionId: connectionID);
    }
}
