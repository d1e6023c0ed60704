namespace Atomcraft;

/// <summary>
/// Named by `using static Atomcraft.GameData;` in help pages; it has no members of its own.
/// </summary>
public static class GameData
{
}
