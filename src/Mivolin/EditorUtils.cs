/*
 * Rasterizes editor shapes on the integer grid in two styles. RasterizeOval, RasterizeRectangle
 * and LineDirect call a PixelDelegate once per pixel. Circle, Rectangle and Line instead stamp a
 * brush at each point through Brush, which appends positions to a caller-owned worldPositions
 * span. That write index is passed into every call and returned, so calls can be chained.
 * GetBrushPixelOffsets fills the brush offsets span beforehand, and worldPositions must be large
 * enough for every write, otherwise indexing throws.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft;

public static class EditorUtils
{
	/// <summary>
	/// Draws a circle outline whose radius is the truncated distance from center to mousePos, using
	/// an integer octant walk. Each step stamps the eight mirrored points, and y accumulates the
	/// error that decides when d shrinks. Example: center (0,0) and mouse (3,0) give d=3; after
	/// x=2, y reaches 3, so d becomes 2; after x=3, d becomes 1 and the loop ends.
	/// </summary>
	public static int Circle(Vector2I center, Vector2I mousePos,
		Span<Vector2I> brushOffsets, Span<Vector2I> worldPositions, int worldPositionIndex,
		HashSet<Vector2I> visitedPositions = null)
	{
		// A fresh set still deduplicates across all stamps in this call, so overlapping brush
		// footprints write each position once.
		visitedPositions ??= [];

		int x0 = center.X,
				y0 = center.Y,
				d = (int)center.DistanceTo(mousePos),
				x = 0,
				y = 0;

		while (d >= x)
		{
			worldPositionIndex = Brush(new(x0 + d, y0 + x), brushOffsets, worldPositions, worldPositionIndex, visitedPositions);
			worldPositionIndex = Brush(new(x0 + x, y0 + d), brushOffsets, worldPositions, worldPositionIndex, visitedPositions);
			worldPositionIndex = Brush(new(x0 - x, y0 + d), brushOffsets, worldPositions, worldPositionIndex, visitedPositions);
			worldPositionIndex = Brush(new(x0 - d, y0 + x), brushOffsets, worldPositions, worldPositionIndex, visitedPositions);

			worldPositionIndex = Brush(new(x0 - d, y0 - x), brushOffsets, worldPositions, worldPositionIndex, visitedPositions);
			worldPositionIndex = Brush(new(x0 - x, y0 - d), brushOffsets, worldPositions, worldPositionIndex, visitedPositions);
			worldPositionIndex = Brush(new(x0 + x, y0 - d), brushOffsets, worldPositions, worldPositionIndex, visitedPositions);
			worldPositionIndex = Brush(new(x0 + d, y0 - x), brushOffsets, worldPositions, worldPositionIndex, visitedPositions);

			x++;

			y += x;
			// Once the accumulated error reaches d, the radius term steps in and the error is
			// reduced by the new d.
			if (y >= d)
			{
				d--;
				y -= d;
			}
		}

		return worldPositionIndex;
	}

	/// <summary>
	/// Fits an ellipse to the bounding box of start and end, so the drag direction does not matter,
	/// then draws it filled or outlined, solid or dotted.
	/// </summary>
	public static void RasterizeOval(PixelDelegate pixelAction,
		Vector2I start, Vector2I end, bool dotted, int dot_spacing, bool filled)
	{
		int x0 = Math.Min(start.X, end.X),
				y0 = Math.Min(start.Y, end.Y),
				x1 = Math.Max(start.X, end.X),
				y1 = Math.Max(start.Y, end.Y);
		// After the increment, a spacing of 0 means every pixel and 1 means every second pixel.
		dot_spacing++; // To avoid 0 division
		if (dotted)
		{
			if (filled)
			{
				for (int x = x0; x <= x1; x++)
				{
					for (int y = y0; y <= y1; y++)
					{
						// Don't dotted inside circle
						if ((x - x0) % dot_spacing == 0 && (y - y0) % dot_spacing == 0)
						{
							// Normalizing to [0,1] turns the ellipse test into a circle of radius
							// 0.5 centred at 0.5. For a 0..4 box, (2,0) gives 0 + 0.25, which is
							// at most 0.25, so it is drawn.
							var normalized_x = (float)(x - x0) / (x1 - x0);
							var normalized_y = (float)(y - y0) / (y1 - y0);
							if ((normalized_x - 0.5f) * (normalized_x - 0.5f) + (normalized_y - 0.5f) * (normalized_y - 0.5f) <= 0.25f)
							{
								pixelAction(x, y);
							}
						}
					}
				}
				return;
			}

			float centerX = (x0 + x1) / 2f;
			float centerY = (y0 + y1) / 2f;
			float rx = (x1 - x0) / 2f;
			float ry = (y1 - y0) / 2f;
			// Both radii are zero only when start equals end, so a single pixel is emitted.
			if (rx <= 0 && ry <= 0)
			{
				// 条件に適合しない場合の処理
				pixelAction(x0, y0);
				return;
			}

			float radiusMax = Math.Max(rx, ry);
			// A step of 1/radius rad moves about one pixel along the longer axis; a radius of 10
			// gives 0.1 rad, about 63 samples.
			float epsilon = radiusMax > 0 ? 1f / radiusMax : 0.1f;
			float prevX = centerX + rx;
			float prevY = centerY;
			pixelAction(Mathf.RoundToInt(prevX), Mathf.RoundToInt(prevY));
			float dotted_length = 0, TAU = Mathf.Tau;
			for (float t = epsilon; t < TAU; t += epsilon)
			{
				float x = centerX + rx * Mathf.Cos(t);
				float y = centerY + ry * Mathf.Sin(t);
				float dx = x - prevX, dy = y - prevY;
				// Arc length accumulates between samples, and subtracting the spacing keeps the
				// remainder so dots stay evenly spaced around the curve.
				dotted_length += Mathf.Sqrt(dx * dx + dy * dy);
				prevX = x;
				prevY = y;
				if (dotted_length >= dot_spacing)
				{
					pixelAction(Mathf.RoundToInt(x), Mathf.RoundToInt(y));
					dotted_length -= dot_spacing;
				}
			}
		}
		else
		{
			if (filled)
			{
				for (int x = x0; x <= x1; x++)
				{
					for (int y = y0; y <= y1; y++)
					{
						var normalized_x = (float)(x - x0) / (x1 - x0);
						var normalized_y = (float)(y - y0) / (y1 - y0);
						if ((normalized_x - 0.5f) * (normalized_x - 0.5f) + (normalized_y - 0.5f) * (normalized_y - 0.5f) <= 0.25f)
						{
							pixelAction(x, y);
						}
					}
				}
			}
			else
			{
				// The column pass gives the top and bottom y for each x, and the row pass gives
				// the left and right x for each y. Together they avoid gaps where the curve is
				// steep in either direction.
				for (int x = x0; x <= x1; x++)
				{
					// A one-column box would divide by zero, so it uses the centre instead.
					float normalized_x = x1 == x0 ? 0.5f : (float)(x - x0) / (x1 - x0);
					float yy_pos = 0.5f + Mathf.Sqrt(0.25f - ((normalized_x - 0.5f) * (normalized_x - 0.5f)));
					float yy_neg = 0.5f - Mathf.Sqrt(0.25f - ((normalized_x - 0.5f) * (normalized_x - 0.5f)));
					int yy_posi = Mathf.RoundToInt(y0 + yy_pos * (y1 - y0));
					int yy_nega = Mathf.RoundToInt(y0 + yy_neg * (y1 - y0));
					pixelAction(x, yy_posi); pixelAction(x, yy_nega);
				}
				for (int y = y0; y <= y1; y++)
				{
					float normalized_y = y1 == y0 ? 0.5f : (float)(y - y0) / (y1 - y0);
					float xx_pos = 0.5f - Mathf.Sqrt(0.25f - ((normalized_y - 0.5f) * (normalized_y - 0.5f)));
					float xx_neg = 0.5f + Mathf.Sqrt(0.25f - ((normalized_y - 0.5f) * (normalized_y - 0.5f)));
					int xx_posi = Mathf.RoundToInt(x0 + xx_pos * (x1 - x0));
					int xx_nega = Mathf.RoundToInt(x0 + xx_neg * (x1 - x0));
					pixelAction(xx_posi, y); pixelAction(xx_nega, y);
				}
			}
		}
	}

	/// <summary>
	/// Works on the normalized bounding box. Dotted dots sit on a grid counted from x0 and y0, so
	/// with dot_spacing 2 on x 0..6 they fall at x = 0, 3 and 6. Outline corners are emitted twice.
	/// </summary>
	public static void RasterizeRectangle(PixelDelegate pixelAction,
		Vector2I start, Vector2I end, bool dotted, int dot_spacing, bool filled)
	{
		int x0 = Math.Min(start.X, end.X),
				y0 = Math.Min(start.Y, end.Y),
				x1 = Math.Max(start.X, end.X),
				y1 = Math.Max(start.Y, end.Y);
		dot_spacing++; // To avoid 0 division
		if (dotted)
		{
			if (filled)
			{
				for (int x = x0; x <= x1; x++)
				{
					for (int y = y0; y <= y1; y++)
					{
						if ((x - x0) % dot_spacing == 0 && (y - y0) % dot_spacing == 0)
						{
							pixelAction(x, y);
						}
					}
				}
				return;
			}

			// Top and Bottom
			for (int x = x0; x <= x1; x++)
			{
				if ((x - x0) % dot_spacing == 0)
				{
					pixelAction(x, y0);
					pixelAction(x, y1);
				}
			}
			// Left and right
			for (int y = y0; y <= y1; y++)
			{
				if ((y - y0) % dot_spacing == 0)
				{
					pixelAction(x0, y);
					pixelAction(x1, y);
				}
			}
		}
		else
		{
			if (filled)
			{
				for (int x = x0; x <= x1; x++)
				{
					for (int y = y0; y <= y1; y++)
					{
						pixelAction(x, y);
					}
				}
				return;
			}

			// Top and Bottom
			for (int x = x0; x <= x1; x++)
			{
				pixelAction(x, y0);
				pixelAction(x, y1);
			}
			// Left and right
			for (int y = y0; y <= y1; y++)
			{
				pixelAction(x0, y);
				pixelAction(x1, y);
			}
		}
	}

	/// <summary>
	/// Brush-stamping version of RasterizeRectangle. Dotted modes ignore dot_spacing and use fixed
	/// every-other-cell parity counted from the minimum corner. The solid outline is built from
	/// four Line calls.
	/// </summary>
	public static int Rectangle(
		Vector2I start, Vector2I end,
		Span<Vector2I> brushOffsets, Span<Vector2I> worldPositions, int worldPositionIndex,
		bool dotted, int dot_spacing, bool filled, HashSet<Vector2I> visitedPositions = null)
	{
		int
			x0 = Math.Min(start.X, end.X),
			y0 = Math.Min(start.Y, end.Y),
			x1 = Math.Max(start.X, end.X),
			y1 = Math.Max(start.Y, end.Y);

		visitedPositions ??= [];
		if (dotted)
		{
			if (filled)
			{
				for (int x = x0; x <= x1; x++)
				{
					for (int y = y0; y <= y1; y++)
					{
						// The minus binds tighter than the &, so this tests whether (x - x0) is
						// even.
						if ((x - x0 & 1) == 0 && (y - y0 & 1) == 0)
						{
							worldPositionIndex = Brush(new(x, y), brushOffsets, worldPositions, worldPositionIndex, visitedPositions);
						}
					}
				}
				return worldPositionIndex;
			}

			// Top and Bottom
			for (int x = x0; x <= x1; x++)
			{
				if ((x - x0 & 1) == 0)
				{
					worldPositionIndex = Brush(new(x, y0), brushOffsets, worldPositions, worldPositionIndex, visitedPositions);
					worldPositionIndex = Brush(new(x, y1), brushOffsets, worldPositions, worldPositionIndex, visitedPositions);
				}
			}
			// Left and right
			for (int y = y0; y <= y1; y++)
			{
				if ((y - y0 & 1) == 0)
				{
					worldPositionIndex = Brush(new(x0, y), brushOffsets, worldPositions, worldPositionIndex, visitedPositions);
					worldPositionIndex = Brush(new(x1, y), brushOffsets, worldPositions, worldPositionIndex, visitedPositions);
				}
			}
			return worldPositionIndex;
		}
		else
		{
			if (filled)
			{
				for (int x = Math.Min(x0, x1); x <= Math.Max(x0, x1); x++)
				{
					for (int y = Math.Min(y0, y1); y <= Math.Max(y0, y1); y++)
					{
						worldPositionIndex = Brush(new(x, y), brushOffsets, worldPositions, worldPositionIndex, visitedPositions);
					}
				}
			}
			else
			{
				// These Line calls get no set, so each edge builds its own; corners shared by two
				// edges are not deduplicated, and visitedPositions is not consulted.
				worldPositionIndex = Line(new(x0, y0), new(x1, y0), brushOffsets, worldPositions, worldPositionIndex, false, dot_spacing);
				worldPositionIndex = Line(new(x1, y0), new(x1, y1), brushOffsets, worldPositions, worldPositionIndex, false, dot_spacing);
				worldPositionIndex = Line(new(x1, y1), new(x0, y1), brushOffsets, worldPositions, worldPositionIndex, false, dot_spacing);
				worldPositionIndex = Line(new(x0, y1), new(x0, y0), brushOffsets, worldPositions, worldPositionIndex, false, dot_spacing);
			}
		}

		return worldPositionIndex;
	}

	/// <summary>
	/// Bresenham walk with an integer error term. e2 decides whether x, y or both step, which gives
	/// a diagonal move. When dotted, each drawn pixel is followed by dot_spacing skipped ones:
	/// spacing 2 draws steps 0, 3, 6 and so on.
	/// </summary>
	public static void LineDirect(Vector2I start, Vector2I end, bool dotted, int dot_spacing, PixelDelegate pixelAction)
	{
		int dx = Math.Abs(end.X - start.X);
		int dy = Math.Abs(end.Y - start.Y);
		int sx = start.X < end.X ? 1 : -1;
		int sy = start.Y < end.Y ? 1 : -1;
		int err = dx - dy;

		int x = start.X;
		int y = start.Y;

		bool apply_brush = true;
		int dotted_index = 0;
		while (true)
		{
			if (!dotted || apply_brush) pixelAction(x, y);

			if (dotted)
			{
				dotted_index++;
				if (dotted_index > dot_spacing)
				{
					apply_brush = true;
					dotted_index = 0;
				}
				else
				{
					apply_brush = false;
				}
			}

			// Checking after drawing includes the endpoint; when start equals end, exactly one
			// pixel is drawn.
			if (x == end.X && y == end.Y)
				break;

			int e2 = err * 2;
			if (e2 > -dy)
			{
				err -= dy;
				x += sx;
			}
			if (e2 < dx)
			{
				err += dx;
				y += sy;
			}
		}
	}

	/// <summary>
	/// Same walk and dotting as LineDirect, but start is a by-value copy used as the moving cursor,
	/// and each drawn step stamps the brush.
	/// </summary>
	public static int Line(
		Vector2I start, Vector2I end,
		Span<Vector2I> brushOffsets, Span<Vector2I> worldPositions, int worldPositionIndex,
		bool dotted, int dot_spacing, HashSet<Vector2I> visitedPositions = null)
	{
		int x0 = start.X;
		int y0 = start.Y;
		int x1 = end.X;
		int y1 = end.Y;

		int dx = Math.Abs(x1 - x0);
		int dy = Math.Abs(y1 - y0);
		int sx = x0 < x1 ? 1 : -1;
		int sy = y0 < y1 ? 1 : -1;
		int err = dx - dy;

		visitedPositions ??= [];
		bool apply_brush = true;
		int dotted_index = 0;
		while (true)
		{
			if (!dotted || apply_brush) worldPositionIndex = Brush(start, brushOffsets, worldPositions, worldPositionIndex, visitedPositions);

			if (dotted)
			{
				dotted_index++;
				if (dotted_index > dot_spacing)
				{
					apply_brush = true;
					dotted_index = 0;
				}
				else
				{
					apply_brush = false;
				}
			}

			if (start.X == end.X && start.Y == end.Y)
				break;

			int e2 = err * 2;
			if (e2 > -dy)
			{
				err -= dy;
				start.X += sx;
			}
			if (e2 < dx)
			{
				err += dx;
				start.Y += sy;
			}
		}

		return worldPositionIndex;
	}

	/// <summary>
	/// Appends every in-bounds pos+offset not yet in visitedPositions to worldPositions and returns
	/// the advanced index. Unlike the shape methods, a null set here means no deduplication.
	/// </summary>
	public static int Brush(Vector2I pos, Span<Vector2I> brushOffsets, Span<Vector2I> worldPositions, int worldPositionIndex, HashSet<Vector2I> visitedPositions = null)
	{
		for (int i = 0; i < brushOffsets.Length; i++)
		{
			var offset = brushOffsets[i];
			int wx = pos.X + offset.X, wy = pos.Y + offset.Y;
			if (!Simulation.OutOfBounds(wx, wy))
			{
				var worldPos = new Vector2I(wx, wy);
				// HashSet.Add returns false for a repeat, so a position is only written the first
				// time it is seen.
				if (visitedPositions == null || visitedPositions.Add(worldPos))
				{
					worldPositions[worldPositionIndex++] = worldPos;
				}
			}
		}

		return worldPositionIndex;
	}

	/// <summary>
	/// Clear zeroes the span, so entries beyond those written stay as zero offsets. Square writes
	/// (2s+1)^2 offsets row by row: size 1 gives 9, from (-1,-1) to (1,1).
	/// </summary>
	public static void GetBrushPixelOffsets(Span<Vector2I> offsets, EditorBrushSettings brushSettings)
	{
		int i = 0;
		offsets.Clear();
		if (brushSettings.BrushType == EditorToolBrushType.OnePixel)
		{
			offsets[0] = Vector2I.Zero;
			return;
		}
		else if (brushSettings.BrushType == EditorToolBrushType.Square)
		{
			for (int y = -brushSettings.BrushSize; y <= brushSettings.BrushSize; y++)
			{
				for (int x = -brushSettings.BrushSize; x <= brushSettings.BrushSize; x++)
				{
					offsets[i++] = new(x, y);
				}
			}
		}
		else if (brushSettings.BrushType == EditorToolBrushType.Circle)
		{
			// Each mask row holds an inclusive StartX..EndX run. Row index dy maps to the offset y
			// dy - BrushSize, centring the rows on the brush.
			var masks = CircularMasks.GetMask(brushSettings.BrushSize);
			for (int dy = 0; dy < masks.Length; ++dy)
			{
				// convert “bitmask” row to world row
				int ry = dy - brushSettings.BrushSize;
				RowSpan row = masks[dy];
				// fill horizontal segment
				for (int rx = row.StartX; rx <= row.EndX; ++rx)
				{
					offsets[i++] = new(rx, ry);
				}
			}
		}
	}
}
