/*
 * Game is the root Node2D and a static hub that the rest of the program reads. It holds the
 * scene's key nodes, the current Session and the loaded profile, map and world saves. _Ready loads
 * device settings and fixes the window, initialises the static registries in a fixed order, then
 * sets up UI, World, Client, Server and Simulation, then Steam. Each frame, _Process advances
 * Time, pumps Steam callbacks and runs Client, then Server, then Client.PostServer on one tick.
 * Sessions begin through StartHostSession or StartClientSession; StopSession saves a hosted world,
 * notifies peers and resets the subsystems before dropping the Session.
 */
using System;
using System.Collections.Generic;
using Godot;

namespace Atomcraft;

public partial class Game : Node2D
{
    /// <summary>
    /// Cleared on the first _Process call, so the time since the stopwatch started in _Ready is
    /// logged exactly once.
    /// </summary>
    private bool firstProcess = true;

    /// <summary>
    /// The static node references below are assigned in _Ready and are null until it has run.
    /// </summary>
    public static World World;
    public const float CELL_SIZE = 8f;

    public static Client Client;
    public static Server Server;
    /// <summary>
    /// Cursors, Inventory and EditorHUD are left unassigned when IsHeadlessServer is true.
    /// </summary>
    public static Cursors Cursors;
    public static Inventory Inventory;
    public static EditorHUD EditorHUD;
    public static CanvasLayer CanvasLayer;
    public static UI UI;
    public static FPSCounter FPSCounter;
    public static SimFPSCounter SimFPSCounter;
    public static ActiveChunksCounter ActiveChunksCounter;
    public static RoomLabel RoomLabel;

    public static SaveData_Device DeviceSettings;

    /// <summary>
    /// StopSession sets this back to false; nothing in this class sets it to true.
    /// </summary>
    public static bool SessionActive = false;

    /// <summary>
    /// Started in _Ready and never stopped here, so every startup log shows milliseconds elapsed
    /// since that point.
    /// </summary>
    public static System.Diagnostics.Stopwatch MyStopwatch;
    
    /// <summary>
    /// When true, _Ready skips creating Cursors, Inventory and EditorHUD.
    /// </summary>
    public static bool IsHeadlessServer = false;
    public static bool IS_DEMO = true;

    /// <summary>
    /// Assigned at the start of _Ready.
    /// </summary>
    public static Game Instance { get; private set; }

    private const int STEAM_MAIN_ID = 0;
    private const int STEAM_BETA_ID = 0;
    private const int STEAM_DEMO_APP_ID = 0;

    /// <summary>
    /// Passed to SteamClient.Init in _Ready.
    /// </summary>
    public static int SteamAppId => STEAM_MAIN_ID;

    public static bool VERBOSE = false;
    public static bool LOG_NETMSGS = true;
    public static bool LOG_SYNC_NETMSGS = false;

    public static bool CollisionActive = true;

    public static void SetCollisionActive(bool active)
    {
        CollisionActive = active;
    }

    /// <summary>
    /// False whenever no world save is loaded.
    /// </summary>
    public static bool IsInCreativeMode => SaveData_World != null && SaveData_World.Mode == WorldMode.Creative;

    /// <summary>
    /// Blueprints cost nothing either in a creative world or while the FreeMode cheat is on.
    /// </summary>
    public static bool IsFreeToBuildBlueprint => IsInCreativeMode || Cheats.FreeMode;

    public static int UpcomingPlanetID = 0;

    /// <summary>
    /// Reads SaveData_World without a null check, so a world save must already be loaded.
    /// </summary>
    public static int GetCurrentPlanetID()
    {
        return PlanetTypes.GetIdByBaseName(SaveData_World.PlanetTypeBaseName);
    }

    public static bool ClientIsSyncing = false;
    public static int ClientSyncPercentage = 0;

    public static bool ALLOW_ENTERING_SPACESHIP = true;

    /// <summary>
    /// Highest level of a spaceship system; the crafting locked screen has one price slot per level, 0 to
    /// this.
    /// </summary>
    public const int SpaceshipSystemMaxLevel = 2;

    /// <summary>
    /// All of these flags are false when there is no session; IsLoggedInClient also needs the
    /// Client's login step to be LoggedIn.
    /// </summary>
    public static bool InSession => Session != null;
    public static bool IsLocalHost => Session != null && Session.SessionType == SessionType.Host;
    public static bool IsLoggedInClient => Session != null && Session.SessionType == SessionType.Client && Client.LoginStep == ClientLoginStep.LoggedIn;
    public static bool IsOnline => Session != null && Session.IsOnline;
    public static bool IsOnlineHost => Session != null && (Session.SessionType == SessionType.Host && Session.IsOnline);
    public static bool IsMultiplayerSession => Session != null && Session.IsOnline;
    public static Session Session { get; private set; }

    /// <summary>
    /// Replaces Session without stopping the one already there, so JoinLobby calls StopSession
    /// first.
    /// </summary>
    private static void StartSession(SessionSettings sessionSettings)
    {
        Session = new Session(sessionSettings);
        Session.Start();
    }

    /// <summary>
    /// A lobby that Steam asked to join (command line or join request) before a profile was chosen;
    /// JoinGameMenu joins it once the player has picked one.
    /// </summary>
    public static string PendingLobbyId;

    /// <summary>
    /// Joins a lobby by the path JoinGameMenu takes: with no profile loaded, the player picks one first
    /// (past the start notices, as their OK leads to the main menu, then as MultiplayerMenu's Join).
    /// </summary>
    public static void JoinLobby(string lobbyId)
    {
        if (LocalProfile == null)
        {
            PendingLobbyId = lobbyId;
            UI.SetUIPage(PageId.MainMenu);
            UI.SetFrontEndFlow(FrontEndFlow.MultiplayerJoinGame);
            UI.SetUIPage(PageId.SelectPlayerMenu);
            return;
        }

        // Any running session is stopped first, which saves it if this machine hosts, before the
        // client session replaces it.
        if (InSession)
            StopSession();
        StartClientSession(lobbyId);
    }

    public static void StartClientSession(string lobbyId, string password = "")
    {
        // Client sessions always use the SteamWorks transport; the password defaults to empty.
        var sessionSettings = new SessionSettings(SessionType.Client, TransportLayer.SteamWorks, password, lobbyId);
        StartSession(sessionSettings);
    }

    public static void StartHostSession(string lobbyId = "", string password = "", bool isOnline = false)
    {
        // A host session uses SteamWorks only when online and the Offline transport otherwise;
        // lobby id and password are passed through unchanged.
        var transportLayer = isOnline ? TransportLayer.SteamWorks : TransportLayer.Offline;
        var sessionSettings = new SessionSettings(SessionType.Host, transportLayer, password, lobbyId);
        StartSession(sessionSettings);
    }

    /// <summary>
    /// The order matters: the world is saved while SaveData_World is still set, peers are told
    /// while Session is still set, subsystems are reset, and only then is the session shut down and
    /// cleared.
    /// </summary>
    public static void StopSession()
    {
        if (Session == null)
        {
            GD.Print("Game: StopSession - Session is null, cannot stop session.");
            return;
        }

        // Any session that is not a client, such as a host, writes the current simulation state to
        // disk. A client never writes the world.
        if (Session.SessionType != SessionType.Client)
        {
            if (SaveData_World != null)
            {
                FileManager.SaveGame(Simulation.CurrentState);
                GD.Print($"Game: _ExitTree - Saved planet: {SaveData_World.PlanetTypeBaseName}");
            }
            else
            {
                GD.PrintErr("Game: _ExitTree - SaveData_World is null, not saving planet.");
            }
        }
        
        // Cleared before the resets, so IsInCreativeMode and the other save-based properties read
        // as empty from here on.
        SaveData_World = null;

        // IsMultiplayerSession still sees the Session here because it is cleared only at the end
        // of this method.
        if (IsMultiplayerSession)
        {
            if (Session.SessionType != SessionType.Client)
            {
                GD.Print("Host leaving session, shutting down...");
                ServerMsg_SessionEnded.SendMessageToClients();
            }
            else
            {
                GD.Print("Client leaving session, notifying host...");
                ClientMsg_Disconnect.SendMessage();
                // Resetting the login step makes IsLoggedInClient false from here on.
                Client.SetLoginStep(ClientLoginStep.NotLoggedIn);
            }
        }

        // Resets the simulation and the player, avatar, NPC, cursor, event log and world state so
        // the next session starts empty.
        Simulation.Reset();
        Players.Reset();
        Avatars.Reset();
        NPCs.Reset();
        Cursors.Reset();
        Eventlog.Reset();
        World.Reset();

        Session.Shutdown();
        Session = null;
        SessionActive = false;
    }

    /// <summary>
    /// Returns -1 when there is no local avatar, for example outside a session.
    /// </summary>
    public static int LocalPlayerId
    {
        get
        {
            if (Avatars.LocalAvatar == null)
            {
                return -1;
            }

            return Avatars.LocalAvatar.PlayerId;
        }
    }

    /// <summary>
    /// Returns null with no local avatar. If the avatar's player has no snapshot in the current
    /// state, it logs an error and also returns null.
    /// </summary>
    public static SimPlayerSnapshot LocalPlayerSnapshot
    {
        get
        {
            if (LocalPlayerId < 0)
            {
                return null;
            }

            if (!Simulation.CurrentState.GetPlayerSnapshot(LocalPlayerId, out var snapshot))
            {
                GD.PrintErr($"Game: LocalPlayerSnapshot - Player snapshot for player ID {LocalPlayerId} not found!");
                return null;
            }

            return snapshot;
        }
    }

    /// <summary>
    /// Reads the spaceship snapshot from the current simulation state each time it is accessed.
    /// </summary>
    public static SimSpaceshipSnapshot LocalSpaceship => Simulation.CurrentState.SpaceshipSnapshot;
    public static Avatar LocalAvatar => Avatars.LocalAvatar;

    /// <summary>
    /// Depends on EditorHUD, which _Ready does not assign on a headless server.
    /// </summary>
    public static bool IsInEditor => EditorHUD.Visible;

    /// <summary>
    /// Without a world save, the getter logs and returns QuestStep.None, and the setter logs and
    /// drops the value.
    /// </summary>
    public static QuestStep LocalQuestStep
    {
        get
        {
            var save = SaveData_World;
            if (save == null)
            {
                GD.PrintErr("Game: LocalQuestStep - World save data is null!");
                return QuestStep.None;
            }

            return save.CurrentQuestStep;
        }

        set
        {
            var save = SaveData_World;
            if (save == null)
            {
                GD.PrintErr("Game: LocalQuestStep - World save data is null!");
                return;
            }

            save.CurrentQuestStep = value;
        }
    }

    /// <summary>
    /// Sets all four overlays to the same visibility, skipping any that are null.
    /// </summary>
    public static void SetFPSCounters(bool visible)
    {
        if (FPSCounter != null) FPSCounter.Visible = visible;
        if (SimFPSCounter != null) SimFPSCounter.Visible = visible;
        if (ActiveChunksCounter != null) ActiveChunksCounter.Visible = visible;
        if (RoomLabel != null) RoomLabel.Visible = visible;
    }

    /// <summary>
    /// Flips each overlay on its own, so overlays that differ stay out of step: a visible
    /// FPSCounter and a hidden RoomLabel become hidden and visible.
    /// </summary>
    public static void ToggleFPSCounters()
    {
        if (FPSCounter != null) FPSCounter.Visible = !FPSCounter.Visible;
        if (SimFPSCounter != null) SimFPSCounter.Visible = !SimFPSCounter.Visible;
        if (ActiveChunksCounter != null) ActiveChunksCounter.Visible = !ActiveChunksCounter.Visible;
        if (RoomLabel != null) RoomLabel.Visible = !RoomLabel.Visible;
    }
    
    public static SaveData_Profile LocalProfile { get; private set; }
    
    /// <summary>
    /// JoinLobby checks this profile before joining, and OnApplicationQuit saves it on exit.
    /// </summary>
    public static void LoadLocalProfile(SaveData_Profile profile)
    {
        LocalProfile = profile;
    }

    public static SaveData_Map SaveData_Map { get; private set; }

    public static void LoadMapData(SaveData_Map map)
    {
        GD.Print($"Game: LoadMapData - Loading map data...");
        SaveData_Map = map;
    }

    public static SaveData_World SaveData_World { get; private set; }

    /// <summary>
    /// Fills null collections with empty ones so later code can add to or loop over them without
    /// null checks; collections that already exist are kept.
    /// </summary>
    public static void LoadWorldHeaderData(SaveData_World world)
    {
        SaveData_World = world;
        if (SaveData_World.RestoredElements == null)
        {
            SaveData_World.RestoredElements = new Dictionary<int, int>();
        }
        if (SaveData_World.Players == null)
        {
            SaveData_World.Players = new List<SaveData_Player>();
        }
        if (SaveData_World.NPCStates == null)
        {
            SaveData_World.NPCStates = new List<SaveData_NPCState>();
        }
    }
    
    /// <summary>
    /// Logs an error and writes nothing when no world save is loaded.
    /// </summary>
    public static void SaveWorldHeaderData()
    {
        if (SaveData_World == null)
        {
            GD.PrintErr("Game: SaveWorldHeaderData - SaveData_World is null, cannot save world header data!");
            return;
        }

        FileManager.SaveWorldHeader(SaveData_World);
    }

    /// <summary>
    /// Finds the local player by id, then looks up that player's save entry by name in the world
    /// save; returns null if either lookup fails.
    /// </summary>
    public static SaveData_Player LocalPlayerSaveData
    {
        get
        {
            Players.GetByPlayerId(Avatars.LocalPlayerId, out Player player);
            if (player == null)
            {
                return null;
            }

            if (!SaveData_World.GetPlayer(player.Name, out SaveData_Player saveData))
            {
                return null;
            }

            return saveData;
        }
    }

    /// <summary>
    /// Shortcut for the current simulation state's tick, which _Process reads once per frame.
    /// </summary>
    public static int Tick => Simulation.CurrentState.Tick;
    
    /// <summary>
    /// Logs an error and returns null when the world's planet base name is not registered in
    /// PlanetTypes.
    /// </summary>
    public static PlanetType CurrentPlanetType
    {
        get
        {
            if (!PlanetTypes.GetByBaseName(SaveData_World.PlanetTypeBaseName, out PlanetType planetType))
            {
                GD.PrintErr("Planet type not found: " + SaveData_World.PlanetTypeBaseName);
                return null;
            }
            return planetType;
        }
    }

    /// <summary>
    /// Picks the first saved world whose planet base name matches the given type; if none matches,
    /// SaveData_World keeps its previous value.
    /// </summary>
    public static void SetCurrentPlanetType(PlanetType planetType)
    {
        if (planetType == null)
        {
            GD.PrintErr("Game: SetCurrentPlanetType - planetType is null!");
            return;
        }
        
        List<SaveData_World> worlds = FileManager.GetWorlds();
        if (worlds == null || worlds.Count == 0)
        {
            GD.PrintErr("Game: SetCurrentPlanetType - No saved worlds found!");
            return;
        }

        foreach (SaveData_World world in worlds)
        {
            if (world.PlanetTypeBaseName == planetType.BaseName)
            {
                SaveData_World = world;
                break;
            }
        }
        GD.Print("Game: SetCurrentPlanetType - " + SaveData_World.PlanetTypeBaseName);
    }

    /// <summary>
    /// _Process pumps Steam callbacks only while this returns true, meaning the client is valid and
    /// logged on.
    /// </summary>
    public static bool SteamClientIsInitialized()
    {
        return Steamworks.SteamClient.IsValid && Steamworks.SteamClient.IsLoggedOn;
    }
    
    public void EnsureProperAchievements()
    {
        Client.EnsureProperAchievements();
    }

    /// <summary>
    /// The order of steps matters: settings, registries, UI, the World, Client and Server nodes,
    /// the simulation, the boundaries, and finally the first page and Steam.
    /// </summary>
    public override void _Ready()
    {
        Instance = this;

        FileManager.LoadDeviceSettings();

        // Ensure resolution is one that we allow.
       int found = Consts.SUPPORTED_RESOLUTIONS.FindIndex((Vector2I res) => { return res == DeviceSettings.DisplayResolution; });
        // A saved resolution missing from the supported list, for example one from another
        // monitor, is reset to the default before the window is sized.
        if (found == -1)
        {
            DeviceSettings.DisplayResolution = Consts.DEFAULT_RESOLUTION;
        }

        DisplayServer.WindowSetSize(DeviceSettings.DisplayResolution);
        DisplayServer.WindowSetMode(DeviceSettings.Fullscreen ? DisplayServer.WindowMode.Fullscreen : DisplayServer.WindowMode.Windowed);

        CanvasLayer = GetNode<CanvasLayer>("CanvasLayer");
        FPSCounter = GetNode<FPSCounter>("CanvasLayer/UI/Gameplay/FPSCounter");
        SimFPSCounter = GetNode<SimFPSCounter>("CanvasLayer/UI/Gameplay/SimFPSCounter");
        ActiveChunksCounter = GetNode<ActiveChunksCounter>("CanvasLayer/UI/Gameplay/ActiveChunksCounter");
        RoomLabel = GetNode<RoomLabel>("CanvasLayer/UI/Gameplay/RoomLabel");
        // The debug overlays start hidden and only appear when SetFPSCounters or ToggleFPSCounters
        // is called.
        SetFPSCounters(false);

        MyStopwatch = new System.Diagnostics.Stopwatch();
        MyStopwatch.Start();
        GD.Print($"Game: _Ready - Initialization complete. Time: {MyStopwatch.ElapsedMilliseconds} ms");

        // Registries initialise one after another; Data.PostInit runs only after all of them, and
        // Elements after PostInit.
        Strings.Init();
        GD.Print($"Game: _Ready - Strings initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        Prefabs.Init();
        GD.Print($"Game: _Ready - Prefabs initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        AudioCueTypes.Init();
        GD.Print($"Game: _Ready - AudioCueTypes initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        MaterialAudioTypes.Init();
        GD.Print($"Game: _Ready - MaterialAudioTypes initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        MaterialColorDelegates.Init();
        GD.Print($"Game: _Ready - MaterialColorDelegates initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        ScreenshakeManager.Init();
        GD.Print($"Game: _Ready - ScreenshakeManager initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        Textures.Init();
        GD.Print($"Game: _Ready - Textures initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        GridFX.Init();
        GD.Print($"Game: _Ready - GridFX initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        GridMasks.Init();
        GD.Print($"Game: _Ready - GridMasks initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        HairStyles.Init();
        GD.Print($"Game: _Ready - HairStyles initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        Materials.Init();
        GD.Print($"Game: _Ready - Materials initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        Data.Init();
        GD.Print($"Game: _Ready - Data initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        ProcGenRooms.Init();
        GD.Print($"Game: _Ready - ProcGenRooms initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        ProcGen_2.Init();
        GD.Print($"Game: _Ready - ProcGen_2 initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        ProcGen_3.Init();
        ProcGen_Ignis.Init();
        ProcGen_Cryalune.Init();
        GD.Print($"Game: _Ready - ProcGen_3 initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        Recipes.Init();
        GD.Print($"Game: _Ready - Recipes initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        Upgrades.Init();
        GD.Print($"Game: _Ready - Upgrades initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        Craftables.Init();
        GD.Print($"Game: _Ready - Craftables initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        Particles.Init();
        GD.Print($"Game: _Ready - Particles initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        Atoms.Init();
        GD.Print($"Game: _Ready - Atoms initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        ReactionTypes.Init();
        GD.Print($"Game: _Ready - ReactionTypes initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        Reactions.Init();
        GD.Print($"Game: _Ready - Reactions initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        Blueprints.Init();
        GD.Print($"Game: _Ready - Blueprints initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        PlanetTypes.Init();
        GD.Print($"Game: _Ready - PlanetTypes initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        Curves.Init();
        GD.Print($"Game: _Ready - Curves initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        Gradients.Init();
        GD.Print($"Game: _Ready - Gradients initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        Tilesets.Init();
        GD.Print($"Game: _Ready - Tilesets initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        LightRadiusMasks.Init();
        GD.Print($"Game: _Ready - LightRadiusMasks initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        CircularMasks.Init();
        GD.Print($"Game: _Ready - CircularMasks initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        SquareMasks.Init();
        GD.Print($"Game: _Ready - SquareMasks initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        SpawnManager.Init();
        GD.Print($"Game: _Ready - SpawnManager initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        Achievements.Init();
        GD.Print($"Game: _Ready - Achievements initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        
        Data.PostInit();
        GD.Print($"Game: _Ready - Data.PostInit completed. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        Elements.Init();
        GD.Print($"Game: _Ready - Elements initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        DiscordIntegration.Init();
        GD.Print($"Game: _Ready - DiscordIntegration initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");
        HelpPages.Init();
        GD.Print($"Game: _Ready - HelpPages initialized. Time: {MyStopwatch.ElapsedMilliseconds} ms");

        // The UI is set up after every registry it may draw from.
        UI = GetNode<CanvasLayer>("CanvasLayer").GetNode<UI>("UI");
        UI.Init();
        InputManager.Init();

        // Each Init returns its node, so the static field gets the node itself once it is ready.
        World = GetNode<World>("World").Init();
        Client = GetNode<Client>("Client").Init();
        Server = GetNode<Server>("Server").Init();

        if (!IsHeadlessServer)
        {
            Cursors = GetNode<Cursors>("Cursors").Init();
        }

        // The simulation is set up after World, Client and Server and before Boundaries.Update
        // reads Simulation.WorldSize.
        Simulation.Init();

        if (!IsHeadlessServer)
        {
            Inventory = UI.GetNode<Inventory>("Gameplay/Inventory").Init();
            EditorHUD = UI.GetNode<EditorHUD>("Gameplay/EditorHUD").Init();
        }

        Boundaries.Update(Simulation.WorldSize);

        // Device settings are applied only after the UI and world exist.
        DeviceSettings.ApplySettings();

        // On a first launch with no locale chosen, the localization intro is shown instead of the
        // safety notice.
        if (!DeviceSettings.LocaleHasBeenSet)
        {
            UI.SetUIPage(PageId.LocalizationIntro);
        }
        else
        {
            UI.SetUIPage(PageId.SafetyNotice);
        }

        // A Steam failure is caught and reported in a popup that leads to the main menu, so
        // startup still completes.
        try
        {
            // Initialize Steam client
            Steamworks.SteamClient.Init((uint)Game.SteamAppId);
            GD.Print("SteamClient initialized successfully.");
            GD.Print("SteamClient App ID: " + Steamworks.SteamClient.AppId.ToString());
            GD.Print("SteamClient Name: " + Steamworks.SteamClient.Name);
            // Join requests sent through rich presence carry a connect string; "+connect_lobby
            // 123" yields lobby id "123", and any other string is ignored.
            Steamworks.SteamFriends.OnGameRichPresenceJoinRequested += (friend, connect) =>
            {
                GD.Print("OnGameRichPresenceJoinRequested: " + connect);

                if (connect.StartsWith("+connect_lobby "))
                {
                    string lobbyId = connect.Substring("+connect_lobby ".Length);
                    JoinLobby(lobbyId);
                }
            };

            var args = OS.GetCmdlineArgs();
            // Stops one short of the end so args[i + 1] always exists; a trailing "+connect_lobby"
            // with no id is ignored, and ["+connect_lobby", "42"] joins lobby "42".
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "+connect_lobby")
                {
                    // With no profile loaded yet, JoinLobby only stores the id and sends the
                    // player to profile selection.
                    JoinLobby(args[i + 1]);
                }
            }
        }
        catch (Exception e)
        {
            GD.Print("SteamClient.Init failed: " + e.Message);
            PopUpMenu.Open("SteamClient.Init failed" + "\n" + e.Message, PageId.MainMenu);
        }
    }

    /// <summary>
    /// Sum of frame deltas since the first _Process call; also logged when the window closes.
    /// </summary>
    public static float Time { get; private set; } = 0f;

    public override void _Process(double delta)
    {
        if (firstProcess)
        {
            GD.Print($"Game: _Process - First process call. Time since startup: {MyStopwatch.ElapsedMilliseconds} ms");
            firstProcess = false;
        }

        var dt = (float)delta;

        Time += dt;

        if (SteamClientIsInitialized())
        {
            Steamworks.SteamClient.RunCallbacks();
        }
        
        // The tick is read once, before Server.Process runs, so Client, Server and PostServer all
        // see the same value this frame.
        var tick = Tick;

        Client.Process(dt, tick);
        Server.Process(dt, tick);

        // We need to update the avatars AFTER the server process,
        // because avatar placement depends on the simulation tick.
        Client.PostServer(tick);
    }

    public override void _Notification(int what)
    {
        // Quitting the tree leads to _ExitTree, which runs OnApplicationQuit.
        if ((long)what == NotificationWMCloseRequest)
        {
            GD.Print("Closing at: ", Time.ToString("F2"), " seconds");
            GetTree().Quit();
        }
    }

    /// <summary>
    /// Clears the ending flag, stops the session, which saves it if hosting, then shows the main
    /// menu and starts the front-end music.
    /// </summary>
    public void ExitToMainMenu()
    {
        GD.Print("Exiting to main menu...");
        
        EndingManager.IsEndingActive = false;
        
        StopSession();

        UI.SetUIPage(PageId.MainMenu);

        FrontendMusicPlayer.OnEnterFrontend();
    }

    /// <summary>
    /// Runs the quit sequence before the base class handles leaving the tree.
    /// </summary>
    public override void _ExitTree()
    {
        GD.Print("Game: _ExitTree - Exiting game...");
        OnApplicationQuit();

        base._ExitTree();
    }

    /// <summary>
    /// Shuts down the simulation and Discord, saves device settings and any loaded profile, then
    /// stops the session. StopSession only logs if there is no session.
    /// </summary>
    public void OnApplicationQuit()
    {
        GD.Print("Exiting game...");

        Simulation.Shutdown();
        DiscordIntegration.Shutdown();

        FileManager.SaveDeviceSettings();
        if (LocalProfile != null)
        {
            FileManager.SaveProfile(LocalProfile);
        }

        StopSession();
    }

    /// <summary>
    /// Plays the front-end beep and opens the store page in the system browser.
    /// </summary>
    public void OnButtonWishlistPressed()
    {
        Audio.Play(AudioCueTypes.FRONT_END_BEEP);
        OS.ShellOpen("https://store.example/app/game/");
    }

    /// <summary>
    /// Plays the front-end beep and opens the community invite in the system browser.
    /// </summary>
    public void OpenDiscordServer()
    {
        Audio.Play(AudioCueTypes.FRONT_END_BEEP);
        OS.ShellOpen("https://community.example/invite");
    }
}
