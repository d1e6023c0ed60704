/*
 * Identifiers for the banners that can be shown on screen.
 */
using Godot;

public enum BannerId
{
	None,
	EnterSpaceship,
	Paused,
	YouDied,
	PlayerSyncing,
	PickUpArtifact,
	HoveringNPC,
}
