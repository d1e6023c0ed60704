/*
 * Identifies a player by a Steam ID or by an IP string, depending on the platform. It can be built
 * from the serialized form or directly from either value.
 */
using DiscordRPC;
using Godot;
using Steamworks;

public class PlayerAddress
{
    public PlayerPlatform PlayerPlatform;
    public SteamId? SteamId;
    public string IP;
    public PlayerAddress(Serializable_PlayerAddress _addy)
    {
        PlayerPlatform = _addy.PlayerPlatform;
        if (PlayerPlatform == PlayerPlatform.PC)
        {
            // For PC, the serialized ID is kept as the IP text unchanged.
            IP = _addy.ID;
        }
        if (PlayerPlatform == PlayerPlatform.Steam)
        {
            try
            {
                // A non-numeric or out-of-range ID is logged and leaves SteamId null, so the
                // constructor still completes.
                SteamId = ulong.Parse(_addy.ID);
            }
            catch
            {
                GD.Print("PlayerID: couldn't parse steam id "+_addy.ID+" when deserializing!");
            }
        }
    }

    public PlayerAddress(SteamId _steamId)
    {
        PlayerPlatform = PlayerPlatform.Steam;
        SteamId = _steamId;
    }

    public PlayerAddress(string _ip)
    {
        PlayerPlatform = PlayerPlatform.PC;
        IP = _ip;
    }
}
