// Stand-in for Steamworks.SteamClient (Facepunch-style Steam client API): signs in a local user
// whose id and name come from settings, and raises queued Steam callbacks inside RunCallbacks.
using System;
using System.Collections.Concurrent;

namespace Steamworks
{
    public static class SteamClient
    {
        // Facepunch-style base of individual Steam account ids; the process id is added to it when
        // no STEAM_STANDIN_ID is set, so every process gets its own id.
        const ulong IndividualBase = 76561197960265728UL;

        static readonly ConcurrentQueue<Action> callbacks = new();
        static bool exitHooked;

        internal static readonly object Gate = new();
        internal static Loopback Net;
        internal static UserEntry Me;

        public static bool IsValid { get; private set; }
        public static bool IsLoggedOn => IsValid;
        public static SteamId SteamId { get; private set; }
        public static string Name { get; private set; }
        public static AppId AppId { get; private set; }

        /// <summary>
        /// Signs in: id from STEAM_STANDIN_ID (else derived from the process id), name from
        /// STEAM_STANDIN_NAME (else "Player&lt;id&gt;"); starts listening on 127.0.0.1 and writes the
        /// registry entry. Any app id is accepted. A second call while signed in does nothing.
        /// </summary>
        public static void Init(uint appid, bool asyncCallbacks = true)
        {
            lock (Gate)
            {
                if (IsValid)
                    return;

                ulong id = IndividualBase + (ulong)Environment.ProcessId;
                string idText = Environment.GetEnvironmentVariable("STEAM_STANDIN_ID");
                if (!string.IsNullOrWhiteSpace(idText) && (!ulong.TryParse(idText.Trim(), out id) || id == 0))
                    throw new Exception($"STEAM_STANDIN_ID '{idText}' is not a non-zero unsigned 64-bit number");
                string name = Environment.GetEnvironmentVariable("STEAM_STANDIN_NAME");
                if (string.IsNullOrWhiteSpace(name))
                    name = "Player" + id;

                Registry.Open();
                UserEntry other = Registry.FindUser(id);
                if (other != null && other.Pid != Environment.ProcessId)
                    throw new Exception($"Steam id {id} is already signed in by process {other.Pid}");

                var net = new Loopback(id);
                Me = new UserEntry
                {
                    Id = id,
                    Name = name,
                    Pid = Environment.ProcessId,
                    Started = Registry.StartMark(Environment.ProcessId),
                    Port = net.Port,
                };
                Registry.WriteUser(Me);

                Net = net;
                SteamId = id;
                Name = name;
                AppId = appid;
                IsValid = true;

                if (!exitHooked)
                {
                    exitHooked = true;
                    AppDomain.CurrentDomain.ProcessExit += (_, _) => Shutdown();
                }
            }
        }

        /// <summary>
        /// Raises the callbacks queued by the network threads, and a join request asked for (see
        /// SteamFriends), on the calling thread.
        /// </summary>
        public static void RunCallbacks()
        {
            if (IsValid)
                SteamFriends.RaiseJoinRequest();
            while (callbacks.TryDequeue(out Action callback))
            {
                try
                {
                    callback();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("SteamClient: RunCallbacks - callback threw: " + e);
                }
            }
        }

        /// <summary>Signs out: closes every connection, removes the registry entry and the user's lobbies.</summary>
        public static void Shutdown()
        {
            lock (Gate)
            {
                if (!IsValid)
                    return;
                IsValid = false;
                Net.Close();
                Net = null;
                Registry.DeleteUser(Me.Id);
                Registry.DeleteLobbiesOf(Me.Id);
                Me = null;
                callbacks.Clear();
                SteamId = default;
                Name = null;
            }
        }

        /// <summary>Queues a callback for RunCallbacks unless its connection set has been shut down since.</summary>
        internal static void Post(Loopback from, Action callback)
        {
            if (from == Net)
                callbacks.Enqueue(callback);
        }
    }
}
