// Stand-in for Steamworks.SteamFriends: the "friends" are the other signed-in users in the registry
// folder, and rich presence is kept in each user's registry entry.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamFriends
    {
#pragma warning disable CS0067 // raised only when something asks to join; nothing here does
        public static event Action<Friend, string> OnGameRichPresenceJoinRequested;
#pragma warning restore CS0067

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
