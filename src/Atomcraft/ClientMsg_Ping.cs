/*
 * Sends a ping carrying an initiating flag and the server player id, and records the send time on
 * the Client. Receive only unpacks the message and logs when it is null.
 */
using System;
using Godot;
using MessagePack;
using Newtonsoft.Json;

namespace Atomcraft
{
    [MessagePackObject(true)]
    [Serializable]
    public class ClientMsg_Ping : NetMsg
    {
        public int ServerPlayerID;
        public bool IsInitiating;

        public ClientMsg_Ping()
        {
            OP = NetOP.CL_Ping;
        }

        public ClientMsg_Ping(bool _isInitiating, int _serverPlayerID)
        {
            OP = NetOP.CL_Ping;
            IsInitiating = _isInitiating;
            ServerPlayerID = _serverPlayerID;
        }

        public static void SendMessage(bool _isInitiating, int _serverPlayerID)
        {
            Client.SendMessage(new ClientMsg_Ping(_isInitiating, _serverPlayerID));
            // The timestamp is taken right after the send call, in milliseconds since the engine
            // started, as Time.GetTicksMsec returns it.
            Client.SetLastPingSentAt(Time.GetTicksMsec());
        }

        public static void Receive(NetMsg msg, int connectionID)
        {
            var thisMsg = (ClientMsg_Ping)msg;
            if (thisMsg == null)
            {
                GD.PrintErr("ClientMsg_Ping->Receive: couldn't deserialize!");
                return;
            }
        }

    }
}
