/*
 * Handles the client's acknowledgement (opcode 203) that world chunks arrived. The client sends an
 * empty message, and the server's Receive finishes the join: it tells that connection it is logged
 * in and unpaused, starts the ping exchange and resumes the server simulation.
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft
{
    [System.Serializable]
    [MessagePackObject(keyAsPropertyName: true)]
    public class ClientMsg_AckWorldChunks : NetMsg
    {
        public ClientMsg_AckWorldChunks(NetMsg msg) { OP = 203; }

        // Serialization Constructor
        public ClientMsg_AckWorldChunks() { OP = 203; }

        public static void SendMessage()
        {
            var p = new ClientMsg_AckWorldChunks();
            Client.SendMessage(p, false);
        }

        public static new void Receive(NetMsg msg, int connectionID)
        {

            if ((msg as ClientMsg_AckWorldChunks) == null)
            {
                GD.PrintErr("ClientMsg_AckWorldChunks->Receive: couldn't deserialize!");
                return;
            }
            // LoggedIn goes out before Unpause on the same connection, and both go before the
            // server itself unpauses.
            ServerMsg_LoggedIn.SendMessage(connectionID);
            ServerMsg_Unpause.SendMessage(connectionID);
            // The server starts the ping handshake with the player now logged in.
            if (Players.GetByConnectionId(connectionID, out Player player))
                ServerMsg_Pong.SendMessage(connectionID, true, player.PlayerId);
            Game.Server.SetPaused(false);
            Game.ClientIsSyncing = false;
        }
    }

}
