/*
 * Result of firing the freeze ray: the outcome and its start and end tile positions.
 */
using System;
using Godot;

public struct FreezeRayResult
{
	public FreezeRayResultType Type;
	public Vector2I StartTilePos;
	public Vector2I EndTilePos;
}

public enum FreezeRayResultType
{
	Failed_NoPlayer,
	Failed_OutOfBounds,
	Success
}
