using Atomcraft;
using Godot;
using Xunit;
using AGame = Atomcraft.Game;

namespace Game.Tests;

/// <summary>
/// Rules of the types the game was missing: a projectile's impact, the periodic-table series of the
/// elements, and which control the mouse is over.
/// </summary>
[Collection("Game")]
public class MissingTypesTests(GameFixture game)
{
    [Fact]
    public void ARocketFlyingIntoAWallBlowsUpThere()
    {
        game.EnsureSession();
        using var patch = new SimCommandTests.Patch(half: 32);
        patch.Fill(12, -24, 14, 24, "Granite");
        AGame.LocalPlayerSaveData.UpgradeLevels["Rocket"] = 1;

        // What the rocket launcher does on a click: one rocket from the player's stock.
        ClientMsg_LaunchRocket.SendMessage(AGame.LocalPlayerId, new Vector2(patch.X, patch.Y), new Vector2(patch.X + 30, patch.Y), Simulation.CurrentState.Tick, ProjectileType.Rocket);
        Assert.Equal(0, AGame.LocalPlayerSaveData.GetUpgradeLevel("Rocket"));
        var rocket = Assert.Single(AGame.World.Entities.GetNode("Projectiles").GetChildren().OfType<Rocket>());
        Assert.Same(Avatars.LocalAvatar, rocket.Owner);
        Assert.Equal(new Vector2(1, 0), rocket.Direction);

        game.Run("wait 20");

        Assert.False(GodotObject.IsInstanceValid(rocket) && rocket.IsInsideTree());
        // The wall is broken where the rocket hit it, and stands beyond the blast.
        Assert.Equal(0, patch.Count(12, -1, 14, 1, "Granite"));
        Assert.True(patch.Heat(12, 0) > 1000);
        Assert.Equal(3 * 5, patch.Count(12, 20, 14, 24, "Granite"));
    }

    [Fact]
    public void ElementsFallIntoTheirSeriesWhichTheDiscoveryAchievementsCount()
    {
        game.EnsureSession();
        var series = Elements.SeriesByAtomicNumber;
        int[] InSeries(PeriodicTableSeries s) => series.Where(e => e.Value == s).Select(e => e.Key).OrderBy(n => n).ToArray();

        Assert.Equal(Enumerable.Range(1, 118), series.Keys.OrderBy(n => n));
        Assert.Equal(new[] { 3, 11, 19, 37, 55, 87 }, InSeries(PeriodicTableSeries.AlkaliMetals));
        Assert.Equal(new[] { 4, 12, 20, 38, 56, 88 }, InSeries(PeriodicTableSeries.AlkalineEarthMetals));
        Assert.Equal(new[] { 2, 10, 18, 36, 54, 86 }, InSeries(PeriodicTableSeries.NobleGases));
        Assert.Equal(Enumerable.Range(57, 15), InSeries(PeriodicTableSeries.Lanthanides));
        Assert.Equal(Enumerable.Range(89, 15), InSeries(PeriodicTableSeries.Actinides));
        Assert.Equal(PeriodicTableSeries.ReactiveNonmetals, series[1]);
        Assert.Equal(PeriodicTableSeries.Metalloids, series[14]);
        Assert.Equal(PeriodicTableSeries.TransitionMetals, series[26]);
        Assert.Equal(PeriodicTableSeries.PostTransitionMetals, series[13]);

        // The element list is in atomic-number order, by the names of the element materials.
        Assert.Equal(118, Groupings.AllElements.Count);
        Assert.Equal("Hydrogen", Groupings.AllElements[0]);
        Assert.Equal("Iron", Groupings.AllElements[25]);
        Assert.All(Groupings.AllElements, name => Assert.NotEqual(-1, name.ToMaterialTypeId()));

        // The discovery achievements check the series and rows against the player's elements.
        var discovery = AGame.LocalPlayerSaveData.ElementDiscovery;
        var kept = new HashSet<int>(discovery);
        try
        {
            discovery.Clear();
            discovery.UnionWith(new[] { 1, 2, 10, 18, 36, 54, 86 });
            Assert.True(Achievements.HasDiscoveredAllNobleGases());
            Assert.True(Achievements.HasDiscoveredAllInRow(1));
            Assert.False(Achievements.HasDiscoveredAllInRow(2));
            Assert.False(Achievements.HasDiscoveredAllAlkaliMetals());
            discovery.Remove(86);
            Assert.False(Achievements.HasDiscoveredAllNobleGases());
        }
        finally
        {
            discovery.Clear();
            discovery.UnionWith(kept);
        }
    }

    [Fact]
    public void TheControlUnderTheMouseIsTheHoveredOneAndShowsItsTooltip()
    {
        game.EnsureSession();
        var health = Gameplay.HealthHUD;
        var (position, size) = (health.Position, health.Size);
        var tooltip = Gameplay.Tooltip;
        try
        {
            // Where the HUD scene lays the health meter out (the scene is not in the repository).
            health.Position = new Vector2(40, 40);
            health.Size = new Vector2(160, 32);

            game.Run("mouse 100 56", "wait");
            Assert.Same(health, HoverSystem.CurrentHoveredControl);
            Assert.True(tooltip.Visible);
            Assert.Equal("HUD_HEALTH_METER", tooltip.GetNode<Label>("Label").Text);

            game.Run("mouse 100 300", "wait");
            Assert.Null(HoverSystem.CurrentHoveredControl);
            Assert.False(tooltip.Visible);

            // A late exit from a control left before does not clear the one entered since.
            HoverSystem.SetHoveredControl(health);
            HoverSystem.UnhoverControl(tooltip);
            Assert.Same(health, HoverSystem.CurrentHoveredControl);
            HoverSystem.UnhoverControl(health);
            Assert.Null(HoverSystem.CurrentHoveredControl);
        }
        finally
        {
            health.Position = position;
            health.Size = size;
            game.Run("mouse 100 300");
        }
    }
}
