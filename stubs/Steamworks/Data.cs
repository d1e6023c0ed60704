// Stand-in for the Steam API's types in namespace Steamworks.Data (Facepunch-style): Lobby, P2Packet,
// PublishedFileId and Achievement. (No Color here: the game's files that use Steamworks.Data mean Godot's.)
using System;

namespace Steamworks.Data
{
    /// <summary>A lobby in the registry folder. Only its owner may change it.</summary>
    public struct Lobby
    {
        internal Lobby(SteamId id, Friend owner)
        {
            Id = id;
            Owner = owner;
        }

        public SteamId Id { get; }
        public Friend Owner { get; }

        public bool SetData(string key, string value) => Registry.UpdateLobby(Id, e => e.Data[key] = value ?? "");
        public bool SetPublic() => Registry.UpdateLobby(Id, e => e.Public = true);
        /// <summary>A lobby that is not joinable makes JoinLobbyAsync fail.</summary>
        public bool SetJoinable(bool b) => Registry.UpdateLobby(Id, e => e.Joinable = b);
    }

    public struct P2Packet
    {
        public SteamId SteamId;
        public byte[] Data;
    }

    public struct PublishedFileId : IEquatable<PublishedFileId>
    {
        public ulong Value;

        public static implicit operator PublishedFileId(ulong value) => new PublishedFileId { Value = value };
        public static implicit operator ulong(PublishedFileId value) => value.Value;

        public bool Equals(PublishedFileId other) => Value == other.Value;
        public override bool Equals(object obj) => obj is PublishedFileId other && Equals(other);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
    }

    /// <summary>
    /// An achievement of the signed-in user, kept in &lt;registry&gt;/&lt;user id&gt;/achievements.json.
    /// Any id can be made with new Achievement(id); Trigger and Clear write the file at once.
    /// </summary>
    public struct Achievement
    {
        readonly string identifier;

        public Achievement(string name)
        {
            identifier = name;
        }

        public string Identifier => identifier;
        public bool State => SteamUserStats.GetState(identifier);

        /// <summary>Unlocks it and writes the file (apply is accepted and ignored: nothing needs storing later).</summary>
        public bool Trigger(bool apply = true) => SteamUserStats.SetState(identifier, true);
        public bool Clear() => SteamUserStats.SetState(identifier, false);

        public override string ToString() => identifier;
    }
}
