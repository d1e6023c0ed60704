using Godot;
using Xunit;

namespace Game.Tests;

/// <summary>
/// The game, started once for the test run as the engine starts it once per process, on a user folder
/// of its own, and driven with the host's player commands. Tests that share it run one after another.
/// </summary>
public sealed class GameFixture
{
    public string UserDir { get; } = Directory.CreateTempSubdirectory("game-tests").FullName;
    public SceneTree Tree { get; }
    private readonly StringWriter _output = new();
    private readonly global::Host.Driver _driver;
    private bool _inSession;

    /// <summary>What the game printed as errors while the first session started.</summary>
    public string SessionStartErrors { get; private set; }

    public GameFixture()
    {
        System.Environment.SetEnvironmentVariable("GODOT_USER_DIR", UserDir);
        System.Environment.SetEnvironmentVariable("STEAM_STANDIN_DIR", Path.Combine(UserDir, "steam"));
        Tree = global::Host.Program.StartGame();
        _driver = new global::Host.Driver(Tree, _output);
    }

    /// <summary>Carries out the host commands and returns what they printed.</summary>
    public string Run(params string[] commands)
    {
        _output.GetStringBuilder().Clear();
        foreach (var command in commands) _driver.Execute(command);
        return _output.ToString();
    }

    /// <summary>
    /// Makes sure a single-player session runs: on the first call a profile and a world are created
    /// through the menus and the world is loaded (its planet generated).
    /// </summary>
    public void EnsureSession()
    {
        if (_inSession)
        {
            // Back to plain play, as a test may have left a page or a window open.
            if (Atomcraft.UI.CurrentPageId != PageId.Gameplay) Atomcraft.Game.UI.SetUIPage(PageId.Gameplay);
            Atomcraft.Gameplay.SetCurrentWindowId(WindowId.None);
            return;
        }
        Atomcraft.Game.UI.SetUIPage(PageId.MainMenu);
        SessionStartErrors = SimCommandTests.CaptureErrors(() =>
        {
            Run("press CanvasLayer/UI/MainMenu/FullGame/ButtonSinglePlayer",
                "type CanvasLayer/UI/NewPlayerMenu/LineEdit Tester",
                "press CanvasLayer/UI/NewPlayerMenu/ButtonCreate",
                "type CanvasLayer/UI/NewWorldMenu/Name/LineEdit Testworld",
                "press CanvasLayer/UI/NewWorldMenu/ButtonCreate",
                "press CanvasLayer/UI/SelectWorldMenu/ScrollContainer/MarginContainer/VBoxContainer/WorldButton");
            for (int i = 0; i < 600 && !Atomcraft.Game.SessionActive; i++) Run("wait");
        });
        Assert.True(Atomcraft.Game.SessionActive, "the session did not start");
        Run("wait 10");
        _inSession = true;
    }
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture> { }
