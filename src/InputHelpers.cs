/// <summary>
/// Named by `using static InputHelpers;` lines; it has no members of its own.
/// </summary>
public static class InputHelpers
{
}
