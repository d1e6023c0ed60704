/*
 * Relays a player's helmet state from the server to clients and applies it to that player's
 * avatar. SendMessage passes excludeConnectionID on, so that connection is left out. Receive logs
 * the opcode, finds the avatar by PlayerID and calls SetHelmetOn. An unknown player logs an error
 * and changes nothing.
 */
using Godot;
using MessagePack;

namespace Atomcraft;

[System.Serializable]
[MessagePackObject(true)]
public class ServerMsg_Helmet : NetMsg
{
    // Properties:
    public int PlayerID;
    public bool IsHelmetOn;
    public int Tick;

    public ServerMsg_Helmet()
    {
        OP = (byte)NetOP.SV_Helmet;
    }

    public ServerMsg_Helmet(int playerId, bool isHelmetOn, int tick)
    {
        OP = (byte)NetOP.SV_Helmet;
        PlayerID = playerId;
        IsHelmetOn = isHelmetOn;
        Tick = tick;
    }

    public static void SendMessage(int playerId, bool isHelmetOn, int tick, int excludeConnectionID)
    {
        Server.SendMessageToClients(new ServerMsg_Helmet(playerId, isHelmetOn, tick), excludeConnectionID);
    }

    public static void Receive(NetMsg msg)
    {
        GD.Print($"ServerMsg_Helmet->Receive: {msg.OP}");

        if (msg is not ServerMsg_Helmet message)
        {
            GD.PrintErr("ServerMsg_Helmet->Receive: couldn't deserialize!");
            return;
        }

        var avatar = Avatars.GetAvatar(message.PlayerID);
        if (avatar == null)
        {
            GD.PrintErr("ServerMsg_Helmet->Receive: couldn't get avatar by player id!");
            return;
        }

        avatar.SetHelmetOn(message.IsHelmetOn);
    }
}
