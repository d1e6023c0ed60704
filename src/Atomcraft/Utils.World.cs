using System;
using System.Collections.Generic;
using Godot;

namespace Atomcraft;

/// <summary>
/// The world half of Utils: materials by id, tile and global positions, the simulation window,
/// temperatures, upgrades, directions, line and rectangle cells, blueprint orientation and actor
/// momentum. Tile y grows downward, as in Godot.
/// </summary>
public static partial class Utils
{
	#region Materials

	/// <summary>
	/// Null for an id with no material, such as empty (-1) or out of bounds. A programmed filter's or
	/// sensor's cell carries its setting in the id's top bits and is the filter's or sensor's
	/// material, as Simulation.Mine and HoveredMaterialHint read it.
	/// </summary>
	public static BaseMaterial ToMaterial(this short materialTypeId) => Materials.TryGetBaseMaterial(
		BaseMaterial.IsMatchFilterOffset(materialTypeId) ? Materials.MATCH_FILTER
		: BaseMaterial.IsNonMatchFilterOffset(materialTypeId) ? Materials.NON_MATCH_FILTER
		: BaseMaterial.IsSensorOffset(materialTypeId) ? Materials.SENSOR
		: materialTypeId);

	/// <summary>
	/// Null for an unknown name.
	/// </summary>
	public static BaseMaterial ToMaterial(this string materialName) => Materials.TryGetBaseMaterial(materialName);

	/// <summary>
	/// Turns a material the way a blueprint is turned: Rotation right (clockwise) turns through
	/// RotatesRightInto, then, when flipped, a mirror, which turns a material that now faces left or
	/// right two more times. A material without such a variant stays as it is.
	/// </summary>
	public static short ApplyOrientationToMaterialTypeId(this short materialTypeId, OrientationState orientation)
	{
		short turned = RotateRight(materialTypeId, orientation.Rotation);
		if (orientation.Flipped && turned.ToMaterial()?.Direction.HasLeftOrRightDirection() == true)
		{
			turned = RotateRight(turned, 2);
		}
		return turned;
	}

	/// <summary>
	/// Follows the ids, not BaseMaterial.MaterialTypeId: materials with a class of their own keep
	/// the id they were built with, which is not their id in the table.
	/// </summary>
	private static short RotateRight(short materialTypeId, int turns)
	{
		for (int i = 0; i < turns && materialTypeId.ToMaterial()?.RotatesRightInto is short rotated; i++)
		{
			materialTypeId = rotated;
		}
		return materialTypeId;
	}

	public static bool IsOnFire(short materialTypeId) => Materials.IsBurningMaterial(materialTypeId);

	public static bool IsSolidOrStatic(short materialTypeId) => Materials.IsSolid(materialTypeId) || Materials.IsStatic(materialTypeId);

	/// <summary>
	/// True for the trunk stages and the left and right branch stages of a tree, which hold up
	/// branches and leaves.
	/// </summary>
	public static bool IsTrunkOrBranchPixel(short materialTypeId)
	{
		return materialTypeId == Materials.TRUNK1 || materialTypeId == Materials.TRUNK2 || materialTypeId == Materials.TRUNK3 || materialTypeId == Materials.TRUNK4 || materialTypeId == Materials.TRUNK5
			|| materialTypeId == Materials.TRUNK6 || materialTypeId == Materials.TRUNK7 || materialTypeId == Materials.TRUNK8 || materialTypeId == Materials.TRUNK9 || materialTypeId == Materials.TRUNK10
			|| materialTypeId == Materials.TRUNK11 || materialTypeId == Materials.TRUNK12 || materialTypeId == Materials.TRUNK13 || materialTypeId == Materials.TRUNK14 || materialTypeId == Materials.TRUNK15
			|| materialTypeId == Materials.TRUNK16 || materialTypeId == Materials.TRUNK17 || materialTypeId == Materials.TRUNK18 || materialTypeId == Materials.TRUNK19 || materialTypeId == Materials.TRUNK20
			|| materialTypeId == Materials.TRUNK21 || materialTypeId == Materials.TRUNK22 || materialTypeId == Materials.TRUNK23 || materialTypeId == Materials.TRUNK24 || materialTypeId == Materials.TRUNK25
			|| materialTypeId == Materials.LEFTBRANCH1 || materialTypeId == Materials.LEFTBRANCH2 || materialTypeId == Materials.LEFTBRANCH3 || materialTypeId == Materials.LEFTBRANCH4 || materialTypeId == Materials.LEFTBRANCH5
			|| materialTypeId == Materials.RIGHTBRANCH1 || materialTypeId == Materials.RIGHTBRANCH2 || materialTypeId == Materials.RIGHTBRANCH3 || materialTypeId == Materials.RIGHTBRANCH4 || materialTypeId == Materials.RIGHTBRANCH5;
	}

	/// <summary>
	/// Heatmap value for a freshly placed pixel: the material's default temperature, else the
	/// ambient temperature of row y.
	/// </summary>
	public static short GetMaterialPlacementTemperature(short materialTypeId, int y)
	{
		return materialTypeId.ToMaterial()?.DefaultTemperature ?? GetAmbientTemperatureHeatmapValue(y);
	}

	/// <summary>
	/// Kelvin added to a cell when it decays. Fission gives the most; the particle emissions give
	/// more the heavier the particle.
	/// </summary>
	public static short GetHeatEmissionFromNuclearDecayType(NuclearDecayMode mode)
	{
		return mode switch
		{
			NuclearDecayMode.Alpha => 50,
			NuclearDecayMode.BetaMinus => 20,
			NuclearDecayMode.BetaPlus => 20,
			NuclearDecayMode.Gamma => 10,
			NuclearDecayMode.NeutronEmission => 30,
			NuclearDecayMode.ProtonEmission => 30,
			NuclearDecayMode.SpontaneousFission => 200,
			_ => 0
		};
	}

	#endregion

	#region Positions and world

	/// <summary>
	/// The tile holding a global position. Each tile is Game.CELL_SIZE units wide, and positions
	/// left of or above 0 fall in negative tiles.
	/// </summary>
	public static Vector2I GlobalToTilepos(this Vector2 globalPosition)
	{
		return new Vector2I(Mathf.FloorToInt(globalPosition.X / Game.CELL_SIZE), Mathf.FloorToInt(globalPosition.Y / Game.CELL_SIZE));
	}

	public static Vector2I GlobalToTileposI(this Vector2 globalPosition) => GlobalToTilepos(globalPosition);

	/// <summary>
	/// The global position of a tile's top-left corner, the inverse of GlobalToTilepos.
	/// </summary>
	public static Vector2 TileposToGlobal(Vector2I tilePos) => (Vector2)tilePos * Game.CELL_SIZE;

	public static Vector2 TileposToGlobal(int x, int y) => new Vector2(x, y) * Game.CELL_SIZE;

	/// <summary>
	/// The tile under the mouse in the world. A gamepad cursor warps the mouse, so this follows it
	/// too.
	/// </summary>
	public static Vector2I GetTileMousePosition() => Game.World.GetGlobalMousePosition().GlobalToTilepos();

	/// <summary>
	/// The room (ProcGen grid cell) holding a tile, e.g. tile (400, 2000) is in room (2, 10).
	/// </summary>
	public static Vector2I GetRoomCoords(Vector2I tilePos)
	{
		return new Vector2I(tilePos.X / ProcGen_3.ROOM_WIDTH, tilePos.Y / ProcGen_3.ROOM_HEIGHT);
	}

	/// <summary>
	/// The top-left tile of the simulation chunk holding a tile.
	/// </summary>
	public static ChunkOrigin GetChunkOrigin(Vector2I tilePos)
	{
		return new ChunkOrigin(tilePos.X / Simulation.CHUNK_WIDTH * Simulation.CHUNK_WIDTH, tilePos.Y / Simulation.CHUNK_WIDTH * Simulation.CHUNK_WIDTH);
	}

	/// <summary>
	/// The simulated window (the avatar simulation area) centred on a tile. With clamp it is moved
	/// back inside the world at the edges, so it keeps its size.
	/// </summary>
	public static RectInt GetWindowRect(Vector2I tilePos, bool clamp = true)
	{
		var min = tilePos - Simulation.WindowStartOffset;
		if (clamp)
		{
			min.X = Mathf.Clamp(min.X, 0, Simulation.WorldWidth - Simulation.WindowDimensions.X);
			min.Y = Mathf.Clamp(min.Y, 0, Simulation.WorldHeight - Simulation.WindowDimensions.Y);
		}
		return new RectInt(min.X, min.Y, Simulation.WindowDimensions.X, Simulation.WindowDimensions.Y);
	}

	/// <summary>
	/// True when the window centred on the tile would reach past an edge of the world, so
	/// GetWindowRect would have to move it.
	/// </summary>
	public static bool IsWindowRectBeyondEdge(Vector2I tilePos)
	{
		var window = GetWindowRect(tilePos, false);
		return window.min.X < 0 || window.min.Y < 0 || window.max.X > Simulation.WorldWidth || window.max.Y > Simulation.WorldHeight;
	}

	public static bool IsOutOfBounds(RectInt rect, Vector2I tilePos) => !rect.Contains(tilePos);

	/// <summary>
	/// True when the tile is inside the window of any avatar.
	/// </summary>
	public static bool IsTilePosSeen(Vector2I tilePos)
	{
		foreach (var avatar in Avatars.Roster.Values)
		{
			if (GetWindowRect(avatar.TilePos).Contains(tilePos)) return true;
		}
		return false;
	}

	/// <summary>
	/// True when every tile of the size by size square centred on (x, y) is inside the field and
	/// lets actors through.
	/// </summary>
	public static bool IsValidSpawnPosition(int x, int y, SimField field, int size = 1)
	{
		for (int dx = -size / 2; dx < size - size / 2; dx++)
		{
			for (int dy = -size / 2; dy < size - size / 2; dy++)
			{
				if (field.OutOfBounds(x + dx, y + dy) || Materials.DoActorsCollide(field.Get(x + dx, y + dy)) == true) return false;
			}
		}
		return true;
	}

	public static bool GetIsTileEmpty(Vector2I tilePos) => Simulation.CurrentState.Field.Get(tilePos) == Simulation.EMPTY;

	/// <summary>
	/// The temperature in a tile, read from the heatmap.
	/// </summary>
	public static Temperature GetTemperature(Vector2I tilePos) => new Temperature(Simulation.CurrentState.Field.GetHeatmap(tilePos));

	/// <summary>
	/// The current planet's ambient (day) temperature at row y.
	/// </summary>
	public static Temperature GetAmbientTemperature(int y) => Game.CurrentPlanetType.GetAmbientTemperature(y);

	/// <summary>
	/// The ambient heat of row y that cells return to, shifted by the weather (colder in a snowstorm).
	/// </summary>
	public static short GetAmbientTemperatureHeatmapValue(int y) => (short)(Game.CurrentPlanetType.GetAmbientTemperatureHeatmapValue(y) + Weather.AmbientTemperatureShift);

	/// <summary>
	/// Above ground level, which is the top of the caves (as on the altitude display).
	/// </summary>
	public static bool IsAboveground(int y) => y * Game.CELL_SIZE < ProcGen.TOP_OF_CAVES_IN_GLOBALPOSITION;

	/// <summary>
	/// Below the top of the atmosphere, where the air starts.
	/// </summary>
	public static bool IsBelowSpace(int y) => y * Game.CELL_SIZE >= ProcGen.TOP_OF_ATMOSPHERE_IN_GLOBALPOSITION;

	/// <summary>
	/// The rows weather falls through: the atmosphere down to ground level.
	/// </summary>
	public static bool IsWeatherRange(int y) => IsBelowSpace(y) && IsAboveground(y);

	/// <summary>
	/// True when the local player has the upgrade at level 1 or higher; false with no local player.
	/// </summary>
	public static bool HasUpgrade(string upgradeName) => Game.LocalPlayerSaveData?.HasUpgrade(upgradeName) ?? false;

	/// <summary>
	/// The local player's level of the upgrade, or defaultLevel when none is recorded or there is no
	/// local player (e.g. in the menus).
	/// </summary>
	public static int GetUpgradeLevelOrDefault(string upgradeName, int defaultLevel = 0)
	{
		var upgradeLevels = Game.LocalPlayerSaveData?.UpgradeLevels;
		return upgradeLevels != null && upgradeLevels.TryGetValue(upgradeName, out int level) ? level : defaultLevel;
	}

	#endregion

	#region Directions and neighbours

	/// <summary>
	/// The eight neighbour offsets, clockwise from Right in EightWayDirection order.
	/// </summary>
	public static readonly Vector2I[] AdjacentOffsets =
	{
		new(1, 0), new(1, 1), new(0, 1), new(-1, 1), new(-1, 0), new(-1, -1), new(0, -1), new(1, -1)
	};

	/// <summary>
	/// The three cells below: straight down first, then down-left and down-right.
	/// </summary>
	public static readonly Vector2I[] BelowOffsets = { new(0, 1), new(-1, 1), new(1, 1) };

	/// <summary>
	/// The four orthogonal offsets in CardinalDirection order: up, right, down, left.
	/// </summary>
	public static readonly Vector2I[] OrthogonalOffsets = { new(0, -1), new(1, 0), new(0, 1), new(-1, 0) };

	/// <summary>
	/// Writes the eight neighbours of (x, y) into adjacent. The list starts tick places further
	/// round the circle, so passing the tick varies which neighbour comes first.
	/// </summary>
	public static void GetAdjacent(int x, int y, Span<Vector2I> adjacent, int tick = 0)
	{
		for (int i = 0; i < AdjacentOffsets.Length; i++)
		{
			var offset = AdjacentOffsets[(i + tick) % AdjacentOffsets.Length];
			adjacent[i] = new Vector2I(x + offset.X, y + offset.Y);
		}
	}

	public static void GetAdjacentArray(int x, int y, Vector2I[] adjacent, int tick) => GetAdjacent(x, y, adjacent, tick);

	/// <summary>
	/// Writes the four orthogonal neighbours of (x, y) into adjacent: up, right, down, left.
	/// </summary>
	public static void GetFourWayAdjacent(int x, int y, Span<Vector2I> adjacent)
	{
		for (int i = 0; i < OrthogonalOffsets.Length; i++)
		{
			adjacent[i] = new Vector2I(x + OrthogonalOffsets[i].X, y + OrthogonalOffsets[i].Y);
		}
	}

	/// <summary>
	/// Writes (x, y) itself and then its eight neighbours into coords, which needs room for nine.
	/// </summary>
	public static void GetSelfAndAdjacentCoords(int x, int y, Span<Vector2I> coords)
	{
		coords[0] = new Vector2I(x, y);
		GetAdjacent(x, y, coords.Slice(1));
	}

	public static (int spawnX, int spawnY) GetAdjacentInDirection(CardinalDirection direction, int x, int y)
	{
		var offset = OrthogonalOffsets[(int)direction];
		return (x + offset.X, y + offset.Y);
	}

	/// <summary>
	/// The way from the origin to the position, e.g. a position straight above the origin gives
	/// Up, and the origin itself gives None.
	/// </summary>
	public static EightWayDirection GetDirectionOfPositionRelateToOrigin(int originX, int originY, int posX, int posY)
	{
		return ToEightWayDirection(posX - originX, posY - originY);
	}

	public static void GetDirectionOffset(EightWayDirection direction, out int offsetX, out int offsetY)
	{
		var offset = direction == EightWayDirection.None ? Vector2I.Zero : AdjacentOffsets[(int)direction - 1];
		offsetX = offset.X;
		offsetY = offset.Y;
	}

	/// <summary>
	/// The nearest of the eight directions to a vector; the zero vector gives None.
	/// </summary>
	public static EightWayDirection GetEightWayDirection(Vector2 vector)
	{
		if (vector == Vector2.Zero) return EightWayDirection.None;
		// Eighths of a turn clockwise from Right (y grows downward), 0 to 7 in enum order.
		int eighth = Mathf.RoundToInt(Mathf.Atan2(vector.Y, vector.X) / (Mathf.Pi / 4));
		return (EightWayDirection)((eighth + 8) % 8 + 1);
	}

	public static EightWayDirection GetOppositeDirection(EightWayDirection direction)
	{
		if (direction == EightWayDirection.None) return EightWayDirection.None;
		return (EightWayDirection)(((int)direction + 3) % 8 + 1);
	}

	public static CardinalDirection GetOpposite(CardinalDirection direction) => (CardinalDirection)(((int)direction + 2) % 4);

	/// <summary>
	/// The cardinal direction along the vector's larger axis (horizontal on a tie); null for the
	/// zero vector.
	/// </summary>
	public static CardinalDirection? GetCardinalDirection(Vector2 direction)
	{
		if (direction == Vector2.Zero) return null;
		if (Mathf.Abs(direction.X) >= Mathf.Abs(direction.Y))
		{
			return direction.X > 0 ? CardinalDirection.Right : CardinalDirection.Left;
		}
		return direction.Y > 0 ? CardinalDirection.Down : CardinalDirection.Up;
	}

	/// <summary>
	/// A quarter turn clockwise, e.g. Up to Right.
	/// </summary>
	public static CardinalDirection Rotate(CardinalDirection direction) => (CardinalDirection)(((int)direction + 1) % 4);

	public static Vector2I MoveInDirection(Vector2I position, CardinalDirection direction) => position + OrthogonalOffsets[(int)direction];

	/// <summary>
	/// Up, Right and Left keep their name; any other direction gives Down.
	/// </summary>
	public static CardinalDirection ToCardinalDirection(EightWayDirection direction)
	{
		return direction switch
		{
			EightWayDirection.Up => CardinalDirection.Up,
			EightWayDirection.Right => CardinalDirection.Right,
			EightWayDirection.Left => CardinalDirection.Left,
			_ => CardinalDirection.Down
		};
	}

	public static EightWayDirection ToEightWayDirection(CardinalDirection direction)
	{
		var offset = OrthogonalOffsets[(int)direction];
		return ToEightWayDirection(offset.X, offset.Y);
	}

	/// <summary>
	/// The direction of the held keys; opposite keys held together cancel out.
	/// </summary>
	public static EightWayDirection ToEightWayDirection(bool up, bool down, bool left, bool right)
	{
		return ToEightWayDirection((right ? 1 : 0) - (left ? 1 : 0), (down ? 1 : 0) - (up ? 1 : 0));
	}

	private static EightWayDirection ToEightWayDirection(int x, int y)
	{
		return (Math.Sign(x), Math.Sign(y)) switch
		{
			(1, 0) => EightWayDirection.Right,
			(1, 1) => EightWayDirection.DownRight,
			(0, 1) => EightWayDirection.Down,
			(-1, 1) => EightWayDirection.DownLeft,
			(-1, 0) => EightWayDirection.Left,
			(-1, -1) => EightWayDirection.UpLeft,
			(0, -1) => EightWayDirection.Up,
			(1, -1) => EightWayDirection.UpRight,
			_ => EightWayDirection.None
		};
	}

	/// <summary>
	/// A unit vector in the direction, so diagonals are as long as straight ones; None gives zero.
	/// </summary>
	public static Vector2 ToNormalizedVector2(EightWayDirection direction)
	{
		GetDirectionOffset(direction, out int x, out int y);
		return new Vector2(x, y).Normalized();
	}

	public static bool IsDiagonal(EightWayDirection direction)
	{
		GetDirectionOffset(direction, out int x, out int y);
		return x != 0 && y != 0;
	}

	/// <summary>
	/// True for Up, UpLeft and UpRight.
	/// </summary>
	public static bool IsUpwards(EightWayDirection direction)
	{
		GetDirectionOffset(direction, out _, out int y);
		return y < 0;
	}

	/// <summary>
	/// True for Down, DownLeft and DownRight.
	/// </summary>
	public static bool IsDownwards(EightWayDirection direction)
	{
		GetDirectionOffset(direction, out _, out int y);
		return y > 0;
	}

	public static bool HasLeftDirection(this Vector2 vector) => vector.X < 0;

	public static bool HasLeftOrRightDirection(this EightWayDirection direction)
	{
		GetDirectionOffset(direction, out int x, out _);
		return x != 0;
	}

	public static bool HasRightDirection(this EightWayDirection direction)
	{
		GetDirectionOffset(direction, out int x, out _);
		return x > 0;
	}

	#endregion

	#region Geometry and orientation

	public static List<Vector2I> GetLinePos(Vector2I start, Vector2I end) => GetLinePos(start.X, start.Y, end.X, end.Y);

	/// <summary>
	/// The tiles of a straight line from start to end, both included, one per step along the
	/// longer axis.
	/// </summary>
	public static List<Vector2I> GetLinePos(int startX, int startY, int endX, int endY)
	{
		int steps = Math.Max(Math.Abs(endX - startX), Math.Abs(endY - startY));
		var positions = new List<Vector2I>(steps + 1);
		for (int i = 0; i <= steps; i++)
		{
			float t = steps == 0 ? 0f : (float)i / steps;
			positions.Add(new Vector2I(Mathf.RoundToInt(Mathf.Lerp(startX, endX, t)), Mathf.RoundToInt(Mathf.Lerp(startY, endY, t))));
		}
		return positions;
	}

	/// <summary>
	/// A beam of the given width: parallel lines offset across the longer axis, as the laser
	/// shoots them. For example, width 4 gives offsets -1 to 2.
	/// </summary>
	public static List<Vector2I> GetLinePos(int startX, int startY, int endX, int endY, int width)
	{
		var line = GetLinePos(startX, startY, endX, endY);
		bool steepSlope = Math.Abs(endY - startY) > Math.Abs(endX - startX);
		int halfWidth = (Math.Max(width, 1) - 1) / 2;
		var positions = new List<Vector2I>();
		for (int offset = -halfWidth; offset <= Math.Max(width, 1) - 1 - halfWidth; offset++)
		{
			var shift = steepSlope ? new Vector2I(offset, 0) : new Vector2I(0, offset);
			foreach (var position in line)
			{
				positions.Add(position + shift);
			}
		}
		return positions;
	}

	public static bool IsRectangle(HammerShape shape) => shape is HammerShape.UnfilledSquare or HammerShape.FilledSquare;

	public static bool IsOval(HammerShape shape) => shape is HammerShape.UnfilledOval or HammerShape.FilledOval;

	/// <summary>
	/// Every tile of the filled rectangle with the two corners, in any order.
	/// </summary>
	public static List<Vector2I> GetRectPos(Vector2I start, Vector2I end)
	{
		var positions = new List<Vector2I>();
		for (int x = Math.Min(start.X, end.X); x <= Math.Max(start.X, end.X); x++)
		{
			for (int y = Math.Min(start.Y, end.Y); y <= Math.Max(start.Y, end.Y); y++)
			{
				positions.Add(new Vector2I(x, y));
			}
		}
		return positions;
	}

	/// <summary>
	/// A blueprint size as it is after the orientation: width and height trade places at a quarter
	/// or three-quarter turn. It matches the size of ApplyTransformations' result.
	/// </summary>
	public static Vector2I ApplyOrientation(Vector2I size, OrientationState orientation)
	{
		return orientation.Rotation % 2 == 0 ? size : new Vector2I(size.Y, size.X);
	}

	/// <summary>
	/// The pixels turned clockwise Rotation quarter turns and then, when flipped, mirrored left to
	/// right, which is how BlueprintStateHUD builds the orientation.
	/// </summary>
	public static short[,] ApplyTransformations(short[,] pixels, OrientationState orientation)
	{
		int width = pixels.GetLength(0);
		int height = pixels.GetLength(1);
		var size = ApplyOrientation(new Vector2I(width, height), orientation);
		var result = new short[size.X, size.Y];

		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				// A clockwise quarter turn sends (x, y) in a w by h grid to (h - 1 - y, x).
				var position = new Vector2I(x, y);
				var turnedSize = new Vector2I(width, height);
				for (int i = 0; i < orientation.Rotation; i++)
				{
					position = new Vector2I(turnedSize.Y - 1 - position.Y, position.X);
					turnedSize = new Vector2I(turnedSize.Y, turnedSize.X);
				}
				if (orientation.Flipped)
				{
					position.X = size.X - 1 - position.X;
				}
				result[position.X, position.Y] = pixels[x, y];
			}
		}
		return result;
	}

	#endregion

	#region Momentum

	/// <summary>
	/// Adds to the momentum, but an axis being pushed ends no faster than max.
	/// </summary>
	public static Vector2 AddMomentumWithClamp(Vector2 momentum, Vector2 addition, float max)
	{
		var result = momentum + addition;
		if (addition.X != 0) result.X = Mathf.Clamp(result.X, -max, max);
		if (addition.Y != 0) result.Y = Mathf.Clamp(result.Y, -max, max);
		return result;
	}

	/// <summary>
	/// Takes the fraction of the horizontal momentum off, e.g. 0.075 slows 100 to 92.5.
	/// </summary>
	public static Vector2 ApplyFriction(Vector2 momentum, float fraction) => new Vector2(momentum.X * (1 - fraction), momentum.Y);

	/// <summary>
	/// The horizontal momentum reversed and scaled by the bounciness.
	/// </summary>
	public static Vector2 BouncedFromLeft(Vector2 momentum, float bounciness) => new Vector2(-momentum.X * bounciness, momentum.Y);

	public static Vector2 BouncedFromRight(Vector2 momentum, float bounciness) => new Vector2(-momentum.X * bounciness, momentum.Y);

	/// <summary>
	/// The vertical momentum reversed and scaled by the bounciness.
	/// </summary>
	public static Vector2 BouncedFromTop(Vector2 momentum, float bounciness) => new Vector2(momentum.X, -momentum.Y * bounciness);

	public static Vector2 BouncedFromBottom(Vector2 momentum, float bounciness) => new Vector2(momentum.X, -momentum.Y * bounciness);

	/// <summary>
	/// Each Stop removes only motion toward its own side; motion the other way and on the other
	/// axis stays.
	/// </summary>
	public static Vector2 StopDownwardMomentum(Vector2 momentum) => new Vector2(momentum.X, Mathf.Min(momentum.Y, 0));

	public static Vector2 StopUpwardMomentum(Vector2 momentum) => new Vector2(momentum.X, Mathf.Max(momentum.Y, 0));

	public static Vector2 StopLeftMomentum(Vector2 momentum) => new Vector2(Mathf.Max(momentum.X, 0), momentum.Y);

	public static Vector2 StopRightMomentum(Vector2 momentum) => new Vector2(Mathf.Min(momentum.X, 0), momentum.Y);

	#endregion
}
