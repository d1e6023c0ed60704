// Stand-in for Steamworks.SteamFriends: the "friends" are the other signed-in users in the registry
// folder, and rich presence is kept in each user's registry entry. Steam's "Join Game" on a friend is
// asked for by writing the friend's id into <registry folder>/<own id>/join_friend: the next
// RunCallbacks raises OnGameRichPresenceJoinRequested with that friend's "connect" rich presence.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
    public static class SteamFriends
    {
        public static event Action<Friend, string> OnGameRichPresenceJoinRequested;

        /// <summary>
        /// Run inside RunCallbacks: a "Join Game" asked for in the join_friend file (see the top) is
        /// raised with the friend's "connect" value, as Steam does when the game runs; the file is
        /// removed. Nothing is raised when the friend is not signed in or has no "connect".
        /// </summary>
        internal static void RaiseJoinRequest()
        {
            string path = Path.Combine(Registry.UserFolder(SteamClient.SteamId), "join_friend");
            if (!File.Exists(path))
                return;
            string text;
            try
            {
                text = File.ReadAllText(path).Trim();
                File.Delete(path);
            }
            catch (IOException)
            {
                return;
            }
            UserEntry friend = ulong.TryParse(text, out ulong id) ? Registry.FindUser(id) : null;
            if (friend != null && friend.RichPresence.TryGetValue("connect", out string connect))
                OnGameRichPresenceJoinRequested?.Invoke(new Friend(friend.Id, friend.Name), connect);
        }

        /// <summary>The other signed-in users (live processes), ordered by id; empty when not signed in.</summary>
        public static IEnumerable<Friend> GetFriends()
        {
            var friends = new List<Friend>();
            if (!SteamClient.IsValid)
                return friends;
            foreach (UserEntry u in Registry.Users())
            {
                if (u.Id != SteamClient.SteamId)
                    friends.Add(new Friend(u.Id, u.Name));
            }
            return friends;
        }

        /// <summary>Sets (or, with a null or empty value, removes) a key in the caller's registry entry.</summary>
        public static bool SetRichPresence(string key, string value)
        {
            lock (SteamClient.Gate)
            {
                if (!SteamClient.IsValid || key == null)
                    return false;
                if (string.IsNullOrEmpty(value))
                    SteamClient.Me.RichPresence.Remove(key);
                else
                    SteamClient.Me.RichPresence[key] = value;
                Registry.WriteUser(SteamClient.Me);
                return true;
            }
        }
    }
}
