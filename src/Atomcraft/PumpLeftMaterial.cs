/*
 * Passes the cell at posX + 1 as the first pair and posX - 1 as the second to TryConvey. The step
 * always reports true.
 */
using Godot;

namespace Atomcraft;

public class PumpLeftMaterial : ConveyorMaterial {

	public PumpLeftMaterial(short materialIndex, MaterialType materialType)
		: base(materialIndex, materialType) { }

	public override bool Step(int posX, int posY, SimField field, int tick) {
		var left_x = posX - 1;
		var left_y = posY;

		var right_x = posX + 1;
		var right_y = posY;

		TryConvey(right_x, right_y, left_x, left_y, field, tick);

		return true;
	}
}
