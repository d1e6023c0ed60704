/// <summary>
/// Named by `using static CursorManager;` lines; it has no members of its own.
/// </summary>
public static class CursorManager
{
}
