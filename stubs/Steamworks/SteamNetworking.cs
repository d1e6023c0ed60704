// Stand-in for Steamworks.SteamNetworking (Steam's P2P packets): packets really travel to the other
// signed-in process over TCP on 127.0.0.1 (see Loopback.cs). Channels are kept apart; the send type
// is ignored (every packet is reliable and ordered); there is no size cap.
using Steamworks.Data;

namespace Steamworks
{
    public static class SteamNetworking
    {
        /// <summary>Raised inside RunCallbacks when packets arrive from a user with no accepted session.</summary>
        public static System.Action<SteamId> OnP2PSessionRequest;

        /// <summary>Raised inside RunCallbacks when the connection with a user in session is lost.</summary>
        public static System.Action<SteamId, P2PSessionError> OnP2PConnectionFailed;

        /// <summary>
        /// Sends the first length bytes (all when -1). Thread-safe. False when not signed in or the
        /// target is not a signed-in user or cannot be reached. Sending to a user accepts its packets.
        /// </summary>
        public static bool SendP2PPacket(SteamId steamid, byte[] data, int length = -1, int nChannel = 0, P2PSend sendType = P2PSend.Reliable)
        {
            return SteamClient.Net?.Send(steamid, data, length, nChannel) ?? false;
        }

        public static bool IsP2PPacketAvailable(int channel = 0) => SteamClient.Net?.IsAvailable(channel) ?? false;

        public static P2Packet? ReadP2PPacket(int channel = 0) => SteamClient.Net?.Read(channel);

        /// <summary>Releases the user's held packets to the read queue and lets later ones through.</summary>
        public static bool AcceptP2PSessionWithUser(SteamId user) => SteamClient.Net?.Accept(user) ?? false;

        /// <summary>Drops the user's session and unread packets and closes the connections with it.</summary>
        public static bool CloseP2PSessionWithUser(SteamId user) => SteamClient.Net?.CloseSession(user) ?? false;
    }
}
