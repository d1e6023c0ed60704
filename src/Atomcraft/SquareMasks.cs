/*
 * Precomputes a filled square as row spans, with its pixel count, for each radius from 0 to
 * MAX_RADIUS, indexed by radius. Init must run before the getters, which print an error and return
 * null or zero for radii out of range.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft;

public static class SquareMasks
{
	static List<RowSpan[]> Masks = [];
	static List<int> PixelCounts = [];
	public const int MAX_RADIUS = 64;
	const int STARTING_INDEX = 0;

	public static RowSpan[] GetMask(int radius)
	{
		if (radius < 0 || radius > MAX_RADIUS)
		{
			GD.PrintErr("Invalid radius: " + radius);
			return null;
		}

		return Masks[radius];
	}

	public static int GetPixelCount(int radius)
	{
		if (radius < 0 || radius > MAX_RADIUS)
		{
			GD.PrintErr("Invalid radius: " + radius);
			return 0;
		}

		return PixelCounts[radius];
	}

	public static void Init()
	{
		Masks = [];
		PixelCounts = [];

		for (var radius = 0; radius <= MAX_RADIUS; radius++)
		{
			var mask = new RowSpan[radius * 2 + 1];
			for (var i = 0; i < mask.Length; i++)
			{
				mask[i] = new RowSpan { StartX = -radius, EndX = radius };
			}
			Masks.Add(mask);
			// Radius 3 gives seven rows spanning -3 to 3, so 49 pixels.
			PixelCounts.Add((radius * 2 + 1) * (radius * 2 + 1));
		}
	}
}
