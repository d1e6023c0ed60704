/*
 * Sends a line of event log text to the server. The server records it in the event log history and
 * then relays it to clients through ServerMsg_Eventlog, passing along the sender's connection ID.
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
public class ClientMsg_Eventlog : NetMsg
{
    public string Text;

    public ClientMsg_Eventlog()
    {
        OP = NetOP.CL_Eventlog;
    }

    public ClientMsg_Eventlog(string text)
    {
        OP = NetOP.CL_Eventlog;
        Text = text;
    }

    public static void Send(string text)
    {
        Client.SendMessage(new ClientMsg_Eventlog(text), false);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        var message = (ClientMsg_Eventlog)msg;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_Eventlog->Receive: couldn't deserialize!");
            return;
        }

        // The text is added to the server's own history first and relayed only after that.
        Eventlog.AddToHistory(message.Text);
        ServerMsg_Eventlog.SendToClients(message.Text, connectionID);
    }
}
