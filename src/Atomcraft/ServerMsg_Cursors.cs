/*
 * Carries the cursor settings of several players, keyed by player id, from the server to a single
 * connection through SendMessage. Receive checks the message type and then walks the map entry by
 * entry.
 */
using System;
using System.Collections.Generic;
using Godot;
using MessagePack;

namespace Atomcraft;

[Serializable]
[MessagePackObject(keyAsPropertyName: true)]
public class ServerMsg_Cursors : NetMsg
{
    public Dictionary<int, CustomMouseCursorSettings> Cursors;

    public ServerMsg_Cursors()
    {
        OP = (byte)NetOP.SV_Cursors;
    }

    /// <summary>
    /// Keeps a reference to the caller's dictionary rather than a copy.
    /// </summary>
    public ServerMsg_Cursors(Dictionary<int, CustomMouseCursorSettings> cursors)
    {
        OP = (byte)NetOP.SV_Cursors;
        Cursors = cursors;
    }

    public static void SendMessage(Dictionary<int, CustomMouseCursorSettings> cursors, int connectionID)
    {
        var message = new ServerMsg_Cursors(cursors);
        Server.SendMessage(message, connectionID);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        var message = msg as ServerMsg_Cursors;
        if (message == null)
        {
            GD.PrintErr("ServerMsg_Cursors->Receive: couldn't deserialize!");
            return;
        }

        foreach (var kvp in message.Cursors)
        {
            var playerId = kvp.Key;
            var settings = kvp.Value;
        }
    }
}
