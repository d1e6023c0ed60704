/*
 * Describes a game session: its type, transport and password, plus one identifier whose meaning
 * depends on the transport.
 */
using Steamworks;

public struct SessionSettings
{
    public SessionType SessionType;
    public TransportLayer TransportLayer;
    public string LobbyIdStr;
    public string Password;
    public string? HostAddress;

    public bool IsOnline { get { return TransportLayer != TransportLayer.Offline; } }

    public string GetGameName()
    {
        // Offline returns the host address and SteamWorks the lobby id; any other transport gives
        // an empty string.
        switch (TransportLayer)
        {
            case TransportLayer.Offline:
                return HostAddress;
            case TransportLayer.SteamWorks:
                return LobbyIdStr;
        }
        return "";
    }

    public SessionSettings(SessionType _sessionType, TransportLayer _transportLayer, string _password, string _hostAddressOrName)
    {
        SessionType = _sessionType;
        TransportLayer = _transportLayer;
        Password = _password;
        HostAddress = null;
        LobbyIdStr = null;

        // Only one of LobbyIdStr and HostAddress is set, chosen by the transport. For any other
        // transport both stay null and the given identifier is dropped.
        if (TransportLayer == TransportLayer.SteamWorks)
        {
            LobbyIdStr = _hostAddressOrName;
        }
        else if (TransportLayer == TransportLayer.Offline)
        {
            HostAddress = _hostAddressOrName;
        }
    }
}
