/*
 * Drives the front-end pages through the shared game fixture's text commands (press, type, select,
 * tap, wait, screen) and checks the resulting page id, locale, settings JSON and profile files.
 * Most tests switch pages directly with SetUIPage, act, assert, and end with Leave so the next
 * test in the "Game" collection finds the menus in the session or at the main menu. Tests that
 * change the fixture's user folder move, copy or delete files in finally blocks to put it back.
 * The two quitting tests instead start the host program in a process of its own through
 * HostProcess, with a temporary user folder, because quitting ends that process; they feed it
 * commands on standard input and read what it prints.
 */
using System.Diagnostics;
using System.Text;
using Atomcraft;
using Godot;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests;

/// <summary>The front end: language, safety notice, main menu, profiles and quitting.</summary>
[Collection("Game")]
public class MenuTests(GameFixture game)
{
    /// <summary>
    /// Path prefix of the UI layer. game.Run commands take it as it stands, while GetNode calls on
    /// Tree.Root put "Game/" in front of it.
    /// </summary>
    private const string Ui = "CanvasLayer/UI";

    // ---- language -----------------------------------------------------------------------------------

    [Fact]
    public void ChoosingALanguageSetsTheLocaleRelabelsThePagesAndKeepsItInTheSettings()
    {
        // The locale is process-wide state shared with every later test in the collection, so the
        // finally block puts English back even when an assertion fails.
        try
        {
            Atomcraft.Game.UI.SetUIPage(PageId.LocalizationIntro);
            // The two frames of waiting let the pages relabel before the screen is read.
            game.Run($"press {Ui}/LocalizationIntro/FlagGrid/GridContainer/German/Button", "wait 2");
            Assert.Equal("de", TranslationServer.GetLocale());
            // "screen" returns the page's labels as "path: text" lines; the locale label is
            // matched by its key text.
            Assert.Contains("FlagGrid/LabelLocale: LOCALIZATION_GERMAN", game.Run($"screen {Ui}/LocalizationIntro"));
            // The choice is already on disk at this point: Settings() rereads DeviceSettings.json
            // on each call.
            Assert.Equal("de", Settings()["PreferredLanguage"]!.Value<string>());

            // Confirming the intro moves on to the safety notice and marks the locale as chosen in
            // the device settings.
            game.Run($"press {Ui}/LocalizationIntro/ButtonOk");
            Assert.Equal(PageId.SafetyNotice, UI.CurrentPageId);
            Assert.True(Atomcraft.Game.DeviceSettings.LocaleHasBeenSet);

            // Later, from the main menu's flag
            Atomcraft.Game.UI.SetUIPage(PageId.MainMenu);
            // Both presses go in one Run: the flag opens LocalizationMenu, and the second press
            // picks French on that page.
            game.Run($"press {Ui}/MainMenu/TextureButtonLocalization",
                $"press {Ui}/LocalizationMenu/FlagGrid/GridContainer/French/Button", "wait 2");
            Assert.Equal("fr", TranslationServer.GetLocale());
            Assert.Contains("FlagGrid/LabelLocale: LOCALIZATION_FRENCH", game.Run($"screen {Ui}/LocalizationMenu"));
            Assert.Equal("fr", Settings()["PreferredLanguage"]!.Value<string>());

            // and from the settings' language tab
            Atomcraft.Game.UI.SetUIPage(PageId.SettingsMenu);
            // The settings page shows its language tab first, then the flag grid inside that tab
            // takes the press.
            game.Run($"press {Ui}/SettingsMenu/ButtonLocalization",
                $"press {Ui}/SettingsMenu/Localization/FlagGrid/GridContainer/Polish/Button");
            Assert.Equal("pl", TranslationServer.GetLocale());
            Assert.Equal("pl", Settings()["PreferredLanguage"]!.Value<string>());
        }
        finally
        {
            LocalizationMenu.ChangeLocalization("en");
            Leave();
        }
    }

    [Fact]
    public void TheLanguageMenuGoesBackToThePageThatOpenedIt()
    {
        try
        {
            Atomcraft.Game.UI.SetUIPage(PageId.MainMenu);
            // Back must return to the opener, here the main menu.
            game.Run($"press {Ui}/MainMenu/TextureButtonLocalization", $"press {Ui}/LocalizationMenu/ButtonBack");
            Assert.Equal(PageId.MainMenu, UI.CurrentPageId);

            // Same check from the in-game menu, this time leaving by Escape instead of the Back
            // button.
            Atomcraft.Game.UI.SetUIPage(PageId.InGameMenu);
            game.Run($"press {Ui}/InGameMenu/TextureButtonLocalization");
            Assert.Equal(PageId.LocalizationMenu, UI.CurrentPageId);
            game.Run("tap Escape");
            Assert.Equal(PageId.InGameMenu, UI.CurrentPageId);
        }
        finally
        {
            Leave();
        }
        // Checked only when the try block passed: after Leave the tree must not stay paused from
        // the in-game menu.
        Assert.False(game.Tree.Paused);
    }

    // ---- safety notice ------------------------------------------------------------------------------

    [Fact]
    public void TheSafetyNoticeLeadsToTheMainMenuByItsButtonOrByEscape()
    {
        // Both ways out of the notice are checked, and each ends on the main menu.
        Atomcraft.Game.UI.SetUIPage(PageId.SafetyNotice);
        game.Run($"press {Ui}/SafetyNotice/ButtonOK");
        Assert.Equal(PageId.MainMenu, UI.CurrentPageId);

        Atomcraft.Game.UI.SetUIPage(PageId.SafetyNotice);
        game.Run("tap Escape");
        Assert.Equal(PageId.MainMenu, UI.CurrentPageId);
        Leave();
    }

    // ---- main menu ----------------------------------------------------------------------------------

    [Fact]
    public void TheMainMenuOpensThePlayerPagesTheSettingsAndTheDiscordInvite()
    {
        // No profile yet: a new player is made first.
        string aside = Directory.CreateTempSubdirectory("profiles").FullName;
        // Every profile file is moved aside so the single-player button finds none and opens
        // NewPlayerMenu; they come back in the finally block.
        foreach (var file in Directory.GetFiles(game.UserDir, "*.profile")) File.Move(file, Path.Combine(aside, Path.GetFileName(file)));
        try
        {
            Atomcraft.Game.UI.SetUIPage(PageId.MainMenu);
            game.Run($"press {Ui}/MainMenu/FullGame/ButtonSinglePlayer");
            Assert.Equal(PageId.NewPlayerMenu, UI.CurrentPageId);

            // With exactly one profile saved, the same button routes to SelectPlayerMenu instead
            // and records the single-player flow.
            FileManager.SaveProfile(new SaveData_Profile { PlayerName = "Menuplayer" });
            Atomcraft.Game.UI.SetUIPage(PageId.MainMenu);
            game.Run($"press {Ui}/MainMenu/FullGame/ButtonSinglePlayer");
            Assert.Equal(PageId.SelectPlayerMenu, UI.CurrentPageId);
            Assert.Equal(FrontEndFlow.SinglePlayer, UI.FrontEndFlow);
        }
        finally
        {
            // The test's own profile is deleted first, so after the move back the folder holds
            // just the files it had before; File.Delete does not throw if the file is already
            // gone.
            File.Delete(Path.Combine(game.UserDir, "Menuplayer.profile"));
            foreach (var file in Directory.GetFiles(aside)) File.Move(file, Path.Combine(game.UserDir, Path.GetFileName(file)));
        }

        Atomcraft.Game.UI.SetUIPage(PageId.MainMenu);
        game.Run($"press {Ui}/MainMenu/FullGame/ButtonSettings");
        Assert.Equal(PageId.SettingsMenu, UI.CurrentPageId);

        Atomcraft.Game.UI.SetUIPage(PageId.MainMenu);
        // Printed captures console output while the press runs; the invite button must print a
        // "OS.ShellOpen: " line with its link and must leave the page unchanged.
        Assert.Contains("OS.ShellOpen: https://community.example/invite", Printed(() => game.Run($"press {Ui}/MainMenu/FullGame/ButtonDiscord")));
        Assert.Equal(PageId.MainMenu, UI.CurrentPageId);
        Leave();
    }

    [Fact]
    public void TheLogoShakesOnTwoClicksAndBlowsApartBySixClicks()
    {
        Atomcraft.Game.UI.SetUIPage(PageId.MainMenu);
        var menu = game.Tree.Root.GetNode<MainMenu>($"Game/{Ui}/MainMenu");
        var letter = menu.GetNode<LogoLetter>("Logo_M");
        var button = menu.GetNode<Control>("FullGame/ButtonExit");
        // The letter's starting global position, compared after the clicks.
        Vector2 home = letter.GlobalPosition;

        // Two clicks on the O only shake the letters: the M moves, but the exit button is not yet
        // rotated.
        game.Run($"press {Ui}/MainMenu/Logo_O/Button", $"press {Ui}/MainMenu/Logo_O/Button");
        Assert.NotEqual(home, letter.GlobalPosition);
        Assert.Equal(0f, button.Rotation);
        // Forty frames are enough for the shake to settle the M back at exactly its starting spot.
        game.Run("wait 40");
        Assert.Equal(home, letter.GlobalPosition);

        // Four more clicks make six in all, the count at which the logo blows apart: the exit
        // button turns and the M ends up more than 300 pixels away.
        for (int i = 0; i < 4; i++) game.Run($"press {Ui}/MainMenu/Logo_O/Button");
        game.Run("wait 60");
        Assert.NotEqual(0f, button.Rotation);
        Assert.True(letter.GlobalPosition.DistanceTo(home) > 300, $"the letter stayed near its place ({letter.GlobalPosition})");
        Leave();
    }

    // ---- credits and demo completion ----------------------------------------------------------------

    [Fact]
    public void TheCreditsGoBackToTheMainMenuAndTheDemoCompletionScreenPausesUntilContinue()
    {
        Atomcraft.Game.UI.SetUIPage(PageId.CreditsScreen);
        game.Run($"press {Ui}/CreditsScreen/ButtonBack");
        Assert.Equal(PageId.MainMenu, UI.CurrentPageId);

        // The demo completion screen is shown over a running session, with no gameplay window
        // open.
        game.EnsureSession();
        Gameplay.SetCurrentWindowId(WindowId.None);
        Atomcraft.Game.UI.SetUIPage(PageId.DemoCompletionScreen);
        // Showing the page pauses the tree, and the tick staying equal across ten frames shows the
        // simulation stopped with it.
        Assert.True(game.Tree.Paused);
        int tick = Atomcraft.Game.Tick;
        game.Run("wait 10");
        Assert.Equal(tick, Atomcraft.Game.Tick);

        // Continue returns to gameplay and unpauses; the two frames let at least one tick advance.
        game.Run($"press {Ui}/DemoCompletionScreen/ButtonContinue", "wait 2");
        Assert.Equal(PageId.Gameplay, UI.CurrentPageId);
        Assert.False(game.Tree.Paused);
        Assert.True(Atomcraft.Game.Tick > tick);
    }

    // ---- quitting -----------------------------------------------------------------------------------

    [Fact]
    public void ExitingFromTheMainMenuSavesTheDeviceSettingsAndTheProfile()
    {
        // A fresh folder gives the child process no settings and no profiles, so it opens on
        // LocalizationIntro and the command list starts there.
        var userDir = Directory.CreateTempSubdirectory("quit").FullName;
        using var host = new HostProcess(userDir);
        // The command list creates the "Quitter" profile, backs out to the main menu, and ends
        // with a screen of the exit button; that label turning up in the output shows that every
        // earlier command was handled.
        host.Send($"press {Ui}/LocalizationIntro/ButtonOk", $"press {Ui}/SafetyNotice/ButtonOK",
            $"press {Ui}/MainMenu/FullGame/ButtonSinglePlayer",
            $"type {Ui}/NewPlayerMenu/LineEdit Quitter", $"press {Ui}/NewPlayerMenu/ButtonCreate",
            $"press {Ui}/NewWorldMenu/ButtonBack", $"press {Ui}/SelectPlayerMenu/ButtonBack",
            $"screen {Ui}/MainMenu/FullGame/ButtonExit");
        host.WaitFor("Label: MENU_MAIN_BUTTON_EXIT");
        // Both files are deleted after their first write, so finding them after the exit proves
        // the exit itself saved them.
        File.Delete(Path.Combine(userDir, "Quitter.profile"));
        File.Delete(Path.Combine(userDir, "DeviceSettings.json"));

        host.Send($"press {Ui}/MainMenu/FullGame/ButtonExit");
        // Pressing Exit must end the process on its own; WaitForExit throws if it does not.
        host.WaitForExit();

        Assert.True(JObject.Parse(File.ReadAllText(Path.Combine(userDir, "DeviceSettings.json")))["LocaleHasBeenSet"]!.Value<bool>());
        Assert.Equal("Quitter", JObject.Parse(File.ReadAllText(Path.Combine(userDir, "Quitter.profile")))["PlayerName"]!.Value<string>());
        Directory.Delete(userDir, true);
    }

    [Fact]
    public void QuittingFromTheInGameMenuSavesTheSettingsTheProfileAndTheWorld()
    {
        game.EnsureSession();
        var userDir = Directory.CreateTempSubdirectory("quit").FullName;
        // A settings file with LocaleHasBeenSet true makes the host skip the language intro, so
        // the first command answers the safety notice.
        File.WriteAllText(Path.Combine(userDir, "DeviceSettings.json"), "{\"LocaleHasBeenSet\":true,\"ShowTutorials\":false}");
        File.Copy(Path.Combine(game.UserDir, "Tester.profile"), Path.Combine(userDir, "Tester.profile"));
        CopyDirectory(Path.Combine(game.UserDir, "Worlds", "Testworld"), Path.Combine(userDir, "Worlds", "Testworld"));
        var header = Path.Combine(userDir, "Worlds", "Testworld", "Testworld.world");
        // The world header's last-played time before the run, compared after the quit.
        var lastPlayed = JObject.Parse(File.ReadAllText(header))["LastPlayedTime"]!.Value<DateTime>();

        using var host = new HostProcess(userDir);
        host.Send($"press {Ui}/SafetyNotice/ButtonOK", $"press {Ui}/MainMenu/FullGame/ButtonSinglePlayer",
            $"press {Ui}/SelectPlayerMenu/ScrollContainer/MarginContainer/VBoxContainer/ProfileButton",
            $"press {Ui}/SelectWorldMenu/ScrollContainer/MarginContainer/VBoxContainer/WorldButton");
        // The host runs no frames while it waits for a command, so runFrames keeps sending waits
        // until the session start is printed.
        host.WaitFor("Entities->OnSessionStart", runFrames: true);
        // Escape opens the in-game menu; the screen of its quit button is the signal, as in the
        // exit test.
        host.Send("wait 5", "tap Escape", $"screen {Ui}/InGameMenu/ButtonQuit");
        host.WaitFor("Label: BUTTON_QUIT");
        // As in the exit test, the files are removed so only the quit can write them again.
        File.Delete(Path.Combine(userDir, "Tester.profile"));
        File.Delete(Path.Combine(userDir, "DeviceSettings.json"));

        host.Send($"press {Ui}/InGameMenu/ButtonQuit");
        string output = host.WaitForExit();

        // The quit must save the world as well: the output names the saved planet, the header's
        // last-played time moves forward, and a first backup of the header exists.
        Assert.Contains("Saved planet: primora", output);
        Assert.True(File.Exists(Path.Combine(userDir, "DeviceSettings.json")));
        Assert.True(File.Exists(Path.Combine(userDir, "Tester.profile")));
        Assert.True(JObject.Parse(File.ReadAllText(header))["LastPlayedTime"]!.Value<DateTime>() > lastPlayed);
        Assert.True(File.Exists(header + ".backup1"));
        Directory.Delete(userDir, true);
    }

    // ---- create a profile ---------------------------------------------------------------------------

    [Fact]
    public void CreatingAProfileWritesItsFileWithTheChosenNameAndLook()
    {
        var file = Path.Combine(game.UserDir, "Nova.profile");
        var menu = $"{Ui}/NewPlayerMenu";
        try
        {
            Atomcraft.Game.UI.SetUIPage(PageId.NewPlayerMenu);
            // The name field starts with a rolled name, and the randomize button must change it.
            string rolled = LineText();
            game.Run($"press {menu}/TextureButtonRandomizeName");
            Assert.NotEqual(rolled, LineText());

            // Two right presses move the carousel from species 0 to species 2, the robot, whose
            // avatar is CarouselAvatar_2; the helmet colour #00ff00 later shows up in the file as
            // G 1 and R 0.
            game.Run($"type {menu}/LineEdit Nova",
                $"press {menu}/ButtonCharacterRight", $"press {menu}/ButtonCharacterRight",
                $"select {menu}/ColorPickerButtonHelmet #00ff00", $"press {menu}/ButtonToggleHelmet");
            Assert.Equal("SPECIES_ROBOT", game.Tree.Root.GetNode<Label>($"Game/{menu}/LabelSpecies").Text);
            var avatar = game.Tree.Root.GetNode<CarouselAvatar>($"Game/{menu}/AvatarCarousel/CarouselAvatar_2").Avatar;
            Assert.True(avatar.IsHelmetOn);
            // choosing the hair takes the helmet off to show it
            game.Run($"press {menu}/ButtonHairRight");
            Assert.False(avatar.IsHelmetOn);

            // Create writes <name>.profile and leaves the page; HairId is 1 after the single hair
            // press.
            game.Run($"press {menu}/ButtonCreate");
            var look = JObject.Parse(File.ReadAllText(file))["AvatarSettings"]!;
            Assert.Equal("Nova", JObject.Parse(File.ReadAllText(file))["PlayerName"]!.Value<string>());
            Assert.Equal((int)CharacterTypeIndex.Robot, look["CharacterTypeIndex"]!.Value<int>());
            Assert.Equal(1, look["HairId"]!.Value<int>());
            Assert.Equal(1f, look["HelmetColor"]!["G"]!.Value<float>());
            Assert.Equal(0f, look["HelmetColor"]!["R"]!.Value<float>());
            // The robot's other colours stay its own (a yellow suit).
            Assert.Equal(1f, look["SpacesuitColor"]!["G"]!.Value<float>());
            Assert.NotEqual(PageId.NewPlayerMenu, UI.CurrentPageId);
        }
        finally
        {
            // the carousel keeps its place between visits: back to the first species and hair
            Atomcraft.Game.UI.SetUIPage(PageId.NewPlayerMenu);
            // One hair-left and two character-left presses undo the one hair-right and two
            // character-right presses made above.
            game.Run($"press {menu}/ButtonHairLeft", $"press {menu}/ButtonCharacterLeft", $"press {menu}/ButtonCharacterLeft");
            File.Delete(file);
            Leave();
        }
    }

    [Fact]
    public void AProfileNeedsANameOfAtMost26LettersAndTheRolledNameFollowsTheSpecies()
    {
        var menu = $"{Ui}/NewPlayerMenu";
        var before = Directory.GetFiles(game.UserDir, "*.profile");
        try
        {
            Atomcraft.Game.UI.SetUIPage(PageId.NewPlayerMenu);
            // Typing nothing and pressing Create keeps the page open and writes no profile file.
            game.Run($"type {menu}/LineEdit ", $"press {menu}/ButtonCreate");
            Assert.Equal(PageId.NewPlayerMenu, UI.CurrentPageId);
            // The folder's profile list must be the same as before the attempt.
            Assert.Equal(before, Directory.GetFiles(game.UserDir, "*.profile"));

            // A rolled name is replaced by one of the next species; a typed one stays.
            game.Run($"press {menu}/TextureButtonRandomizeName", $"press {menu}/ButtonCharacterRight");
            // After a roll, the next species' rolled name must be one of this list.
            Assert.Contains(LineText(), new[] { "Slippy", "Gloop", "Mucus", "Slimey", "Globby", "Squelch", "Drip", "Ooze", "Blob", "Squish" });
            // The typed name is 30 characters; the field keeps its first 26, and unlike a rolled
            // name it survives the species change.
            game.Run($"type {menu}/LineEdit Abcdefghijklmnopqrstuvwxyz0123", $"press {menu}/ButtonCharacterLeft");
            Assert.Equal("Abcdefghijklmnopqrstuvwxyz", LineText());

            game.Run($"press {menu}/ButtonCreate");
            Assert.True(File.Exists(Path.Combine(game.UserDir, "Abcdefghijklmnopqrstuvwxyz.profile")));
        }
        finally
        {
            File.Delete(Path.Combine(game.UserDir, "Abcdefghijklmnopqrstuvwxyz.profile"));
            Leave();
        }
    }

    // ---- select a profile ---------------------------------------------------------------------------

    [Fact]
    public void SelectingAProfileLoadsItAndGoesOnByTheFrontEndFlow()
    {
        // The current local profile is kept so the finally block can load it again.
        var previous = Atomcraft.Game.LocalProfile;
        FileManager.SaveProfile(new SaveData_Profile { PlayerName = "Picked" });
        try
        {
            Atomcraft.Game.UI.SetUIPage(PageId.MainMenu);
            game.Run($"press {Ui}/MainMenu/FullGame/ButtonSinglePlayer");
            game.Run($"press {ProfileButtonPath("Picked")}");
            Assert.Equal("Picked", Atomcraft.Game.LocalProfile.PlayerName);
            // With no worlds saved, picking a profile goes to NewWorldMenu; otherwise it goes to
            // SelectWorldMenu.
            Assert.Equal(FileManager.GetWorlds().Count == 0 ? PageId.NewWorldMenu : PageId.SelectWorldMenu, UI.CurrentPageId);

            // Each multiplayer flow is set directly before the press and sends the same profile
            // button to its own page.
            foreach (var (flow, page) in new[] { (FrontEndFlow.MultiplayerHostAndPlay, PageId.SelectWorldMenu), (FrontEndFlow.MultiplayerJoinGame, PageId.JoinGameMenu) })
            {
                Atomcraft.Game.UI.SetUIPage(PageId.SelectPlayerMenu);
                UI.SetFrontEndFlow(flow);
                game.Run($"press {ProfileButtonPath("Picked")}");
                Assert.Equal(page, UI.CurrentPageId);
            }
        }
        finally
        {
            File.Delete(Path.Combine(game.UserDir, "Picked.profile"));
            if (previous != null) Atomcraft.Game.LoadLocalProfile(previous);
            Leave();
        }
    }

    // ---- delete a profile ---------------------------------------------------------------------------

    [Fact]
    public void DeletingAProfileAfterConfirmingRemovesItsFileAndKeepsTheWorlds()
    {
        var file = Path.Combine(game.UserDir, "Doomed.profile");
        FileManager.SaveProfile(new SaveData_Profile { PlayerName = "Doomed" });
        // World names before the deletion; deleting a profile must leave this list unchanged.
        var worlds = FileManager.GetWorlds().Select(w => w.Name).ToList();
        try
        {
            Atomcraft.Game.UI.SetUIPage(PageId.SelectPlayerMenu);
            // The delete icon sits inside the profile's button row and opens a confirmation page
            // showing that profile's name.
            game.Run($"press {ProfileButtonPath("Doomed")}/TextureButtonDelete");
            Assert.Equal(PageId.DeletePlayerConfirmation, UI.CurrentPageId);
            Assert.Contains("ProfileButton/LabelName: Doomed", game.Run($"screen {Ui}/DeletePlayerConfirmation"));
            // Back cancels the deletion: the page returns and the file stays.
            game.Run($"press {Ui}/DeletePlayerConfirmation/ButtonBack");
            Assert.Equal(PageId.SelectPlayerMenu, UI.CurrentPageId);
            Assert.True(File.Exists(file));

            // Erase removes the file and rebuilds the list without the name.
            game.Run($"press {ProfileButtonPath("Doomed")}/TextureButtonDelete", $"press {Ui}/DeletePlayerConfirmation/ButtonErase");
            Assert.Equal(PageId.SelectPlayerMenu, UI.CurrentPageId);
            Assert.False(File.Exists(file));
            Assert.DoesNotContain(": Doomed", game.Run($"screen {Ui}/SelectPlayerMenu"));
            Assert.Equal(worlds, FileManager.GetWorlds().Select(w => w.Name).ToList());
        }
        finally
        {
            File.Delete(file);
            Leave();
        }
    }

    // ---- helpers ------------------------------------------------------------------------------------

    /// <summary>
    /// Leaves the menus as the other tests expect them: in the running session, if any. A few frames
    /// let the pages' pending awaits end (the test waits for them).
    /// </summary>
    private void Leave()
    {
        // Goes to gameplay if a session runs, otherwise to the main menu.
        Atomcraft.Game.UI.SetUIPage(Atomcraft.Game.InSession ? PageId.Gameplay : PageId.MainMenu);
        game.Run("wait 5");
    }

    /// <summary>
    /// Reads the file fresh on every call, so each assertion sees the latest write.
    /// </summary>
    private JObject Settings() => JObject.Parse(File.ReadAllText(Path.Combine(game.UserDir, "DeviceSettings.json")));

    private string LineText() => game.Tree.Root.GetNode<LineEdit>($"Game/{Ui}/NewPlayerMenu/LineEdit").Text;

    /// <summary>The absolute path of the shown profile button of the player.</summary>
    private string ProfileButtonPath(string playerName) =>
        (string)game.Tree.Root.GetNode($"Game/{Ui}/SelectPlayerMenu/ScrollContainer/MarginContainer/VBoxContainer")
            .GetChildren().OfType<ProfileButton>().Single(b => b.Profile?.PlayerName == playerName).GetPath();

    /// <summary>What the game printed to standard output while the action ran.</summary>
    private static string Printed(Action action)
    {
        // The previous writer is restored in finally, so a throwing action cannot leave console
        // output captured.
        var previous = System.Console.Out;
        var writer = new StringWriter();
        System.Console.SetOut(writer);
        try { action(); }
        finally { System.Console.SetOut(previous); }
        return writer.ToString();
    }

    /// <summary>
    /// Copies files first, then recurses into each subfolder; File.Copy does not overwrite, so the
    /// target must not already hold the same files.
    /// </summary>
    private static void CopyDirectory(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (var file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        foreach (var dir in Directory.GetDirectories(from)) CopyDirectory(dir, Path.Combine(to, Path.GetFileName(dir)));
    }
}

/// <summary>The start program in a process of its own, given the player's commands a few at a time.</summary>
internal sealed class HostProcess : IDisposable
{
    /// <summary>
    /// The child process running the host program; HostProcess owns it and kills it in Dispose if
    /// it is still running.
    /// </summary>
    private readonly Process _process;
    /// <summary>
    /// All stdout and stderr lines, interleaved in arrival order.
    /// </summary>
    private readonly StringBuilder _output = new();

    public HostProcess(string userDir)
    {
        _process = Process.Start(StartInfo(userDir))!;
        // Both handlers run on thread-pool threads, so each append takes the same lock that Output
        // reads under.
        _process.OutputDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
        _process.ErrorDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
        // The asynchronous reads must begin for the DataReceived events to fire at all.
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();
    }

    /// <summary>The start program with a user folder (and Steam folder) of its own, its input and output redirected.</summary>
    public static ProcessStartInfo StartInfo(string userDir)
    {
        // The host assembly is run through "dotnet", with its path quoted in case it contains
        // spaces.
        var host = typeof(global::Host.Program).Assembly.Location;
        var info = new ProcessStartInfo("dotnet", $"\"{host}\"") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        // Both environment variables point inside the given folder, so the run writes nothing
        // outside it.
        info.Environment["GODOT_USER_DIR"] = userDir;
        info.Environment["STEAM_STANDIN_DIR"] = Path.Combine(userDir, "steam");
        return info;
    }

    public void Send(params string[] commands)
    {
        // Flushing hands the commands to the child at once instead of leaving them in the writer's
        // buffer.
        foreach (var command in commands) _process.StandardInput.WriteLine(command);
        _process.StandardInput.Flush();
    }

    /// <summary>
    /// Waits until the program has printed the text; with runFrames, lets the game run frames
    /// meanwhile (the host runs none while it waits for a command).
    /// </summary>
    public void WaitFor(string text, bool runFrames = false, int seconds = 900)
    {
        // Polls every 100 ms, or every second when runFrames also sends "wait 10"; throws with all
        // output so far if the process ends or more than the given seconds pass, 900 by default.
        var clock = Stopwatch.StartNew();
        while (!Output.Contains(text))
        {
            if (_process.HasExited || clock.Elapsed.TotalSeconds > seconds)
                throw new TimeoutException($"the program did not print \"{text}\":\n{Output}");
            if (runFrames) Send("wait 10");
            Thread.Sleep(runFrames ? 1000 : 100);
        }
    }

    /// <summary>Waits until the program has ended and returns all it printed.</summary>
    public string WaitForExit(int seconds = 600)
    {
        // The timed wait bounds the wait; the untimed wait after it also lets the redirected
        // output finish arriving before Output is read.
        if (!_process.WaitForExit(seconds * 1000)) throw new TimeoutException($"the program did not end:\n{Output}");
        _process.WaitForExit();
        return Output;
    }

    private string Output { get { lock (_output) return _output.ToString(); } }

    public void Dispose()
    {
        // Kill(true) ends the whole process tree, for a test that failed before the program quit.
        if (!_process.HasExited) _process.Kill(true);
        _process.Dispose();
    }
}
