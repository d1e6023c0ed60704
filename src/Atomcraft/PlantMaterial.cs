/*
 * Plant pixels spread into neighbouring dirt. Every 120 ticks, if the base step has not already
 * handled the pixel, TryGrow looks at the eight neighbours. It may convert one dirt cell to plant,
 * limited by how crowded the plant already is.
 */
using System;
using Godot;
using Godot.Collections;
using Array = Godot.Collections.Array;

namespace Atomcraft;

public class PlantMaterial : BaseMaterial {

	public PlantMaterial(short materialIndex, MaterialType materialType)
		: base(materialIndex, materialType) { }

	/// <summary>
	/// Counts how many of the eight cells around (posX, posY) hold plant. The -1 check excludes
	/// empty cells.
	/// </summary>
	private int GetAdjacentPlantCount(int posX, int posY, SimField field, int tick) {
		Span<Vector2I> adjacent = stackalloc Vector2I[8];
		Utils.GetAdjacent(posX, posY, adjacent);
		var plantCount = 0;
		foreach (var loc in adjacent) {
			var pixel = field.Get(loc);
			if (pixel != -1 && pixel == Materials.PLANT) plantCount++;
		}

		return plantCount;
	}

	private bool TryGrow(int posX, int posY, SimField field, int tick) {
		Span<Vector2I> adjacent = stackalloc Vector2I[8];
		Utils.GetAdjacent(posX, posY, adjacent);

		// More than two plant neighbours stops growth outright.
		if (GetAdjacentPlantCount(posX, posY, field, tick) > 2) return false;

		foreach (var loc in adjacent) {
			var pixel = field.Get(loc);
			if (pixel != -1 && pixel == Materials.DIRT) {
				var adjacentPlantCount = GetAdjacentPlantCount(posX, posY, field, tick);
				// The count is taken around the growing plant, not around the dirt cell, so it is
				// the same for every dirt neighbour in this loop.
				if (adjacentPlantCount <= 1) {
					var blocked = false;
					foreach (var offset in Utils.AdjacentOffsets) {
						var adjacentCheckLoc = loc + offset;
						var adjacentCheckPixel = field.Get(adjacentCheckLoc);
						var isPlantPixel = adjacentCheckPixel == Materials.PLANT;
						// A plant next to the dirt blocks growth only when it lies in neither the
						// row nor the column of the growing plant.
						if (adjacentCheckLoc.X != posX && adjacentCheckLoc.Y != posY && isPlantPixel) {
							blocked = true;
							break;
						}
					}

					// The roll is made once, after every neighbour of the dirt has been checked.
					if (!blocked && RNG.RollPct(posX, posY, tick, 10)) {
						field.Set(loc, Materials.PLANT);
						field.SetUpdatedWithinCurrentTick(loc);
						return true;
					}
				}
			}
		}

		return false;
	}

	public override bool Step(int posX, int posY, SimField field, int tick) {
		if (base.Step(posX, posY, field, tick)) return true;

		// Growth is tried only on ticks that are multiples of 120 (60 * 2), and only if the base
		// step returned false.
		return tick % (60 * 2) == 0 && TryGrow(posX, posY, field, tick);
	}
}
