/// <summary>
/// Path chosen from the front end: single player, joining a game, or hosting one.
/// </summary>
public enum FrontEndFlow
{
	None,
	SinglePlayer,
	MultiplayerJoinGame,
	MultiplayerHostAndPlay
}
