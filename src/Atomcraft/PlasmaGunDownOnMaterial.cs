/*
 * On each step a firing downward gun places a bullet in the cell below if that cell is empty (-1).
 * It then reverts to its off pixel.
 */
using Godot;

namespace Atomcraft;

public class PlasmaGunDownOnMaterial : StaticMaterial {

	public PlasmaGunDownOnMaterial(short materialIndex, MaterialType materialType)
		: base(materialIndex, materialType) { }

	public override bool Step(int posX, int posY, SimField field, int tick) {
		if (field.Get(posX, posY + 1) == -1) {
			field.Set(posX, posY + 1, Materials.PLASMA_BULLET_DOWN);
		}

		field.Set(posX, posY, Materials.PLASMA_GUN_DOWN_OFF);

		return true;
	}
}
