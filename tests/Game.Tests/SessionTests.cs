using Atomcraft;
using Godot;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests;

/// <summary>Worlds and sessions.</summary>
[Collection("Game")]
public class SessionTests(GameFixture game)
{
    private const string Ui = "CanvasLayer/UI";

    // ---- create a world -----------------------------------------------------------------------------

    [Fact]
    public void CreatingAWorldWritesItsHeaderWithTheChosenSettings()
    {
        // Removed in the finally block, so a failed run leaves no world behind.
        var dir = Path.Combine(game.UserDir, "Worlds", "Gamma");
        try
        {
            Atomcraft.Game.UI.SetUIPage(PageId.SelectWorldMenu);
            // Option 1 of each list is expected to be no enemies and creative mode, as the header
            // checks below.
            game.Run($"press {Ui}/SelectWorldMenu/ButtonNew",
                $"type {Ui}/NewWorldMenu/Name/LineEdit Gamma",
                $"select {Ui}/NewWorldMenu/Enemies/HBoxContainer/OptionButton 1",
                $"select {Ui}/NewWorldMenu/Mode/HBoxContainer/OptionButton 1",
                $"press {Ui}/NewWorldMenu/ButtonCreate");

            var header = JObject.Parse(File.ReadAllText(Path.Combine(dir, "Gamma.world")));
            Assert.Equal((int)WorldEnemySetting.None, header["EnemySetting"]!.Value<int>());
            Assert.Equal((int)WorldMode.Creative, header["Mode"]!.Value<int>());
            Assert.Equal("primora", header["PlanetTypeBaseName"]!.Value<string>());
            Assert.Equal(new[] { "primora" }, header["PlanetsDiscovered"]!.Values<string>());
            // Creating writes only the header; the planet folder first appears when the world is
            // loaded.
            Assert.Empty(Directory.GetDirectories(dir));

            Assert.Equal(PageId.SelectWorldMenu, UI.CurrentPageId);
            var button = WorldButton("Gamma");
            Assert.True(button.GetNode<Control>("HBoxContainer/TextureRectNoEnemies").Visible);
            Assert.True(button.GetNode<Control>("HBoxContainer/TextureRectMode").Visible);
        }
        finally
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Leave();
        }
    }

    [Fact]
    public void OnlyAPlanetThatIsNotComingSoonCanBeCreatedAndEachSaveKeepsFiveBackups()
    {
        var dir = Path.Combine(game.UserDir, "Worlds", "Delta");
        var carousel = $"{Ui}/NewWorldMenu/PlanetCarousel";
        try
        {
            Atomcraft.Game.UI.SetUIPage(PageId.SelectWorldMenu);
            game.Run($"press {Ui}/SelectWorldMenu/ButtonNew");
            var create = game.Tree.Root.GetNode<BaseButton>($"Game/{Ui}/NewWorldMenu/ButtonCreate");
            game.Run($"type {Ui}/NewWorldMenu/Name/LineEdit Delta");
            // Three presses either way land on coming-soon planets and a fourth wraps back to
            // primora.
            foreach (var side in new[] { "Right", "Left" })
            {
                for (int i = 1; i <= 3; i++)
                {
                    game.Run($"press {carousel}/ButtonPlanet{side}");
                    Assert.True(NewWorldMenu.PlanetCarousel.SpotlightPlanetType.IsComingSoon, NewWorldMenu.PlanetCarousel.SpotlightPlanetType.BaseName);
                    Assert.True(create.Disabled);
                    // Pressing the disabled button must neither change the page nor create the
                    // folder.
                    game.Run($"press {Ui}/NewWorldMenu/ButtonCreate");
                    Assert.Equal(PageId.NewWorldMenu, UI.CurrentPageId);
                    Assert.False(Directory.Exists(dir));
                }
                game.Run($"press {carousel}/ButtonPlanet{side}");
                Assert.Equal("primora", NewWorldMenu.PlanetCarousel.SpotlightPlanetType.BaseName);
                Assert.False(create.Disabled);
            }

            // Seven saves under one name, yet only five backups remain, so the oldest are dropped.
            for (int i = 0; i < 7; i++)
            {
                // Reopens the page each time, because creating returns to the world list.
                Atomcraft.Game.UI.SetUIPage(PageId.NewWorldMenu);
                game.Run($"type {Ui}/NewWorldMenu/Name/LineEdit Delta", $"press {Ui}/NewWorldMenu/ButtonCreate");
            }
            Assert.Equal(new[] { "Delta.world", "Delta.world.backup1", "Delta.world.backup2", "Delta.world.backup3", "Delta.world.backup4", "Delta.world.backup5" },
                Directory.GetFiles(dir).Select(Path.GetFileName).Order().ToArray());
            var button = WorldButton("Delta");
            // With default settings neither icon is shown.
            Assert.False(button.GetNode<Control>("HBoxContainer/TextureRectNoEnemies").Visible);
            Assert.False(button.GetNode<Control>("HBoxContainer/TextureRectMode").Visible);
        }
        finally
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Leave();
        }
    }

    // ---- load a new world, its planet generated -----------------------------------------------------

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
        Assert.DoesNotContain("reassigned outside a protected load", game.SessionStartErrors);
    }

    [Fact]
    public void TheSameWorldNameGivesTheSamePlanetOnEveryPlanetType()
    {
        game.EnsureSession();
        // The name alone sets the seed, so generating again must match the map already saved.
        var map = JsonConvert.DeserializeObject<SaveData_Map>(File.ReadAllText(Path.Combine(game.UserDir, "Worlds", "Testworld", "primora", "Map.json")))!;
        var primora = Generate(ProcGen_3.GenerateWorldAsync, "Testworld");
        Assert.Equal(map.RoomMatrix, primora.Map.RoomMatrix);
        Assert.Equal(map.SpaceshipPosition, primora.Map.SpaceshipPosition);

        foreach (var generator in new Func<int, Task<(SaveData_Map, short[], short[], Dictionary<string, Vector2I?>, List<SaveData_NPCState>)>>[]
                 { ProcGen_Ignis.GenerateWorldAsync, ProcGen_Cryalune.GenerateWorldAsync })
        {
            var first = Generate(generator, "Testworld");
            // Zero means no start room was placed.
            Assert.True(first.Map.SpaceshipPosition.X > 0, "no start room was placed");
            Assert.Equal(8, first.Npcs.Count);
            Assert.True(first.Cells.Any(cell => cell > 0), "no room was placed");
            // Another planet type must give a different layout for the same seed.
            Assert.NotEqual(primora.Map.RoomMatrix, first.Map.RoomMatrix);
            // A second run with the same name must match the first in every respect.
            var again = Generate(generator, "Testworld");
            Assert.Equal(first.Map.RoomMatrix, again.Map.RoomMatrix);
            Assert.Equal(first.Npcs.Select(n => n.TilePosition), again.Npcs.Select(n => n.TilePosition));
            // Compares contents, not array references.
            Assert.True(first.Cells.AsSpan().SequenceEqual(again.Cells), "the cells differ");
        }
    }

    // ---- delete a world -----------------------------------------------------------------------------

    [Fact]
    public void DeletingAWorldAfterConfirmingRemovesItsFolder()
    {
        var dir = Path.Combine(game.UserDir, "Worlds", "Epsilon");
        try
        {
            Atomcraft.Game.UI.SetUIPage(PageId.SelectWorldMenu);
            game.Run($"press {Ui}/SelectWorldMenu/ButtonNew", $"type {Ui}/NewWorldMenu/Name/LineEdit Epsilon", $"press {Ui}/NewWorldMenu/ButtonCreate");
            game.Run($"press {WorldButton("Epsilon").GetPath()}/TextureButtonDelete");
            Assert.Equal(PageId.DeleteWorldConfirmation, UI.CurrentPageId);
            // "screen" returns the page's text, in which each label is listed with its value.
            Assert.Contains("WorldButton/LabelName: Epsilon", game.Run($"screen {Ui}/DeleteWorldConfirmation"));
            // Back keeps the world.
            game.Run($"press {Ui}/DeleteWorldConfirmation/ButtonBack");
            Assert.Equal(PageId.SelectWorldMenu, UI.CurrentPageId);
            Assert.True(Directory.Exists(dir));

            game.Run($"press {WorldButton("Epsilon").GetPath()}/TextureButtonDelete", $"press {Ui}/DeleteWorldConfirmation/ButtonErase");
            Assert.Equal(PageId.SelectWorldMenu, UI.CurrentPageId);
            Assert.False(Directory.Exists(dir));
            Assert.DoesNotContain(": Epsilon", game.Run($"screen {Ui}/SelectWorldMenu"));
        }
        finally
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Leave();
        }
    }

    // ---- pause, resume, exit to the main menu -------------------------------------------------------

    [Fact]
    public void TheInGameMenuStopsTheWorldUntilStartEscapeOrBackClosesIt()
    {
        game.EnsureSession();
        Gameplay.SetCurrentWindowId(WindowId.None);
        Atomcraft.Game.UI.SetUIPage(PageId.Gameplay);

        // Each pair opens the menu with one input and closes it with another.
        foreach (var (open, close) in new[] { ("Escape", "Escape"), ("Start", "Start"), ("Escape", "Back") })
        {
            game.Run($"tap {open}");
            Assert.Equal(PageId.InGameMenu, UI.CurrentPageId);
            Assert.True(game.Tree.Paused);
            int tick = Atomcraft.Game.Tick;
            game.Run("wait 20");
            // The tick stays the same while the tree is paused.
            Assert.Equal(tick, Atomcraft.Game.Tick);

            game.Run($"tap {close}");
            Assert.Equal(PageId.Gameplay, UI.CurrentPageId);
            Assert.False(game.Tree.Paused);
            game.Run("wait 5");
            Assert.True(Atomcraft.Game.Tick > tick);
        }

        // An open window is closed first.
        Gameplay.SetCurrentWindowId(WindowId.HubWindow);
        game.Run("tap Escape");
        Assert.False(Gameplay.WindowIsOpen);
        Assert.Equal(PageId.Gameplay, UI.CurrentPageId);
    }

    [Fact]
    public void ExitingToTheMainMenuSavesTheWorldEndsTheSessionAndTheWorldLoadsAgain()
    {
        game.EnsureSession();
        var header = Path.Combine(game.UserDir, "Worlds", "Testworld", "Testworld.world");
        var before = File.GetLastWriteTimeUtc(header);
        Gameplay.SetCurrentWindowId(WindowId.None);
        Atomcraft.Game.UI.SetUIPage(PageId.Gameplay);
        game.Run("tap Escape");
        Vector2 position = Avatars.LocalAvatar.GlobalPosition;
        // Keeps a value that fails the Loading check below if the reload never ran.
        PageId pageWhileLoading = PageId.Gameplay;
        try
        {
            game.Run($"press {Ui}/InGameMenu/ButtonExitToMenu");
            Assert.Equal(PageId.MainMenu, UI.CurrentPageId);
            Assert.False(Atomcraft.Game.InSession);
            Assert.Null(Avatars.LocalAvatar);
            // Leaving must also unpause the tree.
            Assert.False(game.Tree.Paused);
            Assert.True(File.GetLastWriteTimeUtc(header) > before);
            var saved = JsonConvert.DeserializeObject<SaveData_World>(File.ReadAllText(header))!;
            Assert.True(position.DistanceTo(saved.Players.Single(p => p.PlayerName == "Tester").PlayerGlobalPosition) < 1);
            int tick = Atomcraft.Game.Tick;
            game.Run("wait 5");
            // Outside a session the tick does not advance.
            Assert.Equal(tick, Atomcraft.Game.Tick);
        }
        finally
        {
            // Load it again through the menus (the other tests share the session).
            if (!Atomcraft.Game.InSession)
            {
                Atomcraft.Game.UI.SetUIPage(PageId.MainMenu);
                game.Run($"press {Ui}/MainMenu/FullGame/ButtonSinglePlayer");
                game.Run($"press {ProfileButtonPath("Tester")}");
                game.Run($"press {WorldButton("Testworld").GetPath()}");
                // Read right after the press, while the world is still loading.
                pageWhileLoading = UI.CurrentPageId;
                // Waits up to 600 frames for the session and its avatar.
                for (int i = 0; i < 600 && !(Atomcraft.Game.SessionActive && Avatars.LocalAvatar != null); i++) game.Run("wait");
            }
            Gameplay.SetCurrentWindowId(WindowId.None);
            Atomcraft.Game.UI.SetUIPage(PageId.Gameplay);
        }

        // The avatar comes back where it was saved.
        Assert.Equal(PageId.Loading, pageWhileLoading);
        Assert.True(Atomcraft.Game.InSession);
        Assert.Equal(PageId.Gameplay, UI.CurrentPageId);
        // A looser bound than the one checked against the saved position.
        Assert.True(position.DistanceTo(Avatars.LocalAvatar.GlobalPosition) < 32, $"the avatar is at {Avatars.LocalAvatar.GlobalPosition}, saved at {position}");
    }

    // ---- helpers ------------------------------------------------------------------------------------

    /// <summary>
    /// Leaves the menus as the other tests expect them: in the running session, if any. A few frames
    /// let the pages' pending awaits end (the test waits for them).
    /// </summary>
    private void Leave()
    {
        // Back in gameplay when a session is running, otherwise the main menu.
        Atomcraft.Game.UI.SetUIPage(Atomcraft.Game.InSession ? PageId.Gameplay : PageId.MainMenu);
        game.Run("wait 5");
    }

    private Atomcraft.WorldButton WorldButton(string name) =>
        game.Tree.Root.GetNode($"Game/{Ui}/SelectWorldMenu/ScrollContainer/MarginContainer/VBoxContainer")
            .GetChildren().OfType<Atomcraft.WorldButton>().Single(b => b.World?.Name == name);

    private string ProfileButtonPath(string playerName) =>
        (string)game.Tree.Root.GetNode($"Game/{Ui}/SelectPlayerMenu/ScrollContainer/MarginContainer/VBoxContainer")
            .GetChildren().OfType<ProfileButton>().Single(b => b.Profile?.PlayerName == playerName).GetPath();

    /// <summary>Runs a planet generator for the world name, letting the game run frames until it ends.</summary>
    private (SaveData_Map Map, short[] Cells, List<SaveData_NPCState> Npcs) Generate(
        Func<int, Task<(SaveData_Map, short[], short[], Dictionary<string, Vector2I?>, List<SaveData_NPCState>)>> generator, string worldName)
    {
        var task = generator(Utils.StringToSeed(worldName));
        while (!task.IsCompleted) game.Run("wait");
        // The second and fourth results are not used here.
        var (map, cells, _, _, npcs) = task.Result;
        return (map, cells, npcs);
    }
}
