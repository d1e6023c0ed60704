/*
 * Carries game messages over Steam peer-to-peer packets, with one class for the client side and
 * one for the host. The client joins a lobby by its numeric ID and treats the lobby owner as the
 * server. It sends packets to that owner or, when it is the owner itself, hands them straight to
 * the local server. The host creates a public lobby, accepts incoming peer sessions and maps each
 * Steam ID to a small connection ID, with 0 kept for itself. Both sides drain waiting packets in
 * CustomUpdate and pass them to the client or server message handlers.
 */
using Atomcraft;
using Godot;
using System;
using System.Threading.Tasks;
using Steamworks;
using Steamworks.Data;
using static GlobalUtils;

public class SteamTransportClient : ITransportLayerClient
{
    /// <summary>
    /// Set to the lobby owner's ID when a lobby is joined; every client send that leaves this
    /// machine goes to it.
    /// </summary>
    public static SteamId ServerSteamId;
    private static SteamId ClientSteamId {
        get {
            // Reading this while the Steam client is not valid throws, so SendMessage fails with
            // an exception instead of sending.
            if (!SteamClient.IsValid) {
                GD.PrintErr($"Steam client not valid");
                throw new Exception();
            }
            return SteamClient.SteamId;
        }
    }

    public void Start(string lobbyIdStr)
    {
        // exceptions if not valid
        GD.Print($"SteamTransportClient->Start");

        try
        {
            // The check throws inside its own try block, so an invalid client is logged and Start
            // returns before any handlers are set.
            if (!SteamClient.IsValid)
            {
                GD.PrintErr($"Steam client not valid");
                throw new Exception();
            }
        }
        catch (Exception e)
        {
            GD.Print($"SteamTransportClient.Init call failed with exception: {e.ToString()}");
            return;
        }

        SteamNetworking.OnP2PSessionRequest = (SteamId) =>
        {
            GD.Print($"SteamTransportClient - SteamNetworking.OnP2PSessionRequest: {SteamId} - autoaccepting!");
            SteamNetworking.AcceptP2PSessionWithUser(SteamId);
        };

        // A failed connection closes the session with that peer and reports the host as
        // disconnected.
        SteamNetworking.OnP2PConnectionFailed = (SteamId, P2PSessionError) =>
        {
            GD.Print($"SteamTransportClient - SteamNetworking.OnP2PConnectionFailed: {P2PSessionError} for {SteamId}");
            SteamNetworking.CloseP2PSessionWithUser(SteamId);
            Client.OnHostDisconnected();
        };

        if (SteamClient.IsLoggedOn)
        {
            GD.Print("SteamClient is logged on");

            // Joining runs on a worker task, which is why TryJoinLobby pushes its UI work back to
            // the main thread through deferred calls.
            Task.Run(() => TryJoinLobby(lobbyIdStr));
        }
        else
        {
            GD.Print($"SteamClient is NOT logged on!!!");
        }
    }

    private void showConnectingScreen()
    {
        Game.UI.SetUIPage(PageId.SessionStatusScreen);
        SessionStatusScreen.SetStatus("SESSION_STATUS_CONNECTING_TO_LOBBY");
    }

    public async Task TryJoinLobby(string lobbyIdStr)
    {
        try
        {
            GD.Print("Client->TryJoinLobby " + lobbyIdStr);

            Game.UI.CallDeferred(nameof(UI.ShowConnectingScreen));

            // Attempt to parse the string to a ulong
            ulong lobbyId = ulong.Parse(lobbyIdStr);

            // Join the lobby
            Lobby? lobby = await SteamMatchmaking.JoinLobbyAsync(lobbyId);
            if (lobby.HasValue)
            {
                GD.Print($"Client->TryJoinLobby: Joined Lobby {lobbyId}");
                ServerSteamId = lobby.Value.Owner.Id;
                Game.UI.CallDeferred(nameof(UI.ShowJoiningGameScreen));

                // Falls back to the Steam name and the default look when no profile exists.
                string playerName = Game.LocalProfile != null ? Game.LocalProfile.PlayerName : SteamClient.Name;
                GD.Print($"Client->TryJoinLobby: playerName: {playerName}");
                ClientMsg_JoinGame.SendMessage(playerName, null, Game.LocalProfile != null ? Game.LocalProfile.AvatarSettings : default);
            }
            else
            {
                GD.Print("Client->TryJoinLobby: failed to join lobby");
                Callable.From(() => PopUpMenu.Open("Failed to join lobby", PageId.MultiplayerMenu)).CallDeferred();
            }
        }
        catch (FormatException ex)
        {
            GD.PrintErr($"Client->TryJoinLobby: Invalid lobby ID format: {ex.Message}");
            Callable.From(() => PopUpMenu.Open($"Invalid lobby ID format\nlobbyIdStr: {lobbyIdStr}\n{ex.Message}", PageId.MultiplayerMenu)).CallDeferred();
        }
        catch (Exception ex)
        {
            GD.PrintErr($"Client->TryJoinLobby: Error joining lobby: {ex.Message}");
            Callable.From(() => PopUpMenu.Open($"Error joining lobby\n{ex.Message}", PageId.MultiplayerMenu)).CallDeferred();
        }
    }

    public void Shutdown()
    {
        GD.Print($"SteamTransportClient->Shutdown");
    }

    public void CustomUpdate()
    {
        try
        {
            // Drains every waiting packet in one call; an exception stops the loop and is logged,
            // and any remaining packets are read on the next call.
            while (SteamNetworking.IsP2PPacketAvailable())
            {
                P2Packet? packet = SteamNetworking.ReadP2PPacket();
                if (packet.HasValue)
                {
                    Client.ReceiveMessage(packet.Value.Data);
                }
            }
        }
        catch (Exception e)
        {
            GD.PrintErr($"{e}");
        }
    }

    public void SendMessage(byte[] _data)
    {
        // if client is host
        if (ClientSteamId == ServerSteamId)
        {
            // When this client owns the lobby, the data skips Steam and goes straight to the local
            // server with connection ID -1.
            Server.ReceiveMessage(_data, -1);
        }
        else
        {
            // A failed send is only logged; the message is not retried.
            if (!SteamNetworking.SendP2PPacket(ServerSteamId, _data))
            {
                GD.Print("SteamTransportClient failed to send packet");
            }
        }
    }
}

public class SteamTransportServer : ITransportLayerServer
{
    /// <summary>
    /// Two-way map between connection IDs and Steam IDs, so incoming packets resolve to a
    /// connection and outgoing sends resolve to a Steam ID.
    /// </summary>
    private BidirectionalDictionary<int, SteamId> ConnectionAndSteamIds;
    private Lobby LocalLobby;

    /// <summary>
    /// Stays false until a lobby is created; CustomUpdate reads no packets while it is false.
    /// </summary>
    private bool IsInitialized = false;

    public PlayerAddress GetPlayerAddress(int _connectionID)
    {
        return new PlayerAddress(ConnectionAndSteamIds[_connectionID]);
    }

    /// <summary>
    /// Being async void, Start returns at its first await and callers cannot wait for it; the host
    /// only begins polling packets once the lobby exists.
    /// </summary>
    public async void Start()
    {
        ConnectionAndSteamIds = new BidirectionalDictionary<int, SteamId>();
        // The host's own Steam ID takes connection 0, which AddConnection never hands out.
        ConnectionAndSteamIds.Add(0, SteamClient.SteamId);

        SteamNetworking.OnP2PSessionRequest = (SteamId) =>
        {
            GD.Print($"SteamTransportServer - SteamNetworking.OnP2PSessionRequest: {SteamId} - autoaccepting!");
            // A repeat request from a Steam ID that is already mapped makes AddConnection return
            // -1, and the session is not accepted again.
            AddConnection(SteamId);
        };

        SteamNetworking.OnP2PConnectionFailed = (SteamId, P2PSessionError) =>
        {
            GD.Print($"SteamTransportServer - SteamNetworking.OnP2PConnectionFailed: {P2PSessionError} for {SteamId}");

            // Only peers with a mapped connection are reported to the server as disconnected;
            // unknown IDs are logged and ignored.
            if (ConnectionAndSteamIds.TryGetValue(SteamId, out int connectionId))
            {
                GD.Print($"SteamTransportServer - SteamNetworking.OnP2PConnectionFailed: {P2PSessionError} for {SteamId} - removing connectionId: {connectionId}");
                Server.OnClientDisconnected(connectionId);
            }
            else
            {
                GD.Print($"SteamTransportServer - SteamNetworking.OnP2PConnectionFailed: {P2PSessionError} for {SteamId} - connectionId not found");
            }
        };

        // so... we absolutely have to create a lobby for P2P to work. so for "private" lobbies, we just don't join it.

        // initialize lobby, and confirm that the lobby isn't null or old.
        // ?. doesn't quite work here or something, so just do it manually i guess.
        // special case for local pid 0. could decide to do this with connectionId, but i thin don't need to.

        // private lobby first.

        await SteamMatchmaking.CreateLobbyAsync(4);

        Lobby? newLobby = await SteamMatchmaking.CreateLobbyAsync((int)(4));
        if (newLobby.HasValue)
        {
            string gameName = SteamClient.SteamId.ToString();

            LocalLobby = newLobby.Value;
            LocalLobby.SetData("game_name", gameName);
            LocalLobby.SetData("game_password", "");

            // The lobby is made public and joinable, and its ID is published in rich presence
            // under the lobby_id and connect keys.
            LocalLobby.SetPublic();
            LocalLobby.SetJoinable(true);

            SteamMatchmaking.OnLobbyMemberJoined += OnLobbyMemberJoined;

            SteamFriends.SetRichPresence("lobby_id", LocalLobby.Id.ToString());
            SteamFriends.SetRichPresence("connect", "+connect_lobby " + LocalLobby.Id.ToString());
            SteamFriends.SetRichPresence("status", "In Lobby");

            GD.Print("Host->CreateLobby: " + gameName);
        }
        else
        {
            GD.Print("Host->CreateLobby: failed to create lobby");

            // On failure Start returns before setting IsInitialized, so this server never polls
            // for packets.
            Game.UI.SetUIPage(PageId.PopUpMenu);
            PopUpMenu.ApplySettings("FAILED TO CREATE LOBBY", PageId.MultiplayerMenu);
            return;
        }

        IsInitialized = true;
    }

    /// <summary>
    /// Only logs members who join this host's lobby; peer connections are added through session
    /// requests, not here.
    /// </summary>
    private void OnLobbyMemberJoined(Lobby lobby, Friend friend)
    {
        // not our lobby!
        if (LocalLobby.Id != lobby.Id)
        {
            return;
        }

        GD.Print($"Host->OnLobbyMemberJoined: {friend.Name} - {friend.Id} - this is our lobby");
    }

    private int AddConnection(SteamId _steamId)
    {
        if (ConnectionAndSteamIds.Contains(_steamId))
        {
            GD.PrintErr($"SteamTransportServer->AddConnection: tried to add connection already in list: {_steamId}");
            return -1;
        }

        // Picks the lowest free ID from 1 upward: with 0, 1 and 3 taken, the loop stops at 2.
        int furtherestConnectionId = 1; // reserving 0 for local/server play connectionID

        SteamNetworking.AcceptP2PSessionWithUser(_steamId);

        while (ConnectionAndSteamIds.Contains(furtherestConnectionId))
        {
            furtherestConnectionId++;
        }

        ConnectionAndSteamIds.Add(furtherestConnectionId, _steamId);
        GD.Print($"SteamTransportServer->AddConnection: added steamId: {_steamId} with connectionId: {furtherestConnectionId}");

        return furtherestConnectionId;
    }
    private void RemoveConnection(SteamId _steamId)
    {
        if (!ConnectionAndSteamIds.Contains(_steamId))
        {
            GD.PrintErr($"SteamTransportServer->RemoveConnection: tried to remove connection that isn't in list: {_steamId}");
            return;
        }

        SteamNetworking.CloseP2PSessionWithUser(_steamId);
        // Removing by Steam ID clears the peer from both directions of the two-way map.
        ConnectionAndSteamIds.Remove(_steamId);
    }

    public void OnClientDisconnected(int _connectionID)
    {
        GD.Print($"SteamTransportServer->OnClientDisconnected: removing connectionId: {_connectionID}");

        if (!ConnectionAndSteamIds.Contains(_connectionID))
        {
            GD.PrintErr($"SteamTransportServer->OnClientDisconnected: tried to remove connection that isn't in list: {_connectionID}");
            return;
        }
        // The Steam ID is looked up first because removal works by Steam ID.
        SteamId steamId = ConnectionAndSteamIds.Get(_connectionID);
        RemoveConnection(steamId);
    }

    public void Shutdown()
    {
        GD.Print("SteamTransportServer->Shutdown");
        // Shuts down the Steam client itself and clears IsInitialized, so CustomUpdate stops
        // reading packets.
        SteamClient.Shutdown();
        IsInitialized = false;
    }

    public void CustomUpdate()
    {
        if (!IsInitialized) return;

        while (SteamNetworking.IsP2PPacketAvailable())
        {
            P2Packet? packet = SteamNetworking.ReadP2PPacket();
            if (packet.HasValue)
            {
                P2Packet p2packet = packet.Value;
                // Packets from Steam IDs that have no connection are read and dropped.
                if (ConnectionAndSteamIds.TryGetValue(p2packet.SteamId, out int connectionId))
                {
                    Server.ReceiveMessage(p2packet.Data, connectionId);
                }
            }
        }
    }

    public bool SendMessage(byte[] _data, int _connectionID)
    {
        // An unknown connection returns false without sending or logging; a failed Steam send is
        // logged and also returns false.
        if (!ConnectionAndSteamIds.Contains(_connectionID))
        {
            return false;
        }
        SteamId steamId = ConnectionAndSteamIds.Get(_connectionID);

        bool result = SteamNetworking.SendP2PPacket(steamId, _data);
        if (!result)
        {
            GD.PrintErr($"SteamTransportServer failed to send packet to steamId: {steamId}, length: {_data.Length}");
        }
        return result;
    }
}
