/*
 * Tells all clients the session is over. The server broadcasts it with no connection left out, and
 * the client stops its session, switches to the session status page, then opens a "Session Ended"
 * popup that leads back to the main menu.
 */
using Atomcraft;
using MessagePack;
using System;
using static GlobalUtils;
using Godot;

[MessagePackObject(true)]
[Serializable]
public class ServerMsg_SessionEnded : NetMsg
{
    public ServerMsg_SessionEnded() { OP = NetOP.SV_SessionEnded; }

    public static void SendMessageToClients() => Server.SendMessageToClients(new ServerMsg_SessionEnded(), null);

    public static void Receive(NetMsg _message)
    {
        ServerMsg_SessionEnded msg = (ServerMsg_SessionEnded)_message;

        if (msg == null)
        {
            GD.PrintErr("ServerMsg_SessionEnded->Receive: couldn't deserialize!");
            return;
        }

        Game.StopSession();
        Game.UI.SetUIPage(PageId.SessionStatusScreen);
        PopUpMenu.Open("Session Ended", PageId.MainMenu);
    }
}
