using Atomcraft;
using Xunit;

namespace Game.Tests;

/// <summary>Worlds and sessions (jobs 10–14).</summary>
[Collection("Game")]
public class SessionTests(GameFixture game)
{
    [Fact]
    public void LoadingANewWorldGeneratesItsPlanetAndStartsTheSession()
    {
        game.EnsureSession();

        Assert.Equal(PageId.Gameplay, UI.CurrentPageId);
        Assert.NotNull(Avatars.LocalAvatar);
        Assert.Equal("Testworld", Atomcraft.Game.SaveData_World.Name);
        var planetDir = Path.Combine(game.UserDir, "Worlds", "Testworld", "primora");
        Assert.True(File.Exists(Path.Combine(planetDir, "Map.json")));
        Assert.NotEmpty(Directory.GetFiles(planetDir, "*.segment"));
    }
}
