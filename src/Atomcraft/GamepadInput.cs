namespace Atomcraft;

/// <summary>
/// Names of the gamepad input actions, the same ones InputManager reads.
/// </summary>
public static class GamepadInput
{
	public const string ActionRight = "Joypad_ActionRight";
	public const string JoypadRightXNegative = "JoypadRightXNegative";
	public const string JoypadRightXPositive = "JoypadRightXPositive";
	public const string JoypadRightYNegative = "JoypadRightYNegative";
	public const string JoypadRightYPositive = "JoypadRightYPositive";
}
