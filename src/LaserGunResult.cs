/*
 * Result of firing the laser: the outcome, start and end tiles, and explosion radius.
 */
using System;
using Godot;

public struct LaserResult
{
	public LaserResultType Type;
	public Vector2I StartTilePos;
	public Vector2I EndTilePos;
	public bool Explosion;
	public int Radius;
}

public enum LaserResultType
{
	Failed_NoPlayer,
	Failed_OutOfBounds,
	Success
}
