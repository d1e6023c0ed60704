/*
 * Cursor modes for the custom mouse cursor: bulk or precision.
 */
using Godot;

public enum CustomMouseCursorState
{
	Bulk,
	Precision,
}
