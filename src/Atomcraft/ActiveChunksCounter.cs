/*
 * Displays the simulation's active chunk count, rebuilt on each Update call.
 */
using Godot;

namespace Atomcraft;

public partial class ActiveChunksCounter : Label
{
	public void Update(float delta)
	{
		Text = $"ACTIVE CHUNKS {Simulation.SimChunkManager.ActiveChunks.Count:F0}";
	}
}
