/*
 * Transitional conveyor that conveys like the left-running segment. It then passes its turning
 * state to one adjacent left-running segment. When none remains nearby, it becomes a right-running
 * segment itself.
 */
using System;
using Godot;

namespace Atomcraft;

public class ReversibleConveyorLeftTurningRightMaterial : ConveyorMaterial {

	public ReversibleConveyorLeftTurningRightMaterial(short materialIndex, MaterialType materialType)
		: base(materialIndex, materialType) { }

	public override bool Step(int posX, int posY, SimField field, int tick) {
		var left_x_1 = posX + 1;
		var left_y_1 = posY;
		var right_x_1 = posX;
		var right_y_1 = posY - 1;

		var left_x_2 = posX + 1;
		var left_y_2 = posY - 1;

		var left_x_3 = posX - 1;
		var left_y_3 = posY - 1;

		TryConvey(left_x_1, left_y_1, right_x_1, right_y_1, field, tick);
		TryConvey(left_x_2, left_y_2, right_x_1, right_y_1, field, tick);
		TryConvey(right_x_1, right_y_1, left_x_3, left_y_3, field, tick);

		Span<Vector2I> adjacent = stackalloc Vector2I[8];
		Utils.GetAdjacent(posX, posY, adjacent);
		var triedTurnRight = false;
		// Only the first left-running neighbour in GetAdjacent's order is converted each step.
		// Marking it updated keeps it from acting again this tick.
		foreach (var loc in adjacent) {
			var next = field.Get(loc);
			if (next == Materials.REVERSIBLE_CONVEYOR_LEFT) {
				field.Set(loc, Materials.REVERSIBLE_CONVEYOR_LEFT_TURNING_RIGHT);
				triedTurnRight = true;
				field.SetUpdatedWithinCurrentTick(loc);
				break;
			}
		}

		// With no left-running neighbour found, this cell becomes right-running.
		if (!triedTurnRight) {
			field.Set(posX, posY, Materials.REVERSIBLE_CONVEYOR_RIGHT);
			field.SetUpdatedWithinCurrentTick(posX, posY);
		}

		return true;
	}
}
