/// <summary>
/// Discord native wrapper; UI imports it with using static but uses no member (Discord rich presence goes
/// through DiscordIntegration).
/// </summary>
public static class DiscordWrapper
{
}
