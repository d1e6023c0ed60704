using Atomcraft;
using Xunit;
using AGame = Atomcraft.Game;

namespace Game.Tests;

/// <summary>Platform services: the chat service's rich presence and the platform's sign-in.</summary>
[Collection("Game")]
public class PlatformTests(GameFixture game)
{
    [Fact]
    public void RichPresenceRunsWithoutItsClientAndCountsTheElementsOnJoinAndDiscovery()
    {
        game.EnsureSession();
        var presence = DiscordIntegration.Client;
        var save = AGame.LocalPlayerSaveData;

        // No presence client runs here: ours is up all the same, and the join set the element count.
        Assert.True(presence.IsInitialized);
        Assert.Equal("Atomcraft", presence.CurrentPresence.Assets.LargeImageText);
        Assert.Matches(@"^\d+ / 118 Elements$", presence.CurrentPresence.State);

        // Picking up an element not discovered yet counts it.
        var element = Atoms.ElementNameToAtomicNumber
            .Where(e => !save.ElementDiscovery.Contains(e.Value) && e.Key.ToMaterialTypeId() >= 0)
            .Select(e => e.Key.ToMaterialTypeId()).First();
        var snapshot = AGame.LocalPlayerSnapshot;
        try
        {
            snapshot.AddMaterialPrioritizingExistingStacks(element, 1);
            Assert.Equal($"{save.ElementDiscovery.Count} / 118 Elements", presence.CurrentPresence.State);
        }
        finally
        {
            snapshot.RemoveAllOfMaterial(element);
            Gameplay.AchievementPopUp.HidePopUp();
        }
    }

    [Fact]
    public void AFailedPlatformSignInShowsItsPopUpAndMultiplayerIsRefused()
    {
        var dir = Path.Combine(game.UserDir, "signed-out");
        using var player = new GameProcess(dir, Path.Combine(dir, "steam"), "not-a-steam-id", "Nobody");

        var atStart = player.Run("screen CanvasLayer/UI");
        Assert.Contains("PopUpMenu/LabelMsg: SteamClient.Init failed STEAM_STANDIN_ID 'not-a-steam-id'", atStart);
        // The game goes on signed out: its OK leads to the main menu, where multiplayer is refused.
        var hosting = player.Run("press CanvasLayer/UI/PopUpMenu/ButtonOK",
            "press-hidden CanvasLayer/UI/MainMenu/Demo/ButtonMultiplayer",
            "press CanvasLayer/UI/MultiplayerMenu/ButtonHostAndPlay",
            "screen CanvasLayer/UI");
        Assert.Contains("PopUpMenu/LabelMsg: SteamClient is NOT initialized!!!", hosting);
        Assert.Contains("MultiplayerMenu/ButtonJoinGame", player.Run("press CanvasLayer/UI/PopUpMenu/ButtonOK", "screen CanvasLayer/UI"));
        Assert.Contains("Game: _ExitTree", player.Quit());
    }
}
