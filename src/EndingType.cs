/// <summary>
/// Ways the game can end: crash landing, escape, or party.
/// </summary>
public enum EndingType
{
	CrashLanding,
	EscapeWithFriends,
	Party,
}
