/// <summary>
/// Named by `using static GlobalUtils;` lines; it has no members of its own. Members named Client
/// or Server would clash with Atomcraft.Client and Atomcraft.Server in those files.
/// </summary>
public static class GlobalUtils
{
}
