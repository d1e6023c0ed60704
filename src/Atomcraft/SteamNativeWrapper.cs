/// <summary>
/// Steam native wrapper; UI imports it with using static but uses no member (Steam goes through the
/// Steamworks API).
/// </summary>
public static class SteamNativeWrapper
{
}
