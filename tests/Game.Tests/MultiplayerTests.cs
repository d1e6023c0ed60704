using System.Diagnostics;
using Atomcraft;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests;

/// <summary>
/// Multiplayer: two games on this machine, each started as a player starts it with a user
/// folder and a Steam user of its own, talking through the Steam stand-in. One session is played once
/// for all these tests (see Session); each test checks what its job left in it.
/// </summary>
[Collection("Game")]
public class MultiplayerTests(GameFixture game)
{
    // A first start asks for the language, then shows the safety notice.
    private static readonly string[] FirstStart = ["press CanvasLayer/UI/LocalizationIntro/ButtonOk", "press CanvasLayer/UI/SafetyNotice/ButtonOK"];
    private const string JoinFriendButton = "press CanvasLayer/UI/JoinGameMenu/ButtonFriend_0";
    private const string ProfileButton = "press CanvasLayer/UI/SelectPlayerMenu/ScrollContainer/MarginContainer/VBoxContainer/ProfileButton";

    [Fact]
    public void HostingAnOnlineGameOpensAPublicLobbyWithTheGamesRichPresence()
    {
        var s = Session.Get(game);

        Assert.Contains("Host->CreateLobby: 1001", s.HostStart);
        var lobbyId = (string)s.HostPresence["lobby_id"];
        Assert.Equal("+connect_lobby " + lobbyId, (string)s.HostPresence["connect"]);
        var lobby = s.HostLobby;
        Assert.Equal(1001UL, (ulong)lobby["owner"]);
        Assert.Equal(4, (int)lobby["maxMembers"]);
        Assert.True((bool)lobby["public"]);
        Assert.True((bool)lobby["joinable"]);
        Assert.Equal("1001", (string)lobby["data"]["game_name"]);
        // The host plays in its own game: its world is loaded and it is in it.
        Assert.Contains("ClientMsg_JoinGame->Receive: Tester is the local player", s.HostStart);
    }

    [Fact]
    public void AClientJoinsTheHostFromItsListOfFriendsPlaying()
    {
        var s = Session.Get(game);

        // Only the friend with an open game is listed (the third signed-in user hosts nothing).
        Assert.Contains("JoinGameMenu/ButtonFriend_0/Label: Hoster", s.ClientJoinMenu);
        Assert.DoesNotContain("ButtonFriend_1", s.ClientJoinMenu);
        Assert.Matches("SessionStatusScreen/Label: SESSION_STATUS_(CONNECTING_TO_LOBBY|JOINING_GAME)", s.ClientJoining);
        Assert.Contains("Client->TryJoinLobby: Joined Lobby " + (string)s.HostPresence["lobby_id"], s.Client.Output);
        Assert.Contains("ClientMsg_JoinGame->Receive: Bob joined the game with ID 1", s.Host.Output);
    }

    [Fact]
    public void TheJoiningClientGetsTheWholeWorldAndBothSidesGoOn()
    {
        var s = Session.Get(game);

        var joined = s.ClientJoined;
        // The header comes first, then the players, then every chunk; then the client is logged in.
        int header = joined.IndexOf("ServerMsg_WorldHeader->Receive", StringComparison.Ordinal);
        int players = joined.IndexOf("ServerMsg_OnJoinGame->Receive", StringComparison.Ordinal);
        int chunks = joined.IndexOf("ServerMsg_ChunkData->Receive: all chunks are valid!", StringComparison.Ordinal);
        int loggedIn = joined.IndexOf("Setting login step to LoggedIn", StringComparison.Ordinal);
        Assert.True(header >= 0 && header < players && players < chunks && chunks < loggedIn, joined);
        Assert.Contains("ServerMsg_PlayerJoined->Receive: Bob is the local player", joined);
        Assert.Contains("Tester is a remote player", joined);
        // Both play on: the client's gameplay page shows its HUD, the host no longer shows Bob syncing.
        Assert.Contains("Gameplay/Eventlog/Label", s.ClientScreenAfterJoin);
        Assert.Contains("PlayerSyncing", s.HostBannerWhileSyncing);
        Assert.DoesNotContain("PlayerSyncing", s.HostBannerAfterJoin);
        // The header the client built is the host's planet, kept in its own user folder.
        var header2 = JObject.Parse(File.ReadAllText(Path.Combine(s.Client.UserDir, "Worlds", ".world")));
        Assert.Equal("primora", (string)header2["PlanetTypeBaseName"]);
        // Checksums go out once the client is logged in and simulates.
        Assert.Contains("ClientMsg_Checksums->Receive", s.Host.Output);
    }

    [Fact]
    public void PlayersInOneGameSeeEachOther()
    {
        var s = Session.Get(game);

        // The event log tells both of the join.
        Assert.Contains("Tester joined the game", s.ClientScreenAfterJoin);
        Assert.Contains("Bob joined the game", s.ClientScreenAfterJoin);
        Assert.Contains("Bob joined the game", s.HostEventlogAfterJoin);
        // The host's helmet reaches the client.
        Assert.Contains("ServerMsg_Helmet->Receive", s.ClientPlay);
        // It keeps its helmet on when another player joins, and saves it so.
        Assert.True(s.TesterHelmetSaved, "a joining player's settings took the host's helmet off");
        // Bob walks on his own screen for a second, and the host, which saved where it saw him, follows.
        Assert.True(s.BobSavedX > s.BobStartX + 100, $"Bob went from x {s.BobStartX} to {s.BobSavedX}");
        // No message or frame failed on either side.
        foreach (var output in new[] { s.Host.Output, s.Client.Output })
        {
            Assert.DoesNotContain("ERROR: ", output);
            Assert.DoesNotContain("EXCEPTION ON MESSAGE", output);
            Assert.DoesNotContain("COULDN'T DESERIALIZE", output);
        }
    }

    [Fact]
    public void LeavingTellsTheOtherSide()
    {
        var s = Session.Get(game);

        // The client's exit: the host drops its player and avatar and logs it.
        Assert.Contains("ClientMsg_Disconnect->SendMessage", s.ClientLeave);
        Assert.Contains("Client 1 disconnected.", s.HostAfterClientLeft);
        Assert.Contains("Avatars->Remove: avatar with playerId 1 removed", s.HostAfterClientLeft);
        Assert.Contains("Player Bob has disconnected", s.HostEventlogAfterClientLeft);
        // The client stays in the main menu: the host closing its side is no "Session Ended" for it.
        Assert.Contains("MainMenu/", s.ClientScreenAfterLeave);
        Assert.DoesNotContain("PopUpMenu/", s.ClientScreenAfterLeave);
        // The host's exit ends the session for the client.
        Assert.Contains("PopUpMenu/LabelMsg: Session Ended", s.ClientScreenAfterHostLeft);
    }

    [Fact]
    public void ASteamJoinRequestStartsAClientSession()
    {
        var s = Session.Get(game);

        Assert.Contains("OnGameRichPresenceJoinRequested: +connect_lobby " + (string)s.HostPresence["lobby_id"], s.ClientRejoined);
        Assert.Contains("Starting online client", s.ClientRejoined);
        Assert.Contains("Setting login step to LoggedIn", s.ClientRejoined);
        // The host has dropped Bob's earlier state, so Bob is one player again.
        Assert.Contains("ServerMsg_OnJoinGame->Receive: Current planet type set to 'primora'", s.ClientRejoined);
        Assert.DoesNotContain("same key", s.ClientRejoined);
        Assert.Contains("Bob joined the game with ID 1", s.HostAfterRejoin);
    }

    [Fact]
    public void JoiningFromTheCommandLineAsksForTheProfileAndABadLobbyIdShowsItsPopUp()
    {
        var s = Session.Get(game);
        // A player with no profile yet makes one and joins the lobby it was started with.
        Assert.Contains("Eve joined the game with ID 2", s.HostAfterNewcomer);
        var userDir = Path.Combine(s.Dir, "cmdline");
        Session.WriteProfile(game, userDir, "Dora");
        using var player = new GameProcess(userDir, s.SteamDir, 1004, "Dora", "+connect_lobby", "not-a-lobby");

        var atStart = player.Run("screen CanvasLayer/UI");
        Assert.Contains("ProfileButton/LabelName: Dora", atStart);
        Assert.DoesNotContain("SafetyNotice/", atStart);

        var afterPick = player.Run(ProfileButton, "wait 5", "screen CanvasLayer/UI");
        Assert.Contains("Client->TryJoinLobby not-a-lobby", afterPick);
        Assert.Contains("PopUpMenu/LabelMsg: Invalid lobby ID format lobbyIdStr: not-a-lobby", afterPick);
        // Its OK leads back to the multiplayer menu.
        Assert.Contains("MultiplayerMenu/ButtonJoinGame", player.Run("press CanvasLayer/UI/PopUpMenu/ButtonOK", "screen CanvasLayer/UI"));
        player.Quit();
    }

    /// <summary>
    /// The session played once: Hoster hosts the shared test world (a copy of the in-process game's)
    /// with its profile Tester; Bob joins from the friends list, plays, leaves, comes back by a Steam
    /// join request, and is left behind when the host quits. A third user (Cleo) is signed in and hosts
    /// nothing. What each step printed is kept for the tests.
    /// </summary>
    private sealed class Session
    {
        private static Session _session;
        private static Exception _failure;

        public string Dir, SteamDir;
        public GameProcess Host, Client;
        public JObject HostPresence, HostLobby;
        public string HostStart, ClientJoinMenu, ClientJoining, ClientJoined, ClientScreenAfterJoin, HostScreenAfterJoin;
        public string HostBannerWhileSyncing, HostBannerAfterJoin, HostEventlogAfterJoin;
        public string ClientLeave, HostAfterClientLeft, HostEventlogAfterClientLeft, ClientScreenAfterLeave;
        public string ClientRejoined, HostAfterRejoin, ClientPlay, HostAfterNewcomer, ClientScreenAfterHostLeft;
        public float BobStartX, BobSavedX;
        public bool TesterHelmetSaved;

        public static Session Get(GameFixture game)
        {
            if (_session == null && _failure == null)
            {
                var session = new Session();
                try
                {
                    session.Play(game);
                    _session = session;
                }
                catch (Exception e)
                {
                    _failure = e;
                }
            }
            if (_failure != null) throw new InvalidOperationException("the multiplayer session failed", _failure);
            return _session;
        }

        /// <summary>A new user folder with a profile of the given name (a copy of the in-process game's).</summary>
        public static void WriteProfile(GameFixture game, string userDir, string name)
        {
            Directory.CreateDirectory(userDir);
            var profile = JsonConvert.DeserializeObject<SaveData_Profile>(File.ReadAllText(Path.Combine(game.UserDir, "Tester.profile")));
            profile.PlayerName = name;
            profile.TutorialComplete = true;
            File.WriteAllText(Path.Combine(userDir, name + ".profile"), JsonConvert.SerializeObject(profile));
        }

        private static void CopyDir(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (var dir in Directory.GetDirectories(from)) CopyDir(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        private void Play(GameFixture game)
        {
            game.EnsureSession();
            Dir = Path.Combine(game.UserDir, "multiplayer");
            SteamDir = Path.Combine(Dir, "steam");
            var hostDir = Path.Combine(Dir, "host");
            WriteProfile(game, hostDir, "Tester");
            File.Copy(Path.Combine(game.UserDir, "Tester.profile"), Path.Combine(hostDir, "Tester.profile"), true);
            CopyDir(Path.Combine(game.UserDir, "Worlds", "Testworld"), Path.Combine(hostDir, "Worlds", "Testworld"));
            GiveHelmet(Path.Combine(hostDir, "Worlds", "Testworld", "Testworld.world"), "Tester");
            var clientDir = Path.Combine(Dir, "client");
            WriteProfile(game, clientDir, "Bob");
            var otherDir = Path.Combine(Dir, "other");
            WriteProfile(game, otherDir, "Cleo");

            Host = new GameProcess(hostDir, SteamDir, 1001, "Hoster");
            Client = new GameProcess(clientDir, SteamDir, 1002, "Bob");
            using var other = new GameProcess(otherDir, SteamDir, 1003, "Cleo");
            try
            {
                // Host & Play: MultiplayerMenu's button sits in MainMenu's hidden demo set.
                Host.Run([.. FirstStart, "press-hidden CanvasLayer/UI/MainMenu/Demo/ButtonMultiplayer",
                    "press CanvasLayer/UI/MultiplayerMenu/ButtonHostAndPlay",
                    ProfileButton,
                    "press CanvasLayer/UI/SelectWorldMenu/ScrollContainer/MarginContainer/VBoxContainer/WorldButton",
                    "press CanvasLayer/UI/ServerSettingsMenu/ButtonStart"]);
                Assert.True(Host.RunUntil("Host->CreateLobby", 6000), Host.Output);
                Host.Run("wait 10");
                HostStart = Host.Output;
                HostPresence = (JObject)JObject.Parse(File.ReadAllText(Path.Combine(SteamDir, "users", "1001.json")))["richPresence"];
                HostLobby = JObject.Parse(File.ReadAllText(Path.Combine(SteamDir, "lobbies", (string)HostPresence["lobby_id"] + ".json")));
                other.Run(FirstStart);

                // Join from the list of friends playing.
                ClientJoinMenu = Client.Run([.. FirstStart, "press-hidden CanvasLayer/UI/MainMenu/Demo/ButtonMultiplayer",
                    "press CanvasLayer/UI/MultiplayerMenu/ButtonJoinGame",
                    ProfileButton,
                    "screen CanvasLayer/UI"]);
                int joinStart = Client.Output.Length;
                ClientJoining = Client.Run(JoinFriendButton, "screen CanvasLayer/UI");
                Assert.True(Host.RunUntil("Bob joined the game with ID 1", 600, Client), Host.Output);
                HostBannerWhileSyncing = Host.Run("screen CanvasLayer/UI/Gameplay/Banner");
                Assert.True(Client.RunUntil("Setting login step to LoggedIn", 6000, Host), Client.Output);
                GameProcess.RunTogether(30, Host, Client);
                ClientJoined = Client.Output.Substring(joinStart);
                ClientScreenAfterJoin = Client.Run("screen CanvasLayer/UI");
                HostScreenAfterJoin = Host.Run("screen CanvasLayer/UI");
                HostBannerAfterJoin = Host.Run("screen CanvasLayer/UI/Gameplay/Banner");
                HostEventlogAfterJoin = Host.Run("screen CanvasLayer/UI/Gameplay/Eventlog");

                // Leave by the in-game menu, back to the main menu.
                CloseWindows(Client);
                ClientLeave = Client.Run("tap Escape", "screen CanvasLayer/UI/InGameMenu", "press CanvasLayer/UI/InGameMenu/ButtonExitToMenu");
                int hostLeaveStart = Host.Output.Length;
                Host.RunUntil("Avatars->Remove: avatar with playerId 1 removed", 600, Client);
                HostAfterClientLeft = Host.Output.Substring(hostLeaveStart);
                ClientScreenAfterLeave = Client.Run("screen CanvasLayer/UI");
                HostEventlogAfterClientLeft = Host.Run("screen CanvasLayer/UI/Gameplay/Eventlog");

                // Back by Steam's "Join Game" on the host (the profile is still loaded).
                int rejoinStart = Client.Output.Length, hostRejoinStart = Host.Output.Length;
                Directory.CreateDirectory(Path.Combine(SteamDir, "1002"));
                File.WriteAllText(Path.Combine(SteamDir, "1002", "join_friend"), "1001");
                Assert.True(Client.RunUntil("Setting login step to LoggedIn", 6000, Host), Client.Output.Substring(rejoinStart));
                GameProcess.RunTogether(30, Host, Client);
                ClientRejoined = Client.Output.Substring(rejoinStart);
                HostAfterRejoin = Host.Output.Substring(hostRejoinStart);

                // Play together: the host puts its helmet on, Bob walks right.
                CloseWindows(Host);
                CloseWindows(Client);
                BobStartX = SavedX(hostDir, "Bob");
                int playStart = Client.Output.Length;
                Host.Run("tap ToggleHelmet");
                Client.Run("hold KB_Right");
                GameProcess.RunTogether(60, Host, Client);
                Client.Run("release KB_Right");
                GameProcess.RunTogether(10, Host, Client);
                ClientPlay = Client.Output.Substring(playStart);

                // A new player, started with the host's lobby on its command line, makes its profile and joins.
                int newcomerStart = Host.Output.Length;
                using (var newcomer = new GameProcess(Path.Combine(Dir, "newcomer"), SteamDir, 1005, "Eve", "+connect_lobby", (string)HostPresence["lobby_id"]))
                {
                    newcomer.Run("press CanvasLayer/UI/SelectPlayerMenu/ButtonNew", "type CanvasLayer/UI/NewPlayerMenu/LineEdit Eve", "press CanvasLayer/UI/NewPlayerMenu/ButtonCreate");
                    Assert.True(newcomer.RunUntil("Setting login step to LoggedIn", 6000, Host, Client), newcomer.Output);
                    newcomer.Quit();
                }
                HostAfterNewcomer = Host.Output.Substring(newcomerStart);

                // The host quits; the client is told.
                Host.Quit();
                for (int i = 0; i < 60 && !(ClientScreenAfterHostLeft ?? "").Contains("PopUpMenu/"); i++)
                    ClientScreenAfterHostLeft = Client.Run("wait 5", "screen CanvasLayer/UI");
                Client.Quit();
                other.Quit();
                BobSavedX = SavedX(hostDir, "Bob");
                var header = JObject.Parse(File.ReadAllText(Path.Combine(hostDir, "Worlds", "Testworld", "Testworld.world")));
                TesterHelmetSaved = (bool)header["Players"].First(p => (string)p["PlayerName"] == "Tester")["IsHelmetOn"];
            }
            finally
            {
                Host.Dispose();
                Client.Dispose();
                Directory.Delete(hostDir, true);
            }
        }

        /// <summary>
        /// The player, new to this saved world, has bought the helmet in it (so it may put it on): a
        /// player as the game makes a new one (hand and drill), with the upgrade.
        /// </summary>
        private static void GiveHelmet(string headerPath, string player)
        {
            var header = JObject.Parse(File.ReadAllText(headerPath));
            var saved = new SaveData_Player { PlayerName = player };
            saved.ToolSlots[0] = new SaveData_ToolSlot { ToolTypeId = Atomcraft.Data.ToolTypes.GetIDFromName("Hand") };
            saved.ToolSlots[1] = new SaveData_ToolSlot { ToolTypeId = Atomcraft.Data.ToolTypes.GetIDFromName("Drill") };
            saved.UpgradeLevels["Helmet"] = 1;
            header["Players"] = new JArray(JObject.Parse(JsonConvert.SerializeObject(saved)));
            File.WriteAllText(headerPath, header.ToString(Formatting.None));
        }

        /// <summary>Opens the hub window and closes it again, which closes every game window.</summary>
        private static void CloseWindows(GameProcess player) => player.Run("tap ToggleHubWindow", "tap ToggleHubWindow");

        /// <summary>The x position the host's world header keeps for the player, else the spaceship's (where a player starts).</summary>
        private static float SavedX(string hostDir, string player)
        {
            var world = Path.Combine(hostDir, "Worlds", "Testworld");
            var header = JObject.Parse(File.ReadAllText(Path.Combine(world, "Testworld.world")));
            var entry = header["Players"].FirstOrDefault(p => (string)p["PlayerName"] == player);
            if (entry != null && (float)entry["PlayerGlobalPosition"]["X"] != 0) return (float)entry["PlayerGlobalPosition"]["X"];
            var map = JObject.Parse(File.ReadAllText(Path.Combine(world, "primora", "Map.json")));
            return (float)map["SpaceshipPosition"]["X"];
        }
    }
}

/// <summary>
/// The start program in a process of its own, as a player runs it, with a user folder and a Steam user
/// of its own; fed host commands one batch at a time (used where two games talk).
/// </summary>
public sealed class GameProcess : IDisposable
{
    private readonly Process _process;
    private readonly List<string> _lines = new();
    private readonly object _lock = new();
    private int _echoes;
    private int _sent;

    public string UserDir { get; }

    public GameProcess(string userDir, string steamDir, ulong steamId, string steamName, params string[] args)
        : this(userDir, steamDir, steamId.ToString(), steamName, args) { }

    public GameProcess(string userDir, string steamDir, string steamId, string steamName, params string[] args)
    {
        UserDir = userDir;
        var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        info.ArgumentList.Add(typeof(global::Host.Program).Assembly.Location);
        foreach (var arg in args) info.ArgumentList.Add(arg);
        info.Environment["GODOT_USER_DIR"] = userDir;
        info.Environment["STEAM_STANDIN_DIR"] = steamDir;
        info.Environment["STEAM_STANDIN_ID"] = steamId;
        info.Environment["STEAM_STANDIN_NAME"] = steamName;
        _process = Process.Start(info)!;
        _process.OutputDataReceived += (_, e) => Add(e.Data, true);
        _process.ErrorDataReceived += (_, e) => Add(e.Data, false);
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();
    }

    private void Add(string line, bool stdout)
    {
        if (line == null) return;
        lock (_lock)
        {
            _lines.Add(line);
            if (stdout && line.StartsWith("> ")) _echoes++;
        }
    }

    /// <summary>Everything the game has printed so far, a line each.</summary>
    public string Output
    {
        get { lock (_lock) return string.Join("\n", _lines) + "\n"; }
    }

    /// <summary>Carries out the commands, waits until they are done and returns what was printed meanwhile.</summary>
    public string Run(params string[] commands)
    {
        int start;
        lock (_lock) start = _lines.Count;
        foreach (var command in commands.Append("wait 0"))
        {
            _process.StandardInput.WriteLine(command);
            _sent++;
        }
        _process.StandardInput.Flush();
        var deadline = DateTime.UtcNow.AddMinutes(3);
        while (!_process.HasExited && DateTime.UtcNow < deadline)
        {
            lock (_lock)
                if (_echoes >= _sent) break;
            Thread.Sleep(5);
        }
        lock (_lock) return string.Join("\n", _lines.Skip(start)) + "\n";
    }

    /// <summary>
    /// Runs frames, and as many in the other games (which must answer), until the game prints the text;
    /// false when it has not within the frames.
    /// </summary>
    public bool RunUntil(string text, int frames, params GameProcess[] others)
    {
        int start = Output.Length;
        bool Seen() => Output.IndexOf(text, start, StringComparison.Ordinal) >= 0;
        for (int i = 0; i < frames && !Seen(); i += 10)
        {
            Run("wait 10");
            foreach (var other in others) other.Run("wait 10");
        }
        return Seen();
    }

    /// <summary>Runs frames in every game, a few at a time each, so that they keep answering each other.</summary>
    public static void RunTogether(int frames, params GameProcess[] games)
    {
        for (int i = 0; i < frames; i += 5)
            foreach (var game in games) game.Run("wait 5");
    }

    /// <summary>Closes the window as a player does and waits for the game to end; returns all it printed.</summary>
    public string Quit()
    {
        if (!_process.HasExited)
        {
            try
            {
                _process.StandardInput.WriteLine("quit");
                _process.StandardInput.Close();
            }
            catch (IOException)
            {
            }
            if (_process.WaitForExit(60_000)) _process.WaitForExit();
        }
        return Output;
    }

    public void Dispose()
    {
        if (!_process.HasExited)
        {
            _process.Kill();
            _process.WaitForExit(10_000);
        }
        _process.Dispose();
    }
}
