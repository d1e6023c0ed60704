/*
 * Broadcasts a line of event-log text from the server and appends it to each receiving client's
 * Eventlog history. SendToClients passes the optional excluded connection on to
 * Server.SendMessageToClients. A null id reaches every client, and a given id skips that one.
 */
using Godot;
using MessagePack;

namespace Atomcraft;

[System.Serializable]
[MessagePackObject(keyAsPropertyName: true)]
public class ServerMsg_Eventlog : NetMsg
{
    // Properties:
    public string Text;

    public ServerMsg_Eventlog()
    {
        OP = (byte)NetOP.SV_Eventlog;
    }

    public ServerMsg_Eventlog(string text)
    {
        OP = (byte)NetOP.SV_Eventlog;
        Text = text;
    }

    public static void SendToClients(string text, int? excludedConnectionId = null)
    {
        Server.SendMessageToClients(new ServerMsg_Eventlog(text), excludedConnectionId);
    }

    public static void Receive(NetMsg msg)
    {
        if (msg is not ServerMsg_Eventlog message)
        {
            GD.PrintErr("ServerMsg_Eventlog->Receive: couldn't deserialize!");
            return;
        }

        Eventlog.AddToHistory(message.Text);
    }
}
