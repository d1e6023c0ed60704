// Stand-in for Steam's backend directory (no Steam API of its own): a shared folder (STEAM_STANDIN_DIR,
// default <system temp>/steam-standin) with users/<id>.json for every signed-in process (id, name,
// rich presence, TCP port, process id) and lobbies/<id>.json for every lobby (id, owner, data).
// Entries of processes that are gone are ignored. <folder>/<user id>/ keeps that user's local files.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;

namespace Steamworks
{
    internal sealed class UserEntry
    {
        public ulong Id { get; set; }
        public string Name { get; set; }
        public Dictionary<string, string> RichPresence { get; set; } = new();
        public int Port { get; set; }
        public int Pid { get; set; }
        /// <summary>The process's start time (see Registry.StartMark), so a reused process id is not taken for it.</summary>
        public long Started { get; set; }
    }

    internal sealed class LobbyEntry
    {
        public ulong Id { get; set; }
        public ulong Owner { get; set; }
        public int MaxMembers { get; set; }
        public bool Public { get; set; }
        public bool Joinable { get; set; } = true;
        public Dictionary<string, string> Data { get; set; } = new();
    }

    internal static class Registry
    {
        const ulong LobbyBase = 109775240000000000UL;
        static readonly JsonSerializerOptions Options = new() { WriteIndented = true, PropertyNamingPolicy = JsonNamingPolicy.CamelCase };
        static readonly object lobbyLock = new();

        public static string Dir { get; private set; }
        static string UsersDir => Path.Combine(Dir, "users");
        static string LobbiesDir => Path.Combine(Dir, "lobbies");
        static string UserPath(ulong id) => Path.Combine(UsersDir, id + ".json");
        static string LobbyPath(ulong id) => Path.Combine(LobbiesDir, id + ".json");

        public static void Open()
        {
            string dir = Environment.GetEnvironmentVariable("STEAM_STANDIN_DIR");
            Dir = string.IsNullOrWhiteSpace(dir) ? Path.Combine(Path.GetTempPath(), "steam-standin") : Path.GetFullPath(dir);
            Directory.CreateDirectory(UsersDir);
            Directory.CreateDirectory(LobbiesDir);
        }

        /// <summary>The folder of one user's local files (achievements, remote storage).</summary>
        public static string UserFolder(ulong id) => Path.Combine(Dir, id.ToString());

        public static void WriteUser(UserEntry e) => Write(UserPath(e.Id), e);
        public static void DeleteUser(ulong id) => TryDelete(UserPath(id));

        /// <summary>The live entry of a signed-in user, or null.</summary>
        public static UserEntry FindUser(ulong id)
        {
            if (Dir == null)
                return null;
            UserEntry e = Read<UserEntry>(UserPath(id));
            return e != null && e.Id == id && IsAlive(e) ? e : null;
        }

        /// <summary>Every live signed-in user, ordered by id.</summary>
        public static List<UserEntry> Users()
        {
            var users = new List<UserEntry>();
            foreach (string file in Directory.EnumerateFiles(UsersDir, "*.json"))
            {
                UserEntry e = Read<UserEntry>(file);
                if (e != null && IsAlive(e))
                    users.Add(e);
            }
            users.Sort((a, b) => a.Id.CompareTo(b.Id));
            return users;
        }

        public static LobbyEntry CreateLobby(ulong owner, int maxMembers)
        {
            lock (lobbyLock)
            {
                while (true)
                {
                    ulong id = LobbyBase + (ulong)Random.Shared.NextInt64(1, 1L << 40);
                    if (File.Exists(LobbyPath(id)))
                        continue;
                    var e = new LobbyEntry { Id = id, Owner = owner, MaxMembers = maxMembers };
                    Write(LobbyPath(id), e);
                    return e;
                }
            }
        }

        public static LobbyEntry ReadLobby(ulong id) => Dir == null ? null : Read<LobbyEntry>(LobbyPath(id));

        /// <summary>Changes a lobby the signed-in user owns; false for anyone else's or a missing one.</summary>
        public static bool UpdateLobby(ulong id, Action<LobbyEntry> change)
        {
            lock (lobbyLock)
            {
                if (!SteamClient.IsValid)
                    return false;
                LobbyEntry e = ReadLobby(id);
                if (e == null || e.Owner != SteamClient.SteamId)
                    return false;
                change(e);
                Write(LobbyPath(id), e);
                return true;
            }
        }

        public static void DeleteLobbiesOf(ulong owner)
        {
            lock (lobbyLock)
            {
                foreach (string file in Directory.EnumerateFiles(LobbiesDir, "*.json"))
                {
                    if (Read<LobbyEntry>(file)?.Owner == owner)
                        TryDelete(file);
                }
            }
        }

        /// <summary>
        /// A mark of when process pid started (Linux: start time in clock ticks from /proc; elsewhere UTC
        /// ticks), or -1 when there is no such running process (zombies count as gone).
        /// </summary>
        public static long StartMark(int pid)
        {
            try
            {
                if (OperatingSystem.IsLinux())
                {
                    string stat = File.ReadAllText($"/proc/{pid}/stat");
                    string[] fields = stat.Substring(stat.LastIndexOf(')') + 2).Split(' ');
                    // fields[0] is the state (field 3 of stat); field 22 is the start time.
                    return fields[0] is "Z" or "X" ? -1 : long.Parse(fields[19]);
                }
                using Process p = Process.GetProcessById(pid);
                return p.HasExited ? -1 : p.StartTime.ToUniversalTime().Ticks;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        static bool IsAlive(UserEntry e)
        {
            long mark = StartMark(e.Pid);
            long tolerance = OperatingSystem.IsLinux() ? 0 : TimeSpan.TicksPerSecond;
            return mark >= 0 && Math.Abs(mark - e.Started) <= tolerance;
        }

        static T Read<T>(string path) where T : class
        {
            try
            {
                return JsonSerializer.Deserialize<T>(File.ReadAllText(path), Options);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Writes through a temporary file and a rename, so readers never see half a file.</summary>
        static void Write(string path, object value)
        {
            string temp = $"{path}.{Environment.ProcessId}.tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(value, value.GetType(), Options));
            File.Move(temp, path, true);
        }

        static void TryDelete(string path)
        {
            try
            {
                File.Delete(path);
            }
            catch (Exception)
            {
            }
        }
    }
}
