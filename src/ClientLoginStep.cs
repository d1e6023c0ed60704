/*
 * Stages of a client's login and synchronization with a game session.
 */
using Godot;

public enum ClientLoginStep {
	NotLoggedIn,
	JoinedGame,
	FullySynced,
	LoggedIn,
}
