/*
 * Handles a client's request to enter the game. The client side packs a username, password and
 * avatar settings into a message. On the server, Receive registers the player, loads or creates
 * their saved data, builds a simulation snapshot and spawns an avatar. It then splits on
 * connection 0, the host, whose saved toggles and pinned reactions are restored locally, versus a
 * remote client. For a remote client the server pauses, marks itself as syncing and sends the
 * world header followed by the join replies. Game.ClientIsSyncing is shared state that blocks a
 * second join while one client is still syncing.
 */
using System;
using Godot;
using MessagePack;
using Newtonsoft.Json;

namespace Atomcraft
{
    /// <summary>
    /// With keys taken from member names, MessagePack serializes these public fields by name; the
    /// parameterless constructor below gives the deserializer an instance to fill.
    /// </summary>
    [MessagePackObject(true)]
    [Serializable]
    public class ClientMsg_JoinGame : NetMsg
    {
        public string Username;
        public string Password;
        /// <summary>
        /// Carried in serializable form; the server turns it back with ToAvatarSettings only for
        /// remote joiners.
        /// </summary>
        public SerializableAvatarSettings AvatarSettings;

        public ClientMsg_JoinGame()
        {
            // Every constructor tags the message with its NetOP so a receiver can tell which
            // message type it holds.
            OP = NetOP.CL_JoinGame;
        }

        public ClientMsg_JoinGame(string username, string password, AvatarSettings avatarSettings)
        {
            OP = NetOP.CL_JoinGame;
            Username = username;
            Password = password;
            // The avatar settings are wrapped so they can travel inside the message.
            AvatarSettings = new SerializableAvatarSettings(avatarSettings);
        }

        public static void SendMessage(string username, string password, AvatarSettings avatarSettings)
        {
            Client.SendMessage(new ClientMsg_JoinGame(username, password, avatarSettings));
        }

        public static void Receive(NetMsg msg, int connectionID)
        {
            GD.Print("ClientMsg_JoinGame->Receive: received join game message");
            // A null message is logged and dropped.
            var thisMsg = (ClientMsg_JoinGame)msg;
            if (thisMsg == null)
            {
                GD.PrintErr("ClientMsg_JoinGame->Receive: couldn't deserialize!");
                return;
            }
            GD.Print("ClientMsg_JoinGame->Receive: " + thisMsg.Username + " is trying to join the game");

            // Only one client can sync at a time. Game.ClientIsSyncing is set further down when a
            // remote client starts syncing, so a second join arriving meanwhile is denied here.
            if (Game.ClientIsSyncing) //already syncing. something is wrong!
            {
                GD.PrintErr("ClientMsg_JoinGame->Receive: client is already syncing, cannot join game!");
                ServerMsg_DenyJoinGame.SendMessage("Client is already syncing, cannot join game!", connectionID);
                return;
            }

            // Players.Add hands back the server-wide player ID that keys the snapshot, avatar and
            // cursor below; on failure the client is denied before anything else is created.
            if (!Players.Add(thisMsg.Username, connectionID, out int serverPlayerID))
            {
                if (Game.LOG_NETMSGS)
                {
                    GD.PrintErr($"ClientMsg_JoinGame->Receive: failed to add player {thisMsg.Username} with ID {serverPlayerID}");
                }
                ServerMsg_DenyJoinGame.SendMessage("Failed to add player!", connectionID);
                return;
            }

            // With no saved entry, a fresh player starts at the spaceship with the "Hand" tool in
            // slot 0 and the "Drill" tool in slot 1.
            if (!Game.SaveData_World.GetPlayer(thisMsg.Username, out SaveData_Player playerData))
            {
                GD.Print("ClientMsg_JoinGame->Receive: failed to load player " + thisMsg.Username + " from save file, creating...");
                playerData = new SaveData_Player();
                playerData.PlayerName = thisMsg.Username;
                playerData.PlayerGlobalPosition = Game.World.Spaceship.GlobalPosition;
                playerData.ToolSlots[0] = new SaveData_ToolSlot() { ToolTypeId = Data.ToolTypes.GetIDFromName("Hand") };
                playerData.ToolSlots[1] = new SaveData_ToolSlot() { ToolTypeId = Data.ToolTypes.GetIDFromName("Drill") };
            }
            else
            {
                GD.Print("ClientMsg_JoinGame->Receive: loaded player " + thisMsg.Username + " from save file");
            }

            // These run for loaded and new players alike, filling in hand, upgrade and tool
            // entries the save data may lack.
            playerData.EnsureExistenceOfHandInEquipmentTypeIdLookupTable();
            playerData.EnsureExistenceOfAllUpgrades();
            playerData.EnsureCorrectToolsForUpgrades();

            // Pinned reactions and tracked materials are local state, so they are restored only
            // for the host on connection 0; each list is cleared first so entries from an earlier
            // session don't stack up.
            if (connectionID == 0 && playerData.PinnedReactionTypeNames != null)
            {
                PinnedReactions.PinnedReactionTypes.Clear();
                foreach (string name in playerData.PinnedReactionTypeNames)
                {
                    // Names that no longer resolve are logged and skipped rather than failing the
                    // join.
                    ReactionType reactionType = ReactionTypes.GetByName(name);
                    if (reactionType != null)
                    {
                        Gameplay.PinnedReactions.SetPinnedReactionType(reactionType);
                    }
                    else
                    {
                        GD.PrintErr("ClientMsg_JoinGame->Receive: failed to find reaction type " + name
                            + " for player " + thisMsg.Username);
                    }
                }
            }
            if (connectionID == 0 && playerData.TrackedMaterialTypeNames != null)
            {
                PinnedReactions.TrackedMaterialTypeIds.Clear();
                foreach (string name in playerData.TrackedMaterialTypeNames)
                {
                    short materialTypeId = Materials.ToMaterialTypeId(name);
                    // -1 marks a material name that ToMaterialTypeId could not match; such names
                    // are logged and skipped.
                    if (materialTypeId != -1)
                    {
                        Gameplay.PinnedReactions.SetTrackedMaterialTypeId(materialTypeId);
                    }
                    else
                    {
                        GD.PrintErr("ClientMsg_JoinGame->Receive: failed to find material type " + name
                            + " for player " + thisMsg.Username);
                    }
                }
            }


            //create snapshot
            SimPlayerSnapshot playerSnapshot = new SimPlayerSnapshot(playerData, serverPlayerID);

            GD.Print($"ClientMsg_JoinGame->Receive: created SimPlayerSnapshot for player {thisMsg.Username} with ID {serverPlayerID}");
            // The snapshot must be in the current state before the loop below, which writes every
            // player snapshot, the new one included, into the world save so the header sent to a
            // joining client is current.
            Simulation.CurrentState.AddPlayerSnapshot(playerSnapshot);
            GD.Print($"ClientMsg_JoinGame->Receive: added SimPlayerSnapshot for player {thisMsg.Username} with ID {serverPlayerID} to Simulation.CurrentState");

            //update world header with player data
            foreach (var playerSnapshotInList in Simulation.CurrentState.PlayerSnapshots)
            {
                SaveData_Player player = Game.SaveData_World.AddOrUpdatePlayer(playerSnapshotInList);
                GD.Print("ClientMsg_JoinGame->Receive: adding player " + player.PlayerName + " to world header");
            }

            //create avatar
            var hasAdded = Avatars.Add(serverPlayerID, out Avatar avatar);
            if (hasAdded)
            {
                // A zero position counts as unsaved: a loaded player stored at exactly (0, 0) is
                // moved to the spaceship, just like one with no position recorded.
                if (playerData.PlayerGlobalPosition == Vector2.Zero) //player has no saved position, use spaceship position
                {
                    GD.Print("ClientMsg_JoinGame->Receive: " + thisMsg.Username + " has no saved position, using spaceship position");
                    playerData.PlayerGlobalPosition = Game.World.Spaceship.GlobalPosition;
                }
                avatar.GlobalPosition = playerData.PlayerGlobalPosition;

                if (connectionID == 0) //server host is starting the game
                {
                    GD.Print("ClientMsg_JoinGame->Receive: " + thisMsg.Username + " is the local player");
                    Client.OnLocalPlayerJoined(serverPlayerID, avatar, playerSnapshot);

                    // Restores the host's saved toggles: jetpack on maps to Hover mode, off to
                    // Impulse.
                    Avatars.LocalAvatar.SetJetpackMode(playerData.IsJetpackOn ? JetpackMode.Hover : JetpackMode.Impulse);
                    Avatars.LocalAvatar.SetHelmetOn(playerData.IsHelmetOn);
                    Avatars.LocalAvatar.SetWearingRadSuit(playerData.IsRadResistOn);
                    Gameplay.SetVisionMode(playerData.CurrentVisionMode);

                    InputManager.SetCompassOn(playerData.IsCompassOn);
                    InputManager.SetFlashlightOn(playerData.IsFlashlightOn);
                }
                else //client is joining a game
                {
                    GD.Print("ClientMsg_JoinGame->Receive: " + thisMsg.Username + " is NOT the local player");
                    // Remote players get the settings sent in the message; the host branch does
                    // not apply them.
                    avatar.UpdateSettings(thisMsg.AvatarSettings.ToAvatarSettings());
                    Game.Cursors.CreateCursor(serverPlayerID);
                    Game.UI.OnClientBeginsSyncing(thisMsg.Username);
                    // Setting this flag makes the syncing check at the top of Receive deny other
                    // joins, and the server stays paused while this client takes in the world.
                    Game.ClientIsSyncing = true;
                    Game.Server.SetPaused(true);
                    //send header first: the client builds its world from it before the players arrive
                    ServerMsg_WorldHeader.SendMessage(Game.SaveData_World, connectionID);
                    // The order is world header, then the join reply to this client, then the
                    // PlayerJoined notice to all clients.
                    ServerMsg_OnJoinGame.SendMessage(connectionID);
                    if (Game.LOG_NETMSGS)
                    {
                        GD.Print($"ClientMsg_JoinGame->Receive: {thisMsg.Username} joined the game with ID {serverPlayerID}");
                    }
                    ServerMsg_PlayerJoined.SendMessageToClients(connectionID);
                    if (Game.LOG_NETMSGS)
                    {
                        GD.Print("ClientMsg_JoinGame->Receive: sent ServerMsg_PlayerJoined to all clients for " + thisMsg.Username);
                    }
                }

                // Recorded for host and remote joins alike once the avatar exists.
                Eventlog.AddToHistory(thisMsg.Username + " joined the game");
            }
            else //failed to add avatar
            {
                GD.PrintErr($"ClientMsg_JoinGame->Receive: failed to add avatar for player {connectionID}");
                // Reached when Avatars.Add fails; the client is told why through DenyJoinGame.
                ServerMsg_DenyJoinGame.SendMessage("Failed to add avatar!", connectionID);
            }
        }

    }
}
