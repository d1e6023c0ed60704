/*
 * Reports a player's helmet state along with its tick. Receive finds the avatar by the player ID
 * in the message and sets the helmet on or off. Unless the session type is Client, it then relays
 * the state to other clients through ServerMsg_Helmet. Unlike most messages shown, it passes true
 * as the second Client.SendMessage argument.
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
public class ClientMsg_Helmet : NetMsg
{
    public int PlayerID;
    public bool IsHelmetOn;
    public int Tick;

    public ClientMsg_Helmet()
    {
        OP = NetOP.CL_Helmet;
    }

    public ClientMsg_Helmet(int playerId, bool isHelmetOn, int tick)
    {
        OP = NetOP.CL_Helmet;
        PlayerID = playerId;
        IsHelmetOn = isHelmetOn;
        Tick = tick;
    }

    public static void SendMessage(int playerId, bool isHelmetOn, int tick)
    {
        Client.SendMessage(new ClientMsg_Helmet(playerId, isHelmetOn, tick), true);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        var message = (ClientMsg_Helmet)msg;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_Helmet->Receive: couldn't deserialize!");
            return;
        }

        // Update helmet status on the server/or on the simulator
        var avatar = Avatars.GetAvatar(message.PlayerID);
        if (avatar == null)
        {
            GD.PrintErr("ClientMsg_Helmet->Receive: couldn't get avatar by player id!");
            return;
        }

        avatar.SetHelmetOn(message.IsHelmetOn);

        // Broadcast updated helmet status to connected clients
        if (Game.Session.SessionType != SessionType.Client)
            ServerMsg_Helmet.SendMessage(message.PlayerID, message.IsHelmetOn, message.Tick, excludeConnectionID: connectionID);
    }
}
