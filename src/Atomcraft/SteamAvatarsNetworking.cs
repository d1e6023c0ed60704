namespace Atomcraft;

/// <summary>
/// Named by Background.cs in a `using static` directive; no member of it is used.
/// </summary>
public static class SteamAvatarsNetworking
{
}
