// Stand-in for the Steam API's value types in namespace Steamworks (Facepunch-style): SteamId, AppId,
// Friend and the enums P2PSend, P2PSessionError and Result.
using System;

namespace Steamworks
{
    public struct SteamId : IEquatable<SteamId>
    {
        public ulong Value;

        public static implicit operator SteamId(ulong value) => new SteamId { Value = value };
        public static implicit operator ulong(SteamId value) => value.Value;
        public static bool operator ==(SteamId a, SteamId b) => a.Value == b.Value;
        public static bool operator !=(SteamId a, SteamId b) => a.Value != b.Value;

        public bool Equals(SteamId other) => Value == other.Value;
        public override bool Equals(object obj) => obj is SteamId other && Equals(other);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
    }

    public struct AppId
    {
        public uint Value;

        public static implicit operator AppId(uint value) => new AppId { Value = value };
        public static implicit operator AppId(int value) => new AppId { Value = (uint)value };
        public static implicit operator uint(AppId value) => value.Value;

        public override string ToString() => Value.ToString();
    }

    /// <summary>Another signed-in user (from the registry); the name is taken when the value is made.</summary>
    public struct Friend
    {
        public SteamId Id;
        readonly string name;

        internal Friend(SteamId id, string name)
        {
            Id = id;
            this.name = name;
        }

        public string Name => name;

        /// <summary>The user's current rich presence value for key, read from the registry; null when unset.</summary>
        public string GetRichPresence(string key)
        {
            UserEntry entry = Registry.FindUser(Id);
            return entry != null && entry.RichPresence != null && entry.RichPresence.TryGetValue(key, out string value) ? value : null;
        }

        public override string ToString() => $"{Name} ({Id})";
    }

    public enum P2PSend
    {
        Unreliable = 0,
        UnreliableNoDelay = 1,
        Reliable = 2,
        ReliableWithBuffering = 3,
    }

    public enum P2PSessionError
    {
        None = 0,
        NotRunningApp = 1,
        NoRightsToApp = 2,
        DestinationNotLoggedIn = 3,
        Timeout = 4,
    }

    public enum Result
    {
        None = 0,
        OK = 1,
        Fail = 2,
    }
}
