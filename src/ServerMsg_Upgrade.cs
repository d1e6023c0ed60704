/*
 * Sends the result of an upgrade from the server to one client and applies it there. When the
 * message says the upgrade was applied, the client writes the new level into the local player's
 * save data and grants the tool tied to that level, if there is one. It then advances the
 * tutorial, sets the laser color for laser upgrades, and refreshes the HUD, audio and counters. A
 * missing save record or snapshot stops the work at that point, so every later step is skipped.
 */
using Atomcraft;
using MessagePack;
using System;
using System.Linq;
using static GlobalUtils;
using Godot;

[MessagePackObject(true)]
[Serializable]
public class ServerMsg_Upgrade : NetMsg
{
    /// <summary>
    /// When this is false the client does nothing with the message beyond logging its arrival.
    /// </summary>
    public bool UpgradeApplied;
    public string UpgradeName;
    public int Level;
    public int Tick;

    public ServerMsg_Upgrade() { OP = NetOP.SV_Upgrade; }
    public ServerMsg_Upgrade(bool upgradeApplied, string upgradeName, int level, int tick) { OP = NetOP.SV_Upgrade; UpgradeApplied = upgradeApplied; UpgradeName = upgradeName; Level = level; Tick = tick; }

    public static void SendMessage(bool upgradeApplied, string upgradeName, int level, int tick, int connectionId)
    {
        ServerMsg_Upgrade msg = new ServerMsg_Upgrade(upgradeApplied, upgradeName, level, tick);
        GD.Print($"ServerMsg_Upgrade->SendMessage: sending upgrade message to connection {connectionId} with upgrade {upgradeName} at level {level} and tick {tick}");
        Server.SendMessage(msg, connectionId);
    }

    public static void Receive(NetMsg msg)
    {
        GD.Print($"ServerMsg_Upgrade->Receive: received upgrade message from server");
        ServerMsg_Upgrade incomingMsg = (ServerMsg_Upgrade)msg;

        if (incomingMsg == null)
        {
            GD.PrintErr("ServerMsg_Upgrade->Receive: couldn't deserialize!");
            return;
        }

        if (incomingMsg.UpgradeApplied)
        {

            SaveData_Player playerSaveData = Game.LocalPlayerSaveData;
            if (playerSaveData == null)
            {
                GD.PrintErr($"ServerMsg_Upgrade->Receive: failed to get local player savedata!");
                return;
            }
            // Only upgrades already listed in the save data are accepted; an unknown name returns
            // before any level is written.
            if (!playerSaveData.UpgradeLevels.ContainsKey(incomingMsg.UpgradeName))
            {
                GD.PrintErr($"ServerMsg_Upgrade->Receive: upgrade {incomingMsg.UpgradeName} not found in player savedata!");
                return;
            }

            GD.Print($"ServerMsg_Upgrade->Receive: applying upgrade {incomingMsg.UpgradeName} with level {incomingMsg.Level} to player {playerSaveData.PlayerName}");
            playerSaveData.SetUpgradeLevel(incomingMsg.UpgradeName, incomingMsg.Level);

            // in case they got 100% in all upgrades category
            Client.EnsureProperAchievements();

            // The level is already saved by this point, so a missing snapshot leaves the save
            // updated but skips the tool grant, the tutorial step and every HUD refresh.
            SimPlayerSnapshot simPlayerSnapshot = Game.LocalPlayerSnapshot;
            if (simPlayerSnapshot == null)
            {
                GD.PrintErr($"ServerMsg_Upgrade->Receive: failed to get local player simSnapshot!");
                return;
            }

            // if there's a tool to grant, try to add it to the toolbox
            Upgrade incomingUpgrade = Upgrades.GetUpgrade(incomingMsg.UpgradeName);
            if (incomingUpgrade != null)
            {
                // Levels are 1-based while the cost list is 0-based: level 1 reads entry 0 and
                // level 3 reads entry 2. Level 0, or a level past the end of the list, yields null
                // and falls to the no-tool branch.
                UpgradeLevel upgradeLevel = incomingUpgrade.UpgradeCosts.ElementAtOrDefault(incomingMsg.Level - 1);

                // A ToolTypeId of -1 marks a level that grants no tool.
                if (upgradeLevel != null && upgradeLevel.ToolTypeId != -1)
                {
                    ToolType toolTypeToAdd = Data.ToolTypes.Get(upgradeLevel.ToolTypeId);

                    if (toolTypeToAdd != null)
                    {
                        GD.Print("ServerMsg_Upgrade->Receive: adding tool " + toolTypeToAdd.Name + " to toolbox");

                        // A false result means the tool was not added, but the level stays saved
                        // either way.
                        if (!simPlayerSnapshot.GiveEquipment(upgradeLevel.ToolTypeId))
                        {
                            GD.PrintErr("ServerMsg_Upgrade->Receive: failed to add tool " + toolTypeToAdd.Name + " to toolbox - no empty slots!");
                        }
                    }
                    else
                    {
                        GD.PrintErr($"ServerMsg_Upgrade->Receive: tool type ID {upgradeLevel.ToolTypeId} not found in Data.ToolTypes!");
                    }
                }
                else
                {
                    GD.Print("ServerMsg_Upgrade->Receive: upgrade " + incomingMsg.UpgradeName + " has no tool granted!");
                }
            }
            else
            {
                GD.PrintErr("ServerMsg_Upgrade->Receive: upgrade " + incomingMsg.UpgradeName + " not found in Upgrades!");
            }

            // tutorial
            if (Game.LocalProfile != null && Game.LocalProfile.TutorialStep == 3 && !TutorialGoal.Subgoals[3].IsComplete)
            {
                TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.UpgradeFirestarter);
            }

            // special case: it's a laser upgrade, so we need to update the laser color
            if (incomingMsg.UpgradeName == "LaserStrength")
            {
                // The laser color index is the level minus one, so LaserStrength level 2 gives
                // color 1.
                Game.LocalPlayerSaveData.LaserColor = incomingMsg.Level - 1;
            }

            HubWindow.Refresh();
            ToolbarHUD.Refresh();
            LaserStateHUD.Refresh();
            Gameplay.RefreshHUDElementVisibility();

            Audio.Play(AudioCueTypes.CHIME_SUCCESS);

            HelpGuideSystem.Refresh();

            // update rocket count
            int rocketCount = Utils.GetUpgradeLevelOrDefault("Rocket", 0);
            Gameplay.RocketCounterHUD.SetRocketCount(rocketCount);

            // and nuke count
            int nukeCount = Utils.GetUpgradeLevelOrDefault("Nuke", 0);
            Gameplay.NukeCounterHUD.SetRocketCount(nukeCount);
        }
    }
}
