/*
 * Handles a client's request to respawn its dead avatar. The server checks that the avatar exists
 * and is dead, removes it, and adds a new one under the same ID with the old settings. It then
 * recalculates the player's weight from its snapshot and relays the respawn to clients. Tick is
 * carried in the message but only used in the log.
 */
using System;
using MessagePack;

namespace Atomcraft
{
    [MessagePackObject(true)]
    [Serializable]
    public class ClientMsg_Respawn : NetMsg
    {
        public int PlayerID;
        public int Tick;

        public ClientMsg_Respawn()
        {
            OP = NetOP.CL_Respawn;
        }

        public ClientMsg_Respawn(int playerId, int tick)
        {
            OP = NetOP.CL_Respawn;
            PlayerID = playerId;
            Tick = tick;
        }

        public static void SendMessage(int playerId, int tick)
        {
            Client.SendMessage(new ClientMsg_Respawn(playerId, tick));
        }

        public static void Receive(NetMsg msg, int connectionID)
        {
            // A null message is logged and dropped.
            var thisMsg = (ClientMsg_Respawn)msg;
            if (thisMsg == null)
            {
                Godot.GD.PrintErr("ClientMsg_Respawn->Receive: couldn't deserialize!");
                return;
            }

            int avatarId = thisMsg.PlayerID;
            Avatar avatar = Avatars.GetAvatar(avatarId);
            // IsInstanceValid is false both for a missing avatar and for one already freed, so
            // either case ends the request.
            if (!Godot.GodotObject.IsInstanceValid(avatar))
            {
                Godot.GD.PrintErr($"ClientMsg_Respawn->Receive: couldn't get avatar by connection id {connectionID}!");
                return;
            }
            // Requests for a living avatar are ignored.
            if (!avatar.IsDead)
            {
                Godot.GD.PrintErr("ClientMsg_Respawn->Receive: player is not dead!");
                return;
            }

            Godot.GD.Print($"ClientMsg_Respawn->Receive: player {thisMsg.PlayerID} is respawning at tick {thisMsg.Tick}");

            //remove dead avatar
            Avatars.Remove(avatarId);

            //respawn
            var hasAdded = Avatars.Add(avatarId, out Avatar newAvatar);
            if (hasAdded) //successfully added avatar back to map
            {
                // Settings are copied from the removed avatar, so the new one starts with the same
                // settings.
                newAvatar.UpdateSettings(avatar.Settings);

                if (Simulation.CurrentState.GetPlayerSnapshot(avatarId, out SimPlayerSnapshot playerSnapshot))
                {
                    // Weight is recomputed only when the player's snapshot is found.
                    Simulation.RecalculateWeight(playerSnapshot);
                }
                // Only the local player refreshes its UI and has the background updated at once to
                // the new avatar's height.
                if (avatarId == Players.LocalPlayerId)
                {
                    Godot.GD.Print("ClientMsg_Respawn: Local Player respawned, creating new avatar");
                    Game.UI.OnLocalPlayerRespawned();
                    Client.Background.InstantUpdate(newAvatar.GlobalPosition.Y);
                }

                // The respawn is relayed to clients whether or not the player is local.
                ServerMsg_PlayerRespawned.RelayToClients(avatarId);
            }
            else
            {
                Godot.GD.PrintErr($"ClientMsg_Respawn->Receive: failed to add player {thisMsg.PlayerID} with ID {avatarId}");
            }
        }

    }
}
