/*
 * Transitional conveyor that conveys like the right-running segment. It then makes two
 * TryConductSpecificPair calls. The first pairs its own id with the left-running id, and the
 * second pairs the right-running id with its own.
 */
using Godot;

namespace Atomcraft;

public class ReversibleConveyorRightTurningLeftMaterial : ConveyorMaterial {

	public ReversibleConveyorRightTurningLeftMaterial(short materialIndex, MaterialType materialType)
		: base(materialIndex, materialType) { }

	public override bool Step(int posX, int posY, SimField field, int tick) {
		var left_x_1 = posX;
		var left_y_1 = posY - 1;

		var left_x_2 = posX - 1;
		var left_y_2 = posY;

		var left_x_3 = posX - 1;
		var left_y_3 = posY - 1;

		var right_x_2 = posX + 1;
		var right_y_2 = posY - 1;


		TryConvey(left_x_2, left_y_2, left_x_1, left_y_1, field, tick);
		TryConvey(left_x_3, left_y_3, left_x_1, left_y_1, field, tick);
		TryConvey(left_x_1, left_y_1, right_x_2, right_y_2, field, tick);


		// The turning-left pair is tried before the right-running pair.
		TryConductSpecificPair(posX, posY, field, tick, Materials.REVERSIBLE_CONVEYOR_RIGHT_TURNING_LEFT,
			Materials.REVERSIBLE_CONVEYOR_LEFT);

		TryConductSpecificPair(posX, posY, field, tick, Materials.REVERSIBLE_CONVEYOR_RIGHT,
			Materials.REVERSIBLE_CONVEYOR_RIGHT_TURNING_LEFT);
		return true;
	}
}
