/*
 * Passes the cell below as the first pair and the cell above as the second to TryConvey. The step
 * always reports true.
 */
using Godot;

namespace Atomcraft;

public class PumpUpMaterial : ConveyorMaterial {

	public PumpUpMaterial(short materialIndex, MaterialType materialType)
		: base(materialIndex, materialType) { }

	public override bool Step(int posX, int posY, SimField field, int tick) {
		var left_x = posX;
		var left_y = posY + 1;

		var right_x = posX;
		var right_y = posY - 1;

		TryConvey(left_x, left_y, right_x, right_y, field, tick);

		return true;
	}
}
