/*
 * Result of mining: the outcome, the most prevalent color, and the number of tiles cleared, with
 * failure causes covering player, bounds, material and hardness.
 */
using System;
using Godot;

public struct MineResult {
	public MineResultType Type;
	public Color MostPrevalentColor;
	public int ClearedTileCount;
}

public enum MineResultType
{
	Failed_NoPlayer,
	Failed_OutOfBounds,
	Failed_NoMaterialAtTarget,
	Failed_MaterialUnmineable,
	Failed_MaterialTooHard,
	Success
}
