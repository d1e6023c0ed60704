using Atomcraft;
using System;
using System.Threading.Tasks;
using Godot;

/// <summary>
/// Owns one play session and starts or stops the server and client side it needs.
/// </summary>
public class Session
{
    public SessionSettings Settings;
    public SessionType SessionType => Settings.SessionType;
    public bool IsOnline => Settings.IsOnline;
    public NetworkSide NetworkSide
    {
        get
        {
            switch (SessionType)
            {
                case SessionType.Client:
                    return NetworkSide.Client;
                case SessionType.Host:
                    return NetworkSide.Server;
                case SessionType.HeadlessServer:
                    return NetworkSide.Server;
                default:
                    // Any session type other than Client counts as server side.
                    return NetworkSide.Server;
            }
        }
    }


    // local time in seconds since session started
    public float LocalGameTime;
    public int LastServerSecond;
    public float LastAutosaveTime;

    public Session(SessionSettings settings)
    {
        LocalGameTime = 0;
        LastServerSecond = 0;

        // Stored in milliseconds since engine start, unlike LocalGameTime which is in seconds.
        LastAutosaveTime = Godot.Time.GetTicksMsec();

        Settings = settings;
    }

    public async Task Start()
    {
        switch (Settings.SessionType)
        {
            case SessionType.Host:
                GD.Print($"Starting hosted session");

                // always init and reset rng/distributor before creating or loading save data, so the planet gen will be consistent
                RNG.Init();
                // Planet generation depends on RNG state, so RNG.Init must come before this load
                // or create.
                await FileManager.LoadOrCreatePlanetAsync(Game.SaveData_World, Simulation.CurrentState);

                if (Settings.IsOnline)
                {
                    GD.Print($"Starting online server");

                    Server.Reset();
                    // The host is also a client of its own server, so the server starts before the
                    // local client joins.
                    Server.Start(Settings.TransportLayer);

                    Client.JoinGame();
                    Game.UI.SetUIPage(PageId.Gameplay);
                }
                else
                {
                    GD.Print($"Starting offline server");
                    Client.Reset();
                    Client.JoinGame();
                    Game.UI.SetUIPage(PageId.Gameplay);
                }

                Game.SessionActive = true;
                break;
            case SessionType.Client:
                GD.Print($"Starting online client");

                // always init and reset rng/distributor before creating save data, so the planet gen will be consistent

                RNG.Init();
                // Shutting down first keeps a stale server from the previous session from
                // receiving this client's messages.
                Server.Shutdown(); // just in case a server was already initialized (if you go back to main menu via planet select incoming, then join a fresh server)
                Client.Reset();
                // The client only starts connecting here; gameplay UI and SessionActive are set
                // later as the join progresses.
                Client.Start(Settings.LobbyIdStr);
                break;
            default:
                break;
        }

        Game.World.Entities.OnSessionStart();
    }

    public void Shutdown()
    {
        GD.Print("Session->Shutdown: Shutting down session");

        switch (Settings.SessionType)
        {
            case SessionType.Client:
                Client.Shutdown();
                break;
            case SessionType.HeadlessServer:
                break;
            // Server shuts down before its local client, mirroring the start order.
            case SessionType.Host:
                Server.Shutdown();
                Client.Shutdown();
                break;
        }
    }
}
