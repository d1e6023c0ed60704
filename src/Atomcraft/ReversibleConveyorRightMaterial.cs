/*
 * Right-running segment: contents at (x-1,y) and (x-1,y-1) are conveyed into the cell above, then
 * from the cell above to (x+1,y-1). Unlike the left segment, it makes no conduction call.
 */
using Godot;

namespace Atomcraft;

public class ReversibleConveyorRightMaterial : ConveyorMaterial {

	public ReversibleConveyorRightMaterial(short materialIndex, MaterialType materialType)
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


		return true;
	}
}
