/*
 * Lets the server refuse a joining client by sending a reason string to that connection. Receive
 * logs the reason and opens a pop-up that shows it under a "Join Game Denied" heading, passing
 * PageId.MainMenu to PopUpMenu.Open.
 */
using System;
using Godot;
using MessagePack;

namespace Atomcraft;

[Serializable]
[MessagePackObject(keyAsPropertyName: true)]
public class ServerMsg_DenyJoinGame : NetMsg
{
    public string Reason;

    public ServerMsg_DenyJoinGame()
    {
        OP = (byte)NetOP.SV_DenyJoinGame;
    }

    public ServerMsg_DenyJoinGame(string reason)
    {
        OP = (byte)NetOP.SV_DenyJoinGame;
        Reason = reason;
    }

    public static void SendMessage(string reason, int connectionID)
    {
        var message = new ServerMsg_DenyJoinGame(reason);
        Server.SendMessage(message, connectionID);
    }

    public static void Receive(NetMsg msg)
    {
        var message = msg as ServerMsg_DenyJoinGame;
        if (message == null)
        {
            GD.PrintErr("ServerMsg_DenyJoinGame->Receive: couldn't deserialize!");
            return;
        }

        GD.Print("ServerMsg_DenyJoinGame->Receive: " + message.Reason);
        // The reason follows a newline, so it appears on its own line below the heading.
        PopUpMenu.Open("Join Game Denied\nReason: " + message.Reason, PageId.MainMenu);
    }
}
