/*
 * Lets a client announce that it is leaving. The message carries no data, and the server calls
 * Server.OnClientDisconnected with the connection ID the message arrived on.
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
public class ClientMsg_Disconnect : NetMsg
{
    public ClientMsg_Disconnect()
    {
        OP = NetOP.CL_Disconnect;
    }

    public static void SendMessage()
    {
        GD.Print("ClientMsg_Disconnect->SendMessage: sending disconnect message to server");
        Client.SendMessage(new ClientMsg_Disconnect(), false);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        var message = (ClientMsg_Disconnect)msg;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_Disconnect->Receive: couldn't deserialize!");
            return;
        }

        // The identity comes from the connection the message arrived on, not from any field in the
        // message.
        Server.OnClientDisconnected(connectionID);
    }
}
