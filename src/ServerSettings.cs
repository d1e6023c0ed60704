/// <summary>
/// Holds the player limit for a hosted server.
/// </summary>
public class ServerSettings
{
    public int MaxPlayers;
}
