/*
 * Phases of the interplanetary travel sequence, from scaling to showing the title.
 */
using Godot;

public enum InterplanetaryTravelState
{
	None,
	ScalingToMiddle,
	ReadOutTitle,
	ShowTitle,
	ScalingToEnd,
}
