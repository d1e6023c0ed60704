/*
 * Sends a projectile launch from a client and applies it on receipt, charging the launching player
 * one stocked Nuke or Rocket on each side. SendMessage checks and lowers the count in the local
 * save data, packs the launch into a SimInput, sends it together with the projectile type, and
 * spawns right away only in a Client session. Receive finds the sender by connection. Unless that
 * player is local, it checks and lowers the player's count in the world save data, then spawns the
 * projectile and relays it through ServerMsg_RocketSpawned. Water balloons and any other types
 * have no stock check on either side.
 */
using System;
using Godot;
using MessagePack;
using Newtonsoft.Json;

namespace Atomcraft
{
    [MessagePackObject(true)]
    [Serializable]
    public class ClientMsg_LaunchRocket : NetMsg
    {
        public SimInput SimInput;
        /// <summary>
        /// Travels beside the SimInput rather than inside it, because the SimInput's Command is
        /// LaunchRocket for every projectile type.
        /// </summary>
        public ProjectileType ProjectileType;

        public ClientMsg_LaunchRocket()
        {
            OP = NetOP.CL_LaunchRocket;
        }

        public ClientMsg_LaunchRocket(SimInput simInput, ProjectileType projectileType)
        {
            OP = NetOP.CL_LaunchRocket;
            SimInput = simInput;
            ProjectileType = projectileType;
        }

        /// <summary>
        /// With a stock of 0 or less for a Nuke or Rocket, the method returns before anything is
        /// built, sent or spawned; a stock of 1 passes and is reduced before the send.
        /// materialTypeId and bulkSize are copied unchanged into the SimInput.
        /// </summary>
        public static void SendMessage(int playerID, Vector2 start, Vector2 end, int tick, ProjectileType projectileType, short materialTypeId = -1, int bulkSize = 0)
        {
            if (projectileType == ProjectileType.Nuke)
            {
                if (Game.LocalPlayerSaveData.GetUpgradeLevel("Nuke") <= 0)
                {
                    GD.Print("ClientMsg_LaunchRocket->SendMessage: player " + Game.LocalPlayerSaveData.PlayerName
                        + " has no nukes to launch!");
                    return;
                }
                Game.LocalPlayerSaveData.ReduceUpgradeLevel("Nuke");
            }
            else if (projectileType == ProjectileType.Rocket)
            {
                if (Game.LocalPlayerSaveData.GetUpgradeLevel("Rocket") <= 0)
                {
                    GD.Print("ClientMsg_LaunchRocket->SendMessage: player " + Game.LocalPlayerSaveData.PlayerName
                        + " has no rockets to launch!");
                    return;
                }
                Game.LocalPlayerSaveData.ReduceUpgradeLevel("Rocket");
            }

            SimInput simInput = new() { Command = SimCommand.LaunchRocket, PlayerID = playerID,
                X = (int)start.X, Y = (int)start.Y, Target_X = (int)end.X, Target_Y = (int)end.Y, Tick = tick,
                MaterialTypeId = materialTypeId, BulkSize = bulkSize };

            Client.SendMessage(new ClientMsg_LaunchRocket(simInput, projectileType));
            // Only a Client session spawns here; in other session types this method spawns
            // nothing.
            if (Game.Session.SessionType == SessionType.Client)
            {
                Spawn(projectileType, simInput);
            }
        }

        //Can be received by server and clients
        public static void Receive(NetMsg msg, int connectionID)
        {
            var thisMsg = (ClientMsg_LaunchRocket)msg;
            if (thisMsg == null)
            {
                GD.PrintErr("ClientMsg_LaunchRocket->Receive: couldn't deserialize!");
                return;
            }

            // The sending player is resolved from the connection, not from the SimInput's
            // PlayerID, and an unknown connection drops the launch before any spawn or relay.
            Players.GetByConnectionId(connectionID, out Player player);
            if (player == null)
            {
                GD.PrintErr($"ClientMsg_LaunchRocket->Receive: player with connection ID {connectionID} not found!");
                return;
            }
            if (!player.IsLocal) //if player is the server host, their ammo count is already reduced, so don't do it again
            {
                // On this side the stock is read from the world save data by player name, whereas
                // SendMessage charged Game.LocalPlayerSaveData.
                Game.SaveData_World.GetPlayer(player.Name, out SaveData_Player playerSaveData);
                if (playerSaveData == null)
                {
                    GD.PrintErr("ClientMsg_LaunchRocket->Receive: player save data for " + player.Name + " not found!");
                    return;
                }
                // Repeats the sender's check, so a launch that arrives with no stock left is
                // dropped here without a spawn or relay.
                if (thisMsg.ProjectileType == ProjectileType.Nuke)
                {
                    if (playerSaveData.GetUpgradeLevel("Nuke") <= 0)
                    {
                        GD.PrintErr("ClientMsg_LaunchRocket->Receive: player " + player.Name
                            + " has no nukes to launch!");
                        return;
                    }
                    playerSaveData.ReduceUpgradeLevel("Nuke");
                }
                else if (thisMsg.ProjectileType == ProjectileType.Rocket)
                {
                    if (playerSaveData.GetUpgradeLevel("Rocket") <= 0)
                    {
                        GD.PrintErr("ClientMsg_LaunchRocket->Receive: player " + player.Name
                            + " has no rockets to launch!");
                        return;
                    }
                    playerSaveData.ReduceUpgradeLevel("Rocket");
                }
            }

            // Spawning happens before the relay call, and both use the same received SimInput.
            Spawn(thisMsg.ProjectileType, thisMsg.SimInput);

            ServerMsg_RocketSpawned.SendMessageToClients(thisMsg.SimInput, connectionID);
        }

        /// <summary>
        /// Spawns the projectile of the given type, as the server does on receiving the launch and
        /// the launching client does at once.
        /// </summary>
        private static void Spawn(ProjectileType projectileType, SimInput simInput)
        {
            if (projectileType == ProjectileType.Nuke)
            {
                Nuke.Spawn(simInput);
            }
            else if (projectileType == ProjectileType.Rocket)
            {
                Rocket.Spawn(simInput);
            }
            else if (projectileType == ProjectileType.WaterBalloon)
            {
                WaterBalloon.Spawn(simInput);
            }
            else
            {
                GD.PrintErr($"ClientMsg_LaunchRocket->Spawn: unknown projectile type {projectileType}!");
            }
        }
    }
}
