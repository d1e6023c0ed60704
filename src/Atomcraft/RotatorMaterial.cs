/*
 * A static material whose step only defers to the static base step, adding no behaviour of its
 * own.
 */
using Godot;

namespace Atomcraft;

public class RotatorMaterial : StaticMaterial {

	public RotatorMaterial(short materialIndex, MaterialType materialType)
		: base(materialIndex, materialType) { }

	public override bool Step(int posX, int posY, SimField field, int tick) {
		return base.Step(posX, posY, field, tick);
	}
}
