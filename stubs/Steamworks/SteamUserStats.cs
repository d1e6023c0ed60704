// Stand-in for Steamworks.SteamUserStats (achievements): the signed-in user's achievements live in
// <registry folder>/<user id>/achievements.json, a JSON object of id -> unlocked. The ids known are
// those in the file (none at first); new Achievement(id).Trigger() adds one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Steamworks.Data;

namespace Steamworks
{
    public static class SteamUserStats
    {
        static readonly object fileLock = new();

        /// <summary>The achievements listed in the user's file; empty when not signed in.</summary>
        public static IEnumerable<Achievement> Achievements
        {
            get
            {
                var list = new List<Achievement>();
                lock (fileLock)
                {
                    foreach (string id in Load().Keys)
                        list.Add(new Achievement(id));
                }
                return list;
            }
        }

        internal static bool GetState(string id)
        {
            lock (fileLock)
                return id != null && Load().TryGetValue(id, out bool state) && state;
        }

        internal static bool SetState(string id, bool state)
        {
            lock (fileLock)
            {
                string path = FilePath();
                if (path == null || id == null)
                    return false;
                Dictionary<string, bool> all = Load();
                all[id] = state;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonSerializer.Serialize(all, new JsonSerializerOptions { WriteIndented = true }));
                return true;
            }
        }

        static string FilePath() => SteamClient.IsValid ? Path.Combine(Registry.UserFolder(SteamClient.SteamId), "achievements.json") : null;

        static Dictionary<string, bool> Load()
        {
            string path = FilePath();
            try
            {
                if (path != null && File.Exists(path))
                    return JsonSerializer.Deserialize<Dictionary<string, bool>>(File.ReadAllText(path)) ?? new();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"SteamUserStats: Load - cannot read {path}: {e.Message}");
            }
            return new();
        }
    }
}
