/*
 * Beam action kinds: grabbing material or putting it down.
 */
using Godot;

public enum BeamEventType { Grab, Put }
