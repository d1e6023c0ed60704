/*
 * On each step a firing leftward gun places a bullet in the cell to its left if that cell is empty
 * (-1). It then reverts to its off pixel.
 */
using Godot;

namespace Atomcraft;

public class PlasmaGunLeftOnMaterial : StaticMaterial {

	public PlasmaGunLeftOnMaterial(short materialIndex, MaterialType materialType)
		: base(materialIndex, materialType) { }

	public override bool Step(int posX, int posY, SimField field, int tick) {
		if (field.Get(posX - 1, posY) == -1) {
			field.Set(posX - 1, posY, Materials.PLASMA_BULLET_LEFT);
		}

		field.Set(posX, posY, Materials.PLASMA_GUN_LEFT_OFF);

		return true;
	}
}
