/*
 * Reports an artifact pickup for a given player. Receive checks that the player has a snapshot in
 * the current simulation state, grants the artifact through ArtifactDelegates and then announces
 * the pickup through ServerMsg_PickedUpArtifact.
 */
using System;
using Godot;
using MessagePack;
using Newtonsoft.Json;

namespace Atomcraft
{
    [MessagePackObject(true)]
    [Serializable]
    public class ClientMsg_PickupArtifact : NetMsg
    {
        public int ArtifactTypeId;
        public int PlayerId; //player who picked up the artifact, may not necessarily be the same as the one who sent the message
        public int Tick;

        public ClientMsg_PickupArtifact()
        {
            OP = NetOP.CL_PickupArtifact;
        }

        public ClientMsg_PickupArtifact(int artifactTypeId, int playerId, int tick)
        {
            OP = NetOP.CL_PickupArtifact;
            ArtifactTypeId = artifactTypeId;
            PlayerId = playerId;
            Tick = tick;
        }

        /// <summary>
        /// Passes its arguments through unchanged and touches no local state before sending.
        /// </summary>
        public static void SendMessage(int artifactTypeId, int playerId, int tick)
        {
            Client.SendMessage(new ClientMsg_PickupArtifact(artifactTypeId, playerId, tick));
        }


        public static void Receive(NetMsg msg, int connectionID)
        {
            var thisMsg = (ClientMsg_PickupArtifact)msg;
            if (thisMsg == null)
            {
                GD.PrintErr("ClientMsg_PickupArtifact->Receive: couldn't deserialize!");
                return;
            }

            int artifactTypeId = thisMsg.ArtifactTypeId;
            int playerId = thisMsg.PlayerId;
            // An unknown player id is logged and handling stops, so nothing is granted or
            // announced.
            if (!Simulation.CurrentState.GetPlayerSnapshot(playerId, out SimPlayerSnapshot playerSnapshot))
            {
                GD.PrintErr("Player not found: " + playerId);
                return;
            }
            ArtifactDelegates.GiveArtifactToPlayer(playerId, artifactTypeId);
            // Stamps the announcement with the receiver's current Game.Tick, not the Tick carried
            // in the message.
            ServerMsg_PickedUpArtifact.SendMessageToAll(artifactTypeId, playerId, Game.Tick);
        }

    }
}
