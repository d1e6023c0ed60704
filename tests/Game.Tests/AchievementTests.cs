using Atomcraft;
using Xunit;
using AGame = Atomcraft.Game;
using SteamAchievement = Steamworks.Data.Achievement;

namespace Game.Tests;

/// <summary>
/// Achievements granted by the game's own path: buying a drill level (the upgrade button's
/// ClientMsg_Upgrade.SendMessage) grants the drill achievements through
/// Client.EnsureProperAchievements, which every join runs again.
/// </summary>
[Collection("Game")]
public class AchievementTests(GameFixture game)
{
    [Fact]
    public void AGrantWhileSteamIsSignedOutWaitsForTheNextSync()
    {
        game.EnsureSession();
        using var player = new PlayerWithout(Achievements.DRILL_IRON, drillLevel: 1);

        Steamworks.SteamClient.Shutdown();
        try
        {
            player.BuyDrillLevel();
            Assert.Contains(Achievements.DRILL_IRON, player.SaveData.Achievements);
        }
        finally
        {
            Steamworks.SteamClient.Init(0);
        }
        Assert.False(new SteamAchievement(Achievements.DRILL_IRON).State);

        // What a join does once Steam is there.
        Achievements.SyncPendingSteamAchievements();
        Assert.True(new SteamAchievement(Achievements.DRILL_IRON).State);
    }

    /// <summary>
    /// The local player at the given drill level, without the achievement in the save or on Steam;
    /// the player and the save's achievements are put back on dispose.
    /// </summary>
    private sealed class PlayerWithout : IDisposable
    {
        private readonly SimCommandTests.SavedPlayer _saved = new();
        private readonly List<string> _achievements;

        public SaveData_Player SaveData { get; } = AGame.LocalPlayerSaveData;

        public PlayerWithout(string achievement, int drillLevel)
        {
            _achievements = new List<string>(SaveData.Achievements);
            // As after the help guide's first refresh, which gives the Basics topic and with it
            // HELP_SINGLE: the drill's achievement is then the only new one.
            SaveData.UpgradeLevels[Upgrades.HELP_BASICS] = 1;
            if (!SaveData.Achievements.Contains(Achievements.HELP_SINGLE)) SaveData.Achievements.Add(Achievements.HELP_SINGLE);
            SaveData.Achievements.Remove(achievement);
            new SteamAchievement(achievement).Clear();
            SaveData.UpgradeLevels[Upgrades.DRILL] = drillLevel;
        }

        /// <summary>What the upgrade button does, with the level's cost in the inventory.</summary>
        public void BuyDrillLevel()
        {
            var snapshot = AGame.LocalPlayerSnapshot;
            foreach (var cost in Upgrades.GetUpgrade(Upgrades.DRILL).UpgradeCosts[SaveData.GetUpgradeLevel(Upgrades.DRILL)].Costs)
                snapshot.AddMaterialPrioritizingExistingStacks(cost.Key, cost.Value);
            ClientMsg_Upgrade.SendMessage(Upgrades.DRILL, AGame.LocalPlayerId, Simulation.CurrentState.Tick);
        }

        public void Dispose()
        {
            _saved.Dispose();
            SaveData.Achievements.Clear();
            SaveData.Achievements.AddRange(_achievements);
        }
    }
}
