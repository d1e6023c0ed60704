/*
 * Relays one player's custom cursor settings from the server to clients; Receive stores them with
 * Game.Cursors under that player's id.
 */
using System;
using Godot;
using MessagePack;

namespace Atomcraft;

[Serializable]
[MessagePackObject(keyAsPropertyName: true)]
public class ServerMsg_Cursor : NetMsg
{
    public int PlayerId;
    public CustomMouseCursorSettings Settings;

    public ServerMsg_Cursor()
    {
        OP = (byte)NetOP.SV_Cursor;
    }

    public ServerMsg_Cursor(int playerId, CustomMouseCursorSettings settings)
    {
        OP = (byte)NetOP.SV_Cursor;
        PlayerId = playerId;
        Settings = settings;
    }

    /// <summary>
    /// The optional excludedConnectionId is passed straight to Server.SendMessageToClients and
    /// defaults to null.
    /// </summary>
    public static void SendMessageToClients(int playerId, CustomMouseCursorSettings settings, int? excludedConnectionId = null)
    {
        var message = new ServerMsg_Cursor(playerId, settings);
        Server.SendMessageToClients(message, excludedConnectionId);
    }

    public static void Receive(NetMsg msg)
    {
        var message = msg as ServerMsg_Cursor;
        if (message == null)
        {
            GD.PrintErr("ServerMsg_Cursor->Receive: couldn't deserialize!");
            return;
        }

        Game.Cursors.SetCursor(message.PlayerId, message.Settings);
    }
}
