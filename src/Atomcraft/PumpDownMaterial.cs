/*
 * Passes the cell above as the first pair and the cell below as the second to TryConvey, the
 * reverse order of the up pump. The step always reports true.
 */
using Godot;

namespace Atomcraft;

public class PumpDownMaterial : ConveyorMaterial {

	public PumpDownMaterial(short materialIndex, MaterialType materialType)
		: base(materialIndex, materialType) { }

	public override bool Step(int posX, int posY, SimField field, int tick) {
		var left_x = posX;
		var left_y = posY + 1;

		var right_x = posX;
		var right_y = posY - 1;

		TryConvey(right_x, right_y, left_x, left_y, field, tick);

		return true;
	}
}
