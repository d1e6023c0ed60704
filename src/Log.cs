/// <summary>
/// Named by `using static Log;` lines; it has no members of its own.
/// </summary>
public static class Log
{
}
