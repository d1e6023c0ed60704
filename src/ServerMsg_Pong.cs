/*
 * Runs the server's pong reply in a ping/pong exchange. The server sends it to one connection with
 * a player ID and a flag saying whether it opens the exchange, and the receiving client answers
 * with a ping only when that flag is set.
 */
using Atomcraft;
using MessagePack;
using System;
using static GlobalUtils;
using Godot;

[MessagePackObject(true)]
[Serializable]
public class ServerMsg_Pong : NetMsg
{
    public int ServerPlayerID;
    public bool IsInitiating;

    public ServerMsg_Pong() { OP = NetOP.SV_Pong; }
    public ServerMsg_Pong(bool _isInitiating, int _serverPlayerID) { OP = NetOP.SV_Pong; IsInitiating = _isInitiating; ServerPlayerID = _serverPlayerID; }

    public static void SendMessage(int _connectionID, bool _isInitiating, int _serverPlayerID) => Server.SendMessage(new ServerMsg_Pong(_isInitiating, _serverPlayerID), _connectionID);

    public static void Receive(NetMsg _message)
    {
        ServerMsg_Pong msg = (ServerMsg_Pong)_message;

        if (msg == null)
        {
            GD.PrintErr("ServerMsg_Pong->Receive: couldn't deserialize!");
            return;
        }

        // An initiating pong gets a ping back marked non-initiating, with the same player ID
        // echoed; a non-initiating pong gets no reply here.
        if (msg.IsInitiating)
        {
            ClientMsg_Ping.SendMessage(false, msg.ServerPlayerID);
        }
    }
}
