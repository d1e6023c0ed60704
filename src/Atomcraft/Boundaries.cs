/*
 * Holds the world's rectangle in world units; Update sets it to run from zero to eight times the
 * world size on each axis. Until Update runs, all four bounds are zero. FractionalPosition maps a
 * position to 0..1 inside the rectangle. For example, a world size of 100 by 50 gives maxima of
 * 800 by 400, so the point (200, 100) becomes (0.25, 0.25). The out-of-bounds checks are
 * inclusive, so points lying on an edge count as inside.
 */
using Godot;

namespace Atomcraft;

public static class Boundaries
{
	public static float Min_X { get; private set; }
	public static float Max_X { get; private set; }
	public static float Min_Y { get; private set; }
	public static float Max_Y { get; private set; }

	// Get the fractional position within boundaries
	public static Vector2 FractionalPosition(Vector2 position)
	{
		float fractionalX = (position.X - Min_X) / (Max_X - Min_X);
		float fractionalY = (position.Y - Min_Y) / (Max_Y - Min_Y);
		return new Vector2(fractionalX, fractionalY);
	}

	// Check if a position is out of bounds
	public static bool IsOutOfBounds(Vector2 position)
	{
		if (position.X < Min_X)
			return true;
		if (position.X > Max_X)
			return true;
		if (position.Y < Min_Y)
			return true;
		if (position.Y > Max_Y)
			return true;

		return false;
	}

	// Check if a position is out of bounds
	public static bool IsOutOfBounds(Vector2I position)
	{
		// The integer overload compares against the float bounds directly, with the same inclusive
		// edges.
		if (position.X < Min_X)
			return true;
		if (position.X > Max_X)
			return true;
		if (position.Y < Min_Y)
			return true;
		if (position.Y > Max_Y)
			return true;

		return false;
	}

	// Clamp a position to be within boundaries
	public static Vector2 Clamp(Vector2 position)
	{
		// Each axis is clamped independently, so a point outside on only one axis keeps its other
		// coordinate unchanged.
		if (position.X < Min_X)
			position.X = Min_X;
		if (position.X > Max_X)
			position.X = Max_X;
		if (position.Y < Min_Y)
			position.Y = Min_Y;
		if (position.Y > Max_Y)
			position.Y = Max_Y;

		return position;
	}
	public static void Update(Vector2I worldSize)
	{
		if (Game.VERBOSE)
			GD.Print($"Updating boundaries with world size: {worldSize}");
		GD.Print($"Updating boundaries with world size: {worldSize}");
		Min_X = 0;
		Max_X = worldSize.X * 8;
		Min_Y = 0;
		Max_Y = worldSize.Y * 8;
	}
}
