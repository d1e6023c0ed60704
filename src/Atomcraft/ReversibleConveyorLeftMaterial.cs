/*
 * Conveyor segment whose three TryConvey calls move contents from (x+1,y) and (x+1,y-1) into the
 * cell above. Contents then move from the cell above to (x-1,y-1). It then calls
 * TryConductSpecificPair with the right and left reversible conveyor ids.
 */
using Godot;

namespace Atomcraft;

public class ReversibleConveyorLeftMaterial : ConveyorMaterial {

	public ReversibleConveyorLeftMaterial(short materialIndex, MaterialType materialType)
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

		TryConductSpecificPair(posX, posY, field, tick, Materials.REVERSIBLE_CONVEYOR_RIGHT,
			Materials.REVERSIBLE_CONVEYOR_LEFT);
		return true;
	}
}
