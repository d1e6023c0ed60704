/*
 * Turns a PlayerAddress into a platform tag plus one string ID: the IP for PC, or the Steam ID as
 * text for Steam.
 */
using Godot;

using static Godot.GD;

using System;

using Steamworks;
using Steamworks.Data;

[Serializable]
public class Serializable_PlayerAddress
{
    // Just loads the strings from the PlayerAddress object
    public PlayerPlatform PlayerPlatform;
    public string ID;
    
    /// <summary>
    /// Leaves PlayerPlatform at its default value and ID null.
    /// </summary>
    public Serializable_PlayerAddress()
    {
    }
    public Serializable_PlayerAddress(PlayerAddress _playerAddress = null)
    {
        PlayerPlatform = _playerAddress.PlayerPlatform;
        if (_playerAddress.PlayerPlatform == PlayerPlatform.PC) // LocalHost
        {
            ID = _playerAddress.IP;
        }

        // Any platform other than PC or Steam leaves ID null.
        if (_playerAddress.PlayerPlatform == PlayerPlatform.Steam) // Steam
        {
            ID = _playerAddress.SteamId.ToString();
        }
    }

}
