using System;
using Godot;

namespace Atomcraft;

public static class Collision {
	/// <summary>
	/// A colliding tile is a one-way platform only when it is one tile thick: neither the tile
	/// above nor the tile below collides. Out-of-bounds neighbours count as not colliding.
	/// </summary>
	public static bool IsOnewayPlatform(Vector2I tilePos) {
		if (Simulation.OutOfBounds(tilePos)) return false;
		var material11 = Utils.ToMaterial(Simulation.CurrentState.Field.Get(tilePos.X, tilePos.Y));
		if (material11 == null) return false;
		// Check for nearby pixels (upwards).
		var tilePos10 = new Vector2I(tilePos.X, tilePos.Y - 1);
		bool collisionPixelAbove;
		if (Simulation.OutOfBounds(tilePos10)) {
			collisionPixelAbove = false;
		} else {
			var material1 = Utils.ToMaterial(Simulation.CurrentState.Field.Get(tilePos10.X, tilePos10.Y));
			collisionPixelAbove = material1 != null && material1.ActorsCollide;
		}
		// Check for nearby pixels (downwards).
		var tilePos12 = new Vector2I(tilePos.X, tilePos.Y + 1);
		bool collisionPixelBelow;
		if (Simulation.OutOfBounds(tilePos12)) {
			collisionPixelBelow = false;
		} else {
			var material1 = Utils.ToMaterial(Simulation.CurrentState.Field.Get(tilePos12.X, tilePos12.Y));
			collisionPixelBelow = material1 != null && material1.ActorsCollide;
		}
		// Check if not on top or bottom.
		if (material11.ActorsCollide && !collisionPixelAbove && !collisionPixelBelow) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Colliding tiles block unless they are one-way platforms and the actor is either not moving
	/// down or is pressing down to drop through.
	/// </summary>
	public static bool IsPixelCollision(Vector2I tilePos, bool isDownwards, bool isPressingDown) {
		if (Simulation.OutOfBounds(tilePos)) return false;

		var material = Utils.ToMaterial(Simulation.CurrentState.Field.Get(tilePos.X, tilePos.Y));
		if (material == null) return false;

		if (material.ActorsCollide) {
			// If it has one-way collision then:
			// - If the actor is not moving down,
			// - Or if the actor is pressing down intentionally,
			// It's not going to collide.
			if (!isDownwards && IsOnewayPlatform(tilePos)) {
				return false;
			}
			if (isPressingDown && IsOnewayPlatform(tilePos)) {
				return false;
			}
			return true;
		}

		return false;
	}

	/// <summary>
	/// The first in-bounds coordinate decides the result. When moving downwards, only a one-way
	/// platform counts, so the check returns on that coordinate without looking at later ones.
	/// </summary>
	public static bool Check(Span<Vector2I> coords, EightWayDirection direction) {
		foreach (var coord in coords) {
			if (Simulation.OutOfBounds(coord)) continue;
			// Get if actors can walk on it.
			if (Utils.IsDownwards(direction)) {
				return IsOnewayPlatform(coord);
			}
			var material = Utils.ToMaterial(Simulation.CurrentState.Field.Get(coord.X, coord.Y));
			if (material != null && material.ActorsCollide) {
				return true;
			}
		}
		return false;
	}
}
