namespace Atomcraft.InputBinding;

/// <summary>
/// Input binding helpers; NpcSpaceshipWindow imports it with using static but uses no member yet.
/// </summary>
public static class InputBindingUtils
{
}
