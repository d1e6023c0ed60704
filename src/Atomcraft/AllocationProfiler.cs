/*
 * Measures managed heap growth between paired StartFrame and EndFrame calls and prints it when the
 * growth exceeds 1024 bytes.
 */
using System;

namespace Atomcraft;

public static class AllocationProfiler
{
	private static long initialMemory;

	public static void StartFrame()
	{
		initialMemory = GC.GetTotalMemory(false);
	}

	public static void EndFrame()
	{
		var memoryIncrease = GC.GetTotalMemory(false) - initialMemory;

		if (memoryIncrease > 1024) // More than 1KB increase
		{
			// Integer division truncates, so an increase of 1500 bytes prints as 1KB.
			GD.Print("Frame allocated: " + (memoryIncrease / 1024) + "KB");
		}
	}
}
