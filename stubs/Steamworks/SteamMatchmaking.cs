// Stand-in for Steamworks.SteamMatchmaking (Steam lobbies): lobbies are entries in the registry folder
// (see Registry.cs); joining one tells its owner's process, which raises OnLobbyMemberJoined inside
// its RunCallbacks.
using System;
using System.Threading.Tasks;
using Steamworks.Data;

namespace Steamworks
{
    public static class SteamMatchmaking
    {
        public static event Action<Lobby, Friend> OnLobbyMemberJoined;

        /// <summary>Registers a lobby owned by the signed-in user (completes at once); null when not signed in.</summary>
        public static Task<Lobby?> CreateLobbyAsync(int maxMembers = 100)
        {
            if (!SteamClient.IsValid)
                return Task.FromResult<Lobby?>(null);
            LobbyEntry e = Registry.CreateLobby(SteamClient.SteamId, maxMembers);
            return Task.FromResult<Lobby?>(new Lobby(e.Id, new Friend(SteamClient.SteamId, SteamClient.Name)));
        }

        /// <summary>
        /// Finds the lobby and its owner and tells the owner (completes at once); null when not signed
        /// in, or the lobby is unknown, not joinable, or its owner is gone or unreachable.
        /// </summary>
        public static Task<Lobby?> JoinLobbyAsync(SteamId lobbyId)
        {
            Loopback net = SteamClient.Net;
            LobbyEntry e = Registry.ReadLobby(lobbyId);
            UserEntry owner = e == null ? null : Registry.FindUser(e.Owner);
            if (net == null || owner == null || !e.Joinable)
                return Task.FromResult<Lobby?>(null);
            if (owner.Id != SteamClient.SteamId && !net.SendLobbyJoin(owner.Id, lobbyId, SteamClient.Name))
                return Task.FromResult<Lobby?>(null);
            return Task.FromResult<Lobby?>(new Lobby(lobbyId, new Friend(owner.Id, owner.Name)));
        }

        /// <summary>Run inside RunCallbacks when another process joined lobbyId.</summary>
        internal static void RaiseMemberJoined(ulong lobbyId, ulong member, string name)
        {
            LobbyEntry e = Registry.ReadLobby(lobbyId);
            if (e == null || e.Owner != SteamClient.SteamId)
                return;
            OnLobbyMemberJoined?.Invoke(new Lobby(lobbyId, new Friend(SteamClient.SteamId, SteamClient.Name)), new Friend(member, name));
        }
    }
}
